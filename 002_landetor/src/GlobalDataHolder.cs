/*
 * A scene component that holds a GlobalData reference; GetGlobalData looks the holder object up by
 * name on each call.
 */
using UnityEngine;

namespace landetor
{
	public class GlobalDataHolder : MonoBehaviour {

		public GlobalData globalData;
		
		public static GlobalData GetGlobalData()
		{
			return GameObject.Find("GlobalDataHolder").GetComponent<GlobalDataHolder>().globalData;
		}
	}
}
