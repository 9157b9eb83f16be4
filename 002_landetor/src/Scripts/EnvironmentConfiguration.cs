/*
 * Serializable pair of an environment name and its tracking key, set together by the constructor.
 */
using System;
using UnityEngine;

namespace landetor.Scripts
{
	[Serializable]
	public class EnvironmentConfiguration
	{
		public string environmentName;

		public string trackingKey;

		public EnvironmentConfiguration(string environmentName, string trackingKey)
		{
			this.environmentName = environmentName;
			this.trackingKey = trackingKey;
		}
	}
}
