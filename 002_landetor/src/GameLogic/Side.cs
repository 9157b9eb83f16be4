namespace landetor.GameLogic
{
	// WARNING! This enum is used in prefabs that may have been patched and since patching is done with mono.cecil
	// the ordinals MUST NOT CHANGE
	public enum Side
	{
		/// <summary>
		/// Enemy is 0 and is therefore the default of an unset Side.
		/// </summary>
		Enemy = 0, Player = 1
	}
}
