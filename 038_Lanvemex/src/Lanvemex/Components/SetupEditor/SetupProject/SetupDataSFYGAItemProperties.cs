namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// Names the property of <see cref="SetupDataSFYGAItem"/> that a Changed event reports.
    /// </summary>
    public enum SetupDataSFYGAItemProperties
    {
        YarnCarrierName,

        FournisseurGroup,

        FournisseurModel,

        Description
    }
}
