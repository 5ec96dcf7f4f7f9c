namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// Names the property of <see cref="SetupDataMsec"/> that a Changed event reports.
    /// </summary>
    public enum SetupDataMsecProperties
    {
        MSECI,

        MSECIComment,

        MSECC,

        MSECCComment,

        MSECK,

        MSECKRows,

        MSECKComment
    }
}
