/*
 * One grid slot: two void flags and a spawner definition reference that may be null.
 */
namespace landetor.Client.DTO.Universe
{
    public class GridSlotDefinitionDto
	{
		public bool isVoid;
		public bool isBlockerVoid;
		public SpawnerDefinitionDto spawner;
	}
}
