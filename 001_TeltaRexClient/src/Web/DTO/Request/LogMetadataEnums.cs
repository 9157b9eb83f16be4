namespace TeltaRex.Client.Web.DTO.Request
{
    /// <summary>
    /// Values of the uploaded log header; each is printed by its name.
    /// </summary>
    public enum LogCategory
    {
        Direct,
        PERFORMANCE
    }

    public enum UploadType
    {
        Automatic,
        MANUAL_UPLOAD
    }

    public enum InputSource
    {
        Editor,
        Player,
        EDITOR,
        XCODE
    }
}
