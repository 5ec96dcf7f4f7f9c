namespace Phx.Components.Native.Drawing
{
    /// <summary>Line types of <see cref="IDrawing2Polygon" />.</summary>
    // ReSharper disable once InconsistentNaming
    public enum LineTypeKind
    {
        /// <summary>Horizontal or vertical or 45 ° unterminated lines.</summary>
        Free,

        /// <summary>Horizontal or vertical lines with fixed stepping.</summary>
        // ReSharper disable once InconsistentNaming
        FixedStepping,

        /// <summary>45 ° lines.</summary>
        Fixed45,

        /// <summary>Horizontal or vertical-lines with set stepping.</summary>
        // ReSharper disable once InconsistentNaming
        SteppingPreset,

        /// <summary>Universal horizontal or vertical lines with calculated stepping - remainders at last step will be hanged to preceded steps.</summary>
        // ReSharper disable once InconsistentNaming
        EvenWithRemainder,
    }

    /// <summary>Stepping preset modes of <see cref="IDrawing2Polygon" />.</summary>
    public enum SteppingPresetKind
    {
        /// <summary>Variable stepping.</summary>
        Variable,

        /// <summary>Variable even stepping.</summary>
        VariableEven,

        /// <summary>Fixed stepping.</summary>
        Fixed,
    }
}
