using System.Linq;
using System.Windows.Input;
using Phx.Components.Data;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;

namespace Phx.Components.UI.GksViews.Common.ViewModels;

/// <summary>
/// The members of GksViewViewModelBase that its callers and the line shape view's overrides use
/// and no piece declared: the layout of the fabric pieces, the shape part selection, the stitch
/// raster contours, the key events of the main panel and the two messages the class consumes.
/// </summary>
public abstract partial class GksViewViewModelBase
{
    /// <summary>
    /// Lays out every fabric piece of the view again (its shapes' offsets and sizes, its container
    /// offset and its size).
    /// </summary>
    public virtual void CalculateOffsetsAndSizes()
    {
        MixedItems.OfType<GksFabricPieceViewModel>().ToList().ForEach(m => m.CalculateOffsetsAndSizes());
    }

    /// <summary>
    /// Lays out again the fabric piece that holds the given shape, after the shape rebuilt its
    /// parts.
    /// </summary>
    public virtual void CalculateOffsetsAndSizes(GksSingleShapeViewModel gksSingleShapeViewModel)
    {
        gksSingleShapeViewModel.GksFabricPieceViewModel?.CalculateOffsetsAndSizes();
    }

    /// <summary>
    /// Saves the view's layout when its document window saves its own: the view's current state
    /// goes into its options and the display settings of its file are recorded (the counterparts of
    /// the two loads the views' constructors run).
    /// </summary>
    public void SaveLayout()
    {
        SaveLastOptions();
        SaveLastShapeDataSettings();
    }

    /// <summary>Clears the selection of shape parts, which the global status holds.</summary>
    public virtual void ClearSingleShapePartSelection()
    {
        GlobalStatusSelectionService.PublishClearSelectionOfShapeObjects();
    }

    /// <summary>Creates the stitch raster contours of every shape of every fabric piece again.</summary>
    public virtual void UpdateAllStitchRasterContours()
    {
        foreach (var gksSingleShapeViewModel in MixedItems.OfType<GksFabricPieceViewModel>().SelectMany(m => m.GksSingleShapeViewModels).ToList())
        {
            gksSingleShapeViewModel.CreateStitchRasterContoursForBody();
        }
    }

    /// <summary>
    /// A key pressed in the main panel (without the focus on the view) is a hot key of the view;
    /// the key counts as handled when the view handles it.
    /// </summary>
    public void HandleKeyboardEvent(object sender, KeyEventArgs keyEventArgs)
    {
        keyEventArgs.Handled = HandleHotKey(keyEventArgs);
    }

    /// <summary>
    /// The template of a shape collection changed: the view of that shape collection builds its
    /// items again from it.
    /// </summary>
    public void Handle(GksTemplateChangeMessage message)
    {
        if (Equals(message.ShapeData, ShapeCollection))
        {
            UpdateMixedItems();
        }
    }

    /// <summary>
    /// The transaction changed the data: the view builds its items again from the data, as after
    /// a change of the shape sizes.
    /// </summary>
    public void Handle(TransactionChangedMessage message)
    {
        UpdateMixedItems();
    }

    /// <summary>
    /// The symmetry axis toggle shows as checked while the axis is visible (as the other show
    /// toggles of the view).
    /// </summary>
    private bool ShowSymmetryAxisCommand_CanExecute(object o)
    {
        if (o is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = IsSymmetryAxisVisible;
            parameter.Handled = true;
        }

        return true;
    }

    /// <summary>The tool tip toggle switches the tool tips of the view on and off.</summary>
    private void ShowToolTipCommand_Executed()
    {
        IsToolTipVisible = !IsToolTipVisible;
    }

    /// <summary>The tool tip toggle shows as checked while the tool tips are on.</summary>
    private bool ShowToolTipCommand_CanExecute(object o)
    {
        if (o is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = IsToolTipVisible;
            parameter.Handled = true;
        }

        return true;
    }
}
