/*
 * Collects text lines in one static buffer shared by all callers; FlushToFile appends the whole
 * buffer to ftuesteps.txt in the cache directory without clearing it.
 */
using System.IO;
using System.Text;
using TeltaRex.Core;
using UnityEngine;

namespace landetor.Client.Services
{
	public class StupidRecorder {
		public static StringBuilder data = new StringBuilder();
		public static void AppendLineToData( string line ){
			data.AppendLine( line );
		}
		public static void FlushToFile(){
			File.AppendAllText( Path.Combine(TeltaRex.Core.PathHelper.GetCacheDataPath(),"ftuesteps.txt"), StupidRecorder.data.ToString() );
		}
	}
}
