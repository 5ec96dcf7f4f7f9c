namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemTakeDownAuxiliary"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemTakeDownAuxiliaryProperties
    {
        TakeDownAuxiliaryOpenInstruction,

        RotationSpeed,

        Pressure,

        SystemNumber
    }
}
