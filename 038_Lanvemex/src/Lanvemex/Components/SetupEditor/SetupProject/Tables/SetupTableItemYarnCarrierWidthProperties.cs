namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemYarnCarrierWidth"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemYarnCarrierWidthProperties
    {
        Name,

        CabinetWidth
    }
}
