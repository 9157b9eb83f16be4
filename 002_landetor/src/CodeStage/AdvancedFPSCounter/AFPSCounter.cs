namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// Defines on which status FPS counter can be at the moment.
	/// </summary>
	public enum FPSLevel : byte
	{
		/// <summary>
		/// Values are implicit, so Normal is 0, Warning is 1 and Critical is 2; inserting a member
		/// shifts every later value.
		/// </summary>
		Normal,
		Warning,
		Critical
	}

	/// <summary>
	/// Defines operation mode for an FPS Counter.
	/// </summary>
	public enum OperationMode : byte
	{
		/// <summary>
		/// Disabled is the default of 0, so a field of this type that is never assigned reads as
		/// Disabled.
		/// </summary>
		Disabled,
		Background,
        Normal
	}
}
