/*
 * Records a tool window's open state, position, size and floating flag, plus extra yarn carrier
 * definition settings such as the control height.
 */
using System.Windows;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

public interface IToolWindowLayoutInfo
{
    bool IsOpen { get; set; }
    Point Position { get; set; }
    Size Size { get; set; }
    bool IsFloating { get; set; }

    // Variable settings for yarn carrier definition
    bool WasTableColorParameterExpanded { get; set; }
    bool WasYarnMeasureWheelVisible { get; set; }
    double YcControlHeight { get; set; }
}
