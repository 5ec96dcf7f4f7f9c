/*
 * Hosts the properties dialog for one shape. Init restores the saved window placement and fits it
 * to the screen, then wraps the given shape view model in a dialog view model and binds it as
 * DataContext. On close, the placement goes back to the shared IInterProcessData store. Cleanup
 * releases the view model and drops it, and each activation marks the shape as the transaction
 * manager's active data contract. Init must run before the window is activated, because
 * OnActivated reads through the view model.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Shape.SingleShapeProperties;
using Phx.Components.UI.VmControls.Shape.SingleShapeProperties;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.UI.Dialogs.Shape.SingleShapeProperty;

/// <summary>
/// Interaction logic for SingleShapePropertiesDialog.xaml
/// </summary>
public partial class SingleShapePropertiesDialog : DialogBase, ISingleShapePropertiesDialog
{
	private SingleShapePropertiesDialogViewModel viewModel;

	public SingleShapePropertiesDialog()
	{
		InitializeComponent();
	}

	private void LoadDialogSize()
	{
		var cache = DependencyInjectionFactory.GetInstance<IInterProcessData>();
		this.SetPositionSizeAndWindowsState(cache.GetSingleShapePropertiesDialogPosition());
	}

	private void SaveDialogSize()
	{
		var cache = DependencyInjectionFactory.GetInstance<IInterProcessData>();
		cache.SetSingleShapePropertiesDialogPosition(this.GetPositionSizeAndWindowsState());
	}

	protected override void OnClosed(EventArgs e)
	{
		// Saving here means every close, whatever its cause, stores the last placement for the
		// next Init.
		this.SaveDialogSize();
		base.OnClosed(e);
	}

	public void Init(ISingleShapeDataViewModel singleShapeDataViewModel)
	{
		// Placement is restored before SizeToScreen and MoveIntoView so that a saved size or
		// position that no longer fits the current screens gets corrected.
		this.LoadDialogSize();
		this.SizeToScreen();
		WindowPositionHelper.MoveIntoView(this);
		this.viewModel = new SingleShapePropertiesDialogViewModel(new SingleShapeWrapperViewModel(singleShapeDataViewModel));

		this.DataContext = this.viewModel;
		this.InitViewModel();
	}

	public override void Cleanup()
	{
		this.viewModel?.Cleanup();
		this.viewModel = null;
		base.Cleanup();
	}

	protected override void OnActivated(EventArgs e)
	{
		var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
		transactionManager.ActiveDataContract = this.viewModel.SingleShapeWrapperViewModel.SingleShapeDataViewModel.SingleShape;
		base.OnActivated(e);
	}

}
