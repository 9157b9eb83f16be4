/*
 * Builds default names as "PLAYER" followed by a number from a twister that is seeded once per
 * NameGenerator.
 */
using TeltaRex.Core;

namespace landetor.Common
{
	public class NameGenerator
	{
		private readonly IntBasedMersenneTwister random;

		public NameGenerator()
		{
			random = new IntBasedMersenneTwister(SeedGenerator.GetSeed());
		}

		public string GenerateRandomName()
		{
			string name = "PLAYER" + random.Next(1000, 10000);
			return name;
		}
	}
}
