/*
 * Describes a drawing tool's line-type settings: one boolean per line type beside a LineTypeKind
 * value, a read-only display text, stepping preset values and modes per axis, and a choice of
 * horizontal-first or vertical-first stepping. Five ICommand properties let a view select line
 * types. The interface does not tie the flags, the value and the commands together, so
 * implementations must keep them consistent.
 */
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;
using System.Windows.Input;

namespace Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

public interface IDrawingOptionLineTypeViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    bool IsLineType45Degree { get; set; }

    bool IsLineTypeFree { get; set; }

    bool IsLineTypeStepFixed { get; set; }

    bool IsLineTypeSteppingPreset { get; set; }

    bool IsLineTypeEvenWithRemainder { get; set; }
    LineTypeKind LineType { get; set; }

    string LineTypeText { get; }

    bool IsSteppingPresetVariableX { get; set; }

    bool IsSteppingPresetVariableY { get; set; }

    bool IsSteppingPresetFixedX { get; set; }

    bool IsSteppingPresetFixedY { get; set; }

    /// <summary>
    /// As ushort values, preset steps can never be negative and top out at 65535.
    /// </summary>
    ushort SteppingPresetX { get; set; }

    ushort SteppingPresetY { get; set; }

    bool IsEvenSteppingPresetX { get; set; }

    bool IsEvenSteppingPresetY { get; set; }

    //Stepping Preset mode
    SteppingPresetKind SteppingPresetModeX { get; set; }

    SteppingPresetKind SteppingPresetModeY { get; set; }

    //Horizontal oder Vertikal Stepping preset one after another
    bool IsFirstHorizontalThenVertical { get; set; }

    bool IsFirstVerticalThenHorizontal { get; set; }

    ICommand LineTypeFreeCommand { get; }
    ICommand LineTypeEvenWithRemainderCommand { get; }

    ICommand LineTypeDegreeCommand { get; }

    ICommand LineTypeStepAngleCommand { get; }

    ICommand LineTypeSteppingPresetCommand { get; }
}
