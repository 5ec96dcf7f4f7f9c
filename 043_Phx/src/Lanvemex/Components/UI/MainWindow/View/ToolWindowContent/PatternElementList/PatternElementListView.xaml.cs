/*
 * Hosts the pattern element list and gives it one drag-and-drop helper bound to this control,
 * exposed through DragAndDrop for behaviors; after Cleanup that property returns null.
 */
using UiBaseClasses = Phx.Components.UI.BasicControls.BaseClasses;
using Helpers = Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.PatternElementList;

public partial class PatternElementListView : UiBaseClasses.UserControlBase
{
    private Helpers.DragDrop.DragAndDrop barListDragAndDrop;

    public PatternElementListView() : base()
    {
        barListDragAndDrop = new Helpers.DragDrop.DragAndDrop(this);

        InitializeComponent();
    }

    public override void Cleanup()
    {
        barListDragAndDrop = null;
        base.Cleanup();
    }

    public Helpers.DragDrop.DragAndDrop DragAndDrop
    {
        get => barListDragAndDrop;
    }
}
