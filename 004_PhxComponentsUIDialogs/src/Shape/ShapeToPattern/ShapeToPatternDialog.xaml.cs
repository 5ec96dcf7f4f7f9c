/*
 * A dialog window built over a shape collection. Init wraps the collection in a
 * ShapeToPatternDialogViewModel and makes it the DataContext, and every public property reads its
 * value back through that view model. The window's position, size and state are loaded from
 * IInterProcessData when the dialog is built. They are stored again on close, together with the
 * current values of the two grouping options.
 */
namespace Phx.Components.UI.Dialogs.Shape.ShapeToPattern;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaktionslogik für ShapeToPatternDialog.xaml
/// </summary>
public partial class ShapeToPatternDialog: DialogBase, IShapeToPatternDialog
{
    /// <summary>
    /// After Init this is the same object as the DataContext, but the public properties read
    /// through ViewModel, not through this field.
    /// </summary>
    private ShapeToPatternDialogViewModel viewModel;

    public ShapeToPatternDialog()
    {
        InitializeComponent();

        // The stored placement is restored first, so the two calls that follow work on the
        // restored size and position.
        this.LoadDialogSize();
        this.SizeToScreen();
        WindowPositionHelper.MoveIntoView(this);
    }

    public ICombAndClampData CombAndClampData => this.ViewModel.CombAndClampData;

    public IMachineData MachineData => this.ViewModel.MachineDataToBind;

    public IEnumerable<IShapeSizeData> SelectedShapeSizes => this.ViewModel.SelectedShapeSizes;

    public IEnumerable<ITableItemRefFabricPiece> SelectedSingleShapes => this.ViewModel.SelectedSingleShapes;

    public IShapeCollection ShapeData => this.ViewModel.ShapeCollection;

    public CombUsage CombUsage => this.ViewModel.CombUsage;

    /// <summary>
    /// This is null until DataContext holds a ShapeToPatternDialogViewModel, so reading the
    /// properties that go through it before Init throws.
    /// </summary>
    public ShapeToPatternDialogViewModel ViewModel => this.DataContext as ShapeToPatternDialogViewModel;

    public bool UseOrdersForSizes => this.ViewModel.UseOrdersForSizes;

    public bool UseGroupsForShapeKinds => this.ViewModel.UseGroupsForShapeKinds;

    public string ProjectName => this.ViewModel.ProjectName;

    public void Init(IShapeCollection shapeCollection)
    {
        this.viewModel = new ShapeToPatternDialogViewModel(shapeCollection);
        DataContext = this.viewModel;
        this.InitViewModel();
    }

    protected override void OnClosed(System.EventArgs e)
    {
        // Both saves run before base.OnClosed. The options save reads UseGroupsForShapeKinds and
        // UseOrdersForSizes through the view model, so it relies on Init having run.
        this.SaveDialogSize();
        this.SavePatternManagementOptions();
        base.OnClosed(e);
    }

    private void LoadDialogSize()
    {
        IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
        this.SetPositionSizeAndWindowsState(interProcessData.GetShapeToPatternDialogPosition());
    }

    private void SaveDialogSize()
    {
        IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
        interProcessData.SetShapeToPatternDialogPosition(this.GetPositionSizeAndWindowsState());
    }

    private void SavePatternManagementOptions()
    {
        IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();

        // The two current choices are stored as last values in IInterProcessData.
        interProcessData.SetShapeToPatternLastValueForUseGroupsForShapeKinds(this.UseGroupsForShapeKinds);
        interProcessData.SetShapeToPatternLastValueForUseOrdersForSizes(this.UseOrdersForSizes);
    }
}
