using System.Collections.Generic;
using landetor.Game;

namespace landetor.Assets.Source.Menu
{
	/// <summary>
	/// Fixed name-to-value parameters for a localized popup text.
	/// </summary>
	public class StringReplaceParameters : ILocalizationParams
	{
		public readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

		/// <summary>
		/// Null for a name that was not added.
		/// </summary>
		public string GetParameterValue(string parameterName)
		{
			string value;
			parameters.TryGetValue(parameterName, out value);
			return value;
		}
	}
}
