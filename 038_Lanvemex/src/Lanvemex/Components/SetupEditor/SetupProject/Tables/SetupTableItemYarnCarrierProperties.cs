namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemYarnCarrier"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemYarnCarrierProperties
    {
        Name,

        YarnCarrierNumber,

        CabinetWidth,

        EngagingWidthLeft,

        EngagingWidthRight,

        NCCValue
    }
}
