namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemTakeDownBelt"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemTakeDownBeltProperties
    {
        BeltAction,

        BeltWbValue,

        BeltRelieveValue,

        Index,

        Description
    }
}
