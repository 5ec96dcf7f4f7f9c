namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemYarnCarrierLeftWidth"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemYarnCarrierLeftWidthProperties
    {
        Name,

        YarnCarrierNumber,

        EngagingWidthLeft,

        EngagingWidthRight
    }
}
