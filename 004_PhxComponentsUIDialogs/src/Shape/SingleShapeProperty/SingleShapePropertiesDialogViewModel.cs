/*
 * Backs the single-shape dialog by watching the collection that holds the shape and asking the
 * dialog to close once the shown shape is removed from it. The handler is attached in the
 * constructor and detached in Cleanup, before the wrapper is cleaned up, so Cleanup must run to
 * release the subscription.
 */
using System.Collections.Specialized;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Shape.SingleShapeProperties;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using System.Linq;

namespace Phx.Components.UI.Dialogs.Shape.SingleShapeProperty;

[HelpTopic(HelpTopicId.SingleShapeProperty)]
public class SingleShapePropertiesDialogViewModel : DialogViewModelBase
{
	public SingleShapePropertiesDialogViewModel(SingleShapeWrapperViewModel singleShapeWrapperViewModel)
	{
		SingleShapeWrapperViewModel = singleShapeWrapperViewModel;
		SingleShapeWrapperViewModel.SingleShapeDataViewModel.ShapeSizeDataViewModel.SingleShapeCollection.AddCollectionChanged(OnShapeSizeCollectionChanged);
	}

	public SingleShapeWrapperViewModel SingleShapeWrapperViewModel { get; }

	public override void OnLanguageChanged()
	{
		base.OnLanguageChanged();
		OnAllPropertiesChanged();
		SingleShapeWrapperViewModel.OnLanguageChanged();
	}


	public override void Cleanup()
	{
		SingleShapeWrapperViewModel.SingleShapeDataViewModel.ShapeSizeDataViewModel.SingleShapeCollection.RemoveCollectionChanged(OnShapeSizeCollectionChanged);
		SingleShapeWrapperViewModel.Cleanup();
		base.Cleanup();
	}

	private void OnShapeSizeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Only Remove actions that carry old items are checked, so a Reset or Replace leaves the
		// dialog open. Items are compared by reference, so only the very instance shown triggers
		// the close.
		if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
		{
			foreach (var singleShape in e.OldItems.OfType<ISingleShapeDataViewModel>())
			{
				if (SingleShapeWrapperViewModel.SingleShapeDataViewModel == singleShape)
				{
					FireDialogClose(true);
				}
			}
		}
	}

	#region DialogViewModelBase

	protected override bool OnOk()
	{
		return true;
	}

	#endregion
}
