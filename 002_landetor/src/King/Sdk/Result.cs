namespace King.Sdk
{
    public enum Result
    {
        /// <summary>
        /// The operation was succeeded without error.
        /// </summary>
        Success = 1,

        /// <summary>
        /// Some error was occurred.
        /// </summary>
        Error = 2
    }
}
