namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// How a carriage speed entry is kept: an indexed speed, an MSEC entry or one of the two fixed
    /// speeds MSEC0 and MSEC1 (their names are written as the MSEC index).
    /// </summary>
    public enum CarriageSpeedType
    {
        Index,

        MSEC,

        MSEC0,

        MSEC1
    }
}
