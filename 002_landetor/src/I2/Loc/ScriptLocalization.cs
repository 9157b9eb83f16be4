/*
 * Static shortcuts that get a term's translation from LocalizationManager; the shorter overloads
 * default to no RTL fix and a zero line length.
 */
namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get( string Term ){ return Get(Term, false); }
		public static string Get( string Term, bool FixForRTL ){ return Get(Term, FixForRTL, 0); }
		public static string Get( string Term, bool FixForRTL, int maxLineLengthForRTL )
		{
			return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL);
		}
	}
}
