namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemBase"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemBaseProperties
    {
        Index,

        Description
    }
}
