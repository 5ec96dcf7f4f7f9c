/*
 * Bindable result of a reference-point click: an update flag, the chosen action, colour and point
 * indices, two DataColor values and two coordinate pairs. Each property is written on one line
 * with its backing field directly below it, and it notifies through OnAutoPropertyChanged on every
 * set.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types;

public class ReferencePointClickResultCpp : BindingBase
{
    public bool ShouldUpdate { get => shouldUpdate; set { shouldUpdate = value; OnAutoPropertyChanged(); } }
    private bool shouldUpdate;

    public ReferencePointActionCpp Action { get => action; set { action = value; OnAutoPropertyChanged(); } }
    private ReferencePointActionCpp action;

    public uint ColorIndex { get => colorIndex; set { colorIndex = value; OnAutoPropertyChanged(); } }
    private uint colorIndex;

    public uint PointIndex { get => pointIndex; set { pointIndex = value; OnAutoPropertyChanged(); } }
    private uint pointIndex;

    public DataColor PointColor { get => pointColor; set { pointColor = value; OnAutoPropertyChanged(); } }
    private DataColor pointColor;

    public DataColor ResultColor { get => resultColor; set { resultColor = value; OnAutoPropertyChanged(); } }
    private DataColor resultColor;

    /// <summary>
    /// Bitmap and display coordinates are separate uint pairs, and this class does no conversion
    /// between them; being unsigned, neither pair can hold a negative position.
    /// </summary>
    public uint OriginalBitmapX { get => originalBitmapX; set { originalBitmapX = value; OnAutoPropertyChanged(); } }
    private uint originalBitmapX;

    public uint OriginalBitmapY { get => originalBitmapY; set { originalBitmapY = value; OnAutoPropertyChanged(); } }
    private uint originalBitmapY;

    public uint DisplayX { get => displayX; set { displayX = value; OnAutoPropertyChanged(); } }
    private uint displayX;

    public uint DisplayY { get => displayY; set { displayY = value; OnAutoPropertyChanged(); } }
    private uint displayY;
}
