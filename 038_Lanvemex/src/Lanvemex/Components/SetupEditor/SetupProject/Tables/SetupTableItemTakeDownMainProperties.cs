namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemTakeDownMain"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemTakeDownMainProperties
    {
        MinValue,

        MaxValue,

        MinNeedles,

        MaxNeedles,

        Impulse,

        TurnBack,

        StopMotionControl,

        BlockingControl,

        CombControl
    }
}
