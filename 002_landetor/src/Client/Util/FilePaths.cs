/*
 * Builds the path of a logs folder inside the cache data directory.
 */
using System.IO;
using TeltaRex.Core;
using UnityEngine;

namespace landetor.Client.Util
{
	public static class FilePaths
	{
		public static string LogsPath()
		{
			return Path.Combine(TeltaRex.Core.PathHelper.GetCacheDataPath(), "logs");
		}
	}
}
