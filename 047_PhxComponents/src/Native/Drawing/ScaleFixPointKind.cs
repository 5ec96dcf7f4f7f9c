namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// There are defined 9 fix points where the scaled image will be positioned over the mouse position.
    /// </summary>
    public enum ScaleFixPointKind
    {
        /// <summary>Scale preview rectangle will not be moved.</summary>
        Center,

        /// <summary>Scale preview rectangle will be moved so that the left border will be at the mouse position.</summary>
        Left,

        /// <summary>Scale preview rectangle will be moved so that the right border will be at the mouse position.</summary>
        Right,

        /// <summary>Scale preview rectangle will be moved so that the bottom border will be at the mouse position.</summary>
        Bottom,

        /// <summary>Scale preview rectangle will be moved up so that the top border will be at the mouse position.</summary>
        Top,

        /// <summary>Scale preview rectangle will be moved up and right so that the bottom left corner will be at the mouse position.</summary>
        LeftBottom,

        /// <summary>Scale preview rectangle will be moved up and left so that the bottom right corner will be at the mouse position.</summary>
        RightBottom,

        /// <summary>Scale preview rectangle will be moved down and right so that the top left corner will be at the mouse position.</summary>
        LeftTop,

        /// <summary>Scale preview rectangle will be moved down and left so that the top right corner will be at the mouse position.</summary>
        RightTop,
    }
}
