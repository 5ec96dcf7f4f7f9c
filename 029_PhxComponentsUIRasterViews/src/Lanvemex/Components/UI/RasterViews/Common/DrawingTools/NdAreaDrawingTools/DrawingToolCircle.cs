/*
 * Lets Shift turn the two-point shape drawn on the needle area into a circle by setting IsCircle
 * on the circle drawing view model. The flag isShiftKeyModeDuringDrawing records that Shift
 * switched circle mode on. Key-down sets it once and key-up clears it only if it was set.
 * StartAction also reads the Shift modifier directly, so a Shift pressed before the first click
 * still counts.
 */
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using System.Windows.Input;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
  public class DrawingToolCircle : TwoPointsTemporaryGrasperDrawingToolBase
  {
    public DrawingToolCircle(DrawingViewViewModelBase drawingViewViewModelBase)
      : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaCircleViewModel, Cursors.Cross)
    {
    }

    /// <summary>
    /// The base tool's business view model, which the constructor supplies as the repository's
    /// circle view model.
    /// </summary>
    private IDrawingNdAreaCircleViewModel DrawingBusinessCircleViewModel => (IDrawingNdAreaCircleViewModel)this.DrawingBusinessViewModel;
    private bool isShiftKeyModeDuringDrawing;

    public override void HandlePreviewKeyDown(KeyEventArgs keyEventArgs)
    {
      // Shift only switches circle mode while a drawing is active or a grasper is being moved. Any
      // other key-down passes through unhandled.
      if ((this.WorkingMode == WorkingModeKind.Active) || (this.IsMovingGrasperActive == true))
      {
        switch (keyEventArgs.Key)
        {
          case Key.LeftShift:
          case Key.RightShift:
            // Keyboard auto-repeat sends repeated key-downs. The flag lets only the first one take
            // effect and mark the event handled.
            if (this.isShiftKeyModeDuringDrawing == false)
            {
              this.isShiftKeyModeDuringDrawing = true;
              this.DrawingBusinessCircleViewModel.IsCircle = true;
              keyEventArgs.Handled = true;
            }

            break;
        }
      }
    }

    public override void HandlePreviewKeyUp(KeyEventArgs keyEventArgs)
    {
      // Key-up is not limited by working mode, so releasing Shift leaves circle mode even after
      // the drawing has ended.
      if (this.DrawingBusinessCircleViewModel != null)
      {
        switch (keyEventArgs.Key)
        {
          case Key.LeftShift:
          case Key.RightShift:
            if (this.isShiftKeyModeDuringDrawing == true)
            {
              this.isShiftKeyModeDuringDrawing = false;
              this.DrawingBusinessCircleViewModel.IsCircle = false;
              keyEventArgs.Handled = true;
            }

            break;
        }
      }
    }

    /// <summary>
    /// Before the action starts, the tool is not Active, so HandlePreviewKeyDown ignores Shift.
    /// Reading the modifier state here catches a Shift that is already held.
    /// </summary>
    internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
    {
      if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
      {
        this.isShiftKeyModeDuringDrawing = true;
        this.DrawingBusinessCircleViewModel.IsCircle = true;
      }

      return base.StartAction(visualHostBase, startPositionRowColumnIndex);
    }
  }
}
