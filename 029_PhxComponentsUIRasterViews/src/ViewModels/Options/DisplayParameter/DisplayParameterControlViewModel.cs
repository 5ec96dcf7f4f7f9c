using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;
using Phx.Components.UI.RasterViews.Common.ViewForm.RasterView;
using Phx.Components.Util.Machine.FleetData;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageBackgroundMode;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;
using IRasterImageBackgroundModeItemViewModel =
	Phx.Components.ViewModelFactory.StaticRepositories.RasterImageBackgroundMode.IRasterImageBackgroundModeItemViewModel;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.Data.PatternData.Device;
using Phx.Components.ViewModelFactory.Installation.MachineData;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.DisplayParameter;

/// <summary>
/// View model for the DisplayParameterControl.
/// </summary>
public class DisplayParameterControlViewModel : PopupViewModelBase, ICleanup
{
	/// <summary>
	/// Initializes a new instance of the <see cref="DisplayParameterControlViewModel" /> class.
	/// </summary>
	/// <param name="rasterViewOptionsViewModelBaseBase">The raster view options view model.</param>
	public DisplayParameterControlViewModel(RasterViewOptionsViewModelBase rasterViewOptionsViewModelBaseBase)
	{
		RasterViewOptionsViewModelBase = rasterViewOptionsViewModelBaseBase;

		#region Display Properties for Subproject Raster view

		if (false /* RasterViewOptionsViewModelBase.RasterViewViewModel.StateData.StateKind == StateKind.Pattern (other version) */)
		{
			// A pattern-state view gets the technic background modes and any other state gets the
			// design ones. For Design and Pattern projects UpdateMachineDependencies replaces this
			// list with a machine-filtered copy.
			RasterImageBackgroundModeViewModels = RasterImageBackgroundModeViewModel.GetItemsForTechnicViewConfiguration();
		}
		else
		{
			RasterImageBackgroundModeViewModels = RasterImageBackgroundModeViewModel.GetItemsForDesignViewConfiguration();
		}

		#endregion

		// Commands
		ClosePopupCommand = new ActionCommand(OnClosePopupCommandExecute);

		// Items are built in the order of the option collection, so FirstOrDefault below picks the
		// first active and the first user-defined entry by that order.
		foreach (var entry in RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.DisplayParameterOptionViewModel.Collection)
		{
			AddItemToDisplayParameterItems(entry);
		}

		ActiveDisplayParameterViewModel = DisplayParameterItems.FirstOrDefault(itm => itm.IsActive);

		// This falls back to the first user-defined item so that the user-defined radio choice has
		// a target even while a preset is active. It stays null when no user-defined entry exists.
		ActiveUserDefinedDisplayParameterViewModel = DisplayParameterItems.FirstOrDefault(itm => itm.IsUserDefined);

		if (ActiveDisplayParameterViewModel != null && ActiveDisplayParameterViewModel.IsUserDefined)
		{
			// This sets the backing field through the property while
			// ActiveUserDefinedDisplayParameterViewModel is already set. Setting it first matters
			// because the IsUserDefinedActive setter writes that item back as the current entry.
			ActiveUserDefinedDisplayParameterViewModel = ActiveDisplayParameterViewModel;
			IsUserDefinedActive = true;
		}

		// Both views share one source collection, so any item added to DisplayParameterItems shows
		// up in exactly one of them, chosen by IsUserDefined.
		var defaultView = new ListCollectionView(DisplayParameterItems);
		defaultView.Filter = DefaultFilter;
		DefaultDisplayParameterView = defaultView;

		var userDefinedView = new ListCollectionView(DisplayParameterItems);
		userDefinedView.Filter = UserDefinedFilter;
		UserDefinedDisplayParameterView = userDefinedView;

        // Machine filtering runs only for Design and Pattern projects. Other kinds, Sample among
        // them, keep the unfiltered lists.
        switch (RasterViewOptionsViewModelBase.RasterViewViewModel.PatternProjectDataViewModel.ProjectKind)
        {
            case PatternProjectKind.Design:
            case PatternProjectKind.Pattern:
                UpdateMachineDependencies();
                break;
            default:
                break;
        }
    }

	/// <summary>
	/// Gets the raster image background mode view model.
	/// </summary>
	public IRasterImageBackgroundModeViewModel RasterImageBackgroundModeViewModel { get; } =
		Factory.GetRasterImageBackgroundModeViewModel();

	public IList<IRasterImageBackgroundModeItemViewModel> RasterImageBackgroundModeViewModels { get; set; }

	public IRasterImageControlDataKindViewModel RasterImageControlDataKindViewModel =>
		Factory.GetRasterImageControlDataKindViewModel();

	/// <summary>
	/// Gets the raster image control data kind items.
	/// </summary>
	/// <value>The raster image control data kind items.</value>
	public IList<IRasterImageControlDataKindItemViewModel> RasterImageControlDataKindItemViewModels
	{
		get
		{
			// The list is built lazily with a default entry first. UpdateMachineDependencies may
			// later replace the backing field with a machine-filtered list.
			if (rasterImageControlDataKindItemViewModels == null)
			{
				rasterImageControlDataKindItemViewModels = new List<IRasterImageControlDataKindItemViewModel>();
				rasterImageControlDataKindItemViewModels.Add(new DefaultRasterImageControlDataKindItemViewModel());
				rasterImageControlDataKindItemViewModels.AddRange(
					RasterImageControlDataKindViewModel.GetItemsForDesignViewConfiguration());
			}

			return rasterImageControlDataKindItemViewModels;
		}
	}

	public IRasterViewImageForegroundModeViewModel RasterViewImageForegroundModeViewModel =>
		Factory.GetRasterViewImageForegroundModeViewModel();

	/// <summary>
	/// Gets the user defined display parameter view.
	/// </summary>
	public ListCollectionView UserDefinedDisplayParameterView { get; }

	/// <summary>
	/// Gets the command to close this popup.
	/// </summary>
	public ActionCommand ClosePopupCommand { get; }

	/// <summary>
	/// Gets or sets the active user defined display parameter view model.
	/// </summary>
	/// <value>The active display parameter view model.</value>
	public DisplayParameterItemViewModel ActiveUserDefinedDisplayParameterViewModel
	{
		get => activeUserDefinedDisplayParameterViewModel;
		set
		{
			// The comparison is by reference, so assigning the same item raises no change
			// notification.
			if (ActiveUserDefinedDisplayParameterViewModel != value)
			{
				activeUserDefinedDisplayParameterViewModel = value;
				OnAutoPropertyChanged(nameof(ActiveUserDefinedDisplayParameterViewModel));
			}
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether user defined display parameter is active.
	/// </summary>
	/// <value><c>true</c> if user defined display parameter; otherwise, <c>false</c>.</value>
	public bool IsUserDefinedActive
	{
		get => isUserDefinedActive;
		set
		{
			if (IsUserDefinedActive != value)
			{
				isUserDefinedActive = value;

				// Turning the value on writes ActiveUserDefinedDisplayParameterViewModel as the
				// current entry. This call throws if no user-defined item exists.
				if (value)
				{
					SetCurrentDisplayParameter(ActiveUserDefinedDisplayParameterViewModel);
				}

				OnAutoPropertyChanged("IsUserDefinedActive");
			}
		}
	}

	/// <summary>
	/// Gets the default display parameter view.
	/// </summary>
	public ListCollectionView DefaultDisplayParameterView { get; }

	/// <summary>
	/// Gets the underlying raster view options.
	/// </summary>
	/// <value>The raster view options.</value>
	public RasterViewOptionsViewModelBase RasterViewOptionsViewModelBase { get; }

	/// <summary>
	/// Gets or sets a value indicating whether this display parameter editor is opened.
	/// </summary>
	/// <value><c>true</c> if opened; otherwise, <c>false</c>.</value>
	public bool IsDisplayParameterEditorVisible
	{
		get => isDisplayParameterEditorVisible;
		set
		{
			if (isDisplayParameterEditorVisible != value)
			{
				isDisplayParameterEditorVisible = value;

				if (IsDisplayParameterEditorVisible)
				{
					// The controller is created on first access, so opening here also subscribes
					// to its Closed event.
					DisplayParameterEditorController.Open(this);
				}
				else
				{
					// Close raises the controller's Closed event, which sets this property to
					// false again. The guard above stops that from recursing because the field is
					// already false.
					DisplayParameterEditorController.Close();
				}

				OnAutoPropertyChanged(nameof(IsDisplayParameterEditorVisible));
			}
		}
	}

	/// <summary>
	/// Gets the underlying display parameter editor controller.
	/// </summary>
	public DisplayParameterEditorController DisplayParameterEditorController
	{
		get
		{
			if (displayParameterEditorController == null)
			{
				displayParameterEditorController = new DisplayParameterEditorController();
				displayParameterEditorController.Closed += DisplayParameterEditorControllerOnClosed;
			}

			return displayParameterEditorController;
		}
	}

	/// <summary>
	/// Gets or sets the active display parameter view model.
	/// </summary>
	/// <value>The active display parameter view model.</value>
	public DisplayParameterItemViewModel ActiveDisplayParameterViewModel
	{
		get => activeDisplayParameterViewModel;
		set
		{
			if (ActiveDisplayParameterViewModel != value)
			{
				activeDisplayParameterViewModel = value;
				OnAutoPropertyChanged(nameof(ActiveDisplayParameterViewModel));
			}
		}
	}

	/// <summary>
	/// Gets the display parameter items.
	/// </summary>
	public ObservableCollection<DisplayParameterItemViewModel> DisplayParameterItems { get; } = new();

	/// <summary>
	/// Cleanup the data, close opened editors...
	/// </summary>
	public override void Cleanup()
	{
		// The editor window is closed before the handler is detached, so the Closed event it
		// raises still reaches this instance.
		IsDisplayParameterEditorVisible = false;

		if (displayParameterEditorController != null)
		{
			displayParameterEditorController.Closed -= DisplayParameterEditorControllerOnClosed;
		}

		foreach (var item in DisplayParameterItems)
		{
			item.Cleanup();
		}
	}

	#region Methods

	/// <summary>
	/// Determines whether a display parameter is active.
	/// </summary>
	/// <param name="comb">The display parameter.</param>
	/// <returns></returns>
	public bool IsDisplayParameterActive(IRasterViewDisplayParameterEntryViewModel comb)
	{
		return RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.DisplayParameterOptionViewModel.CurrentEntry ==
		       comb.Id;
	}

	/// <summary>
	/// Updates the active status of the underlying display parameters.
	/// </summary>
	public void UpdateActiveStatus()
	{
		foreach (var item in DisplayParameterItems)
		{
			item.UpdateActiveStatus();
		}
	}

	public void SetCurrentDisplayParameter(DisplayParameterItemViewModel displayParameterItemViewModel)
	{
		// The option model is the source of truth for the active entry, and items compare their
		// own Id against it in IsDisplayParameterActive.
		RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.DisplayParameterOptionViewModel.CurrentEntry =
			displayParameterItemViewModel.Id;

		if (displayParameterItemViewModel.IsUserDefined)
		{
			ActiveUserDefinedDisplayParameterViewModel = displayParameterItemViewModel;
		}

		ActiveDisplayParameterViewModel = displayParameterItemViewModel;

		// The backing field is written directly so that the IsUserDefinedActive setter does not
		// call this method again.
		isUserDefinedActive = displayParameterItemViewModel.IsUserDefined;

		OnPropertyChanged(() => IsUserDefinedActive);
	}

	#endregion

	#region Private

	private DisplayParameterItemViewModel activeUserDefinedDisplayParameterViewModel;
	private DisplayParameterItemViewModel activeDisplayParameterViewModel;
	private DisplayParameterEditorController displayParameterEditorController;
	private bool isDisplayParameterEditorVisible;
	private bool isUserDefinedActive;

	private void DisplayParameterEditorControllerOnClosed(object sender, EventArgs eventArgs)
	{
		IsDisplayParameterEditorVisible = false;
	}

	/// <summary>
	/// Filters the specified arguments.
	/// </summary>
	/// <param name="obj">The arguments.</param>
	/// <returns></returns>
	private bool DefaultFilter(object obj)
	{
		if (obj is DisplayParameterItemViewModel item)
		{
			// Sample projects hide the stitch-length group and the fully disabled preset. All
			// other projects hide only the pattern-color background preset.
			if (false /* RasterViewOptionsViewModelBase.RasterViewViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Sample (other version) */)
			{
				return !item.IsUserDefined && item.Id != SymbolViewDisplayParameterDefaultOption.StitchLengthGroupId &&
				       item.Id != SymbolViewDisplayParameterDefaultOption.BackgroundAndForegroundDisabled;
			}

			return !item.IsUserDefined && item.Id != SymbolViewDisplayParameterDefaultOption.BackgroundPatternColorAndForegroundDisabled;
		}

		return false;
	}

	/// <summary>
	///Checks if argument is user defined
	/// </summary>
	/// <param name="obj">The arguments.</param>
	/// <returns></returns>
	private bool UserDefinedFilter(object obj)
	{
		return obj is DisplayParameterItemViewModel item && item.IsUserDefined;
	}

	/// <summary>
	/// Updates the machine dependencies.
	/// </summary>
	private void UpdateMachineDependencies()
	{
		#region Display Properties for Subproject Raster view

		IList<IRasterImageBackgroundModeItemViewModel> rasterImageBackgroundModeViewModels;

		if (false /* RasterViewOptionsViewModelBase.RasterViewViewModel.StateData.StateKind == StateKind.Pattern (other version) */)
		{
			rasterImageBackgroundModeViewModels = RasterImageBackgroundModeViewModel.GetItemsForTechnicViewConfiguration();
		}
		else
		{
			rasterImageBackgroundModeViewModels = RasterImageBackgroundModeViewModel.GetItemsForDesignViewConfiguration();
		}

		var tempRasterImageControlDataKindViewModels = new List<IRasterImageControlDataKindItemViewModel>();
		tempRasterImageControlDataKindViewModels.Add(new DefaultRasterImageControlDataKindItemViewModel());
		tempRasterImageControlDataKindViewModels.AddRange(
			RasterImageControlDataKindViewModel.GetItemsForDesignViewConfiguration());
		
		IMachineDataViewModel machineDataViewModel =
			RasterViewOptionsViewModelBase.RasterViewViewModel.PatternProjectDataViewModel.PatternCollectionViewModel
				.MachineDataViewModel;

		// The loops iterate over a ToList copy so that items can be removed from the original list
		// during the loop. Entries with a null Value are kept.
		foreach (var rasterImageControlDataKindItemViewModel in
				tempRasterImageControlDataKindViewModels.ToList())
		{
			if (rasterImageControlDataKindItemViewModel.Value != null)
			{
				var controlDataKind =
					ControlDataKindHelper.ToControlDataKind(rasterImageControlDataKindItemViewModel.Value);
				if (!machineDataViewModel.MachineData.IsControlDataAvailable(controlDataKind))
				{
					tempRasterImageControlDataKindViewModels.Remove(rasterImageControlDataKindItemViewModel);
				}
			}
		}

		foreach (var rasterImageBackgroundModeItemViewModel in rasterImageBackgroundModeViewModels.ToList())
		{
			ControlDataKind controlDataKind =
				ControlDataKindHelper.ToControlDataKind(rasterImageBackgroundModeItemViewModel.Value);
			if (!machineDataViewModel.MachineData.IsControlDataAvailable(controlDataKind))
			{
				rasterImageBackgroundModeViewModels.Remove(rasterImageBackgroundModeItemViewModel);
			}
		}

		// Entries are reassigned only when both filtered lists still hold something, because
		// First() would throw on an empty list.
		if (rasterImageBackgroundModeViewModels.Any() &&
		    tempRasterImageControlDataKindViewModels.Any())
		{
			foreach (var displayParameterItemViewModel in DisplayParameterItems)
			{
				// An item whose background is not supported by the machine falls back to the first
				// supported background mode. The same fallback applies to the middle-horizontal
				// mode below.
				if (!rasterImageBackgroundModeViewModels.Contains(displayParameterItemViewModel
					    .BackgroundModeItemViewModel))
				{
					displayParameterItemViewModel.RasterViewDisplayParameterEntryViewModel.Background =
						rasterImageBackgroundModeViewModels.First().Value;
				}

				if (!tempRasterImageControlDataKindViewModels.Contains(displayParameterItemViewModel
					    .MiddleHorizontalModeItemViewModel))
				{
					displayParameterItemViewModel.RasterViewDisplayParameterEntryViewModel.MiddleHorizontal =
						tempRasterImageControlDataKindViewModels.First().Value;
				}
			}
		}

		RasterImageBackgroundModeViewModels = rasterImageBackgroundModeViewModels;
		OnPropertyChanged(() => RasterImageBackgroundModeViewModels);

		// This assigns the backing field, so the lazy getter returns the filtered list instead of
		// rebuilding the unfiltered one.
		rasterImageControlDataKindItemViewModels = tempRasterImageControlDataKindViewModels;
		OnPropertyChanged(() => RasterImageControlDataKindItemViewModels);

		#endregion
	}

	/// <summary>
	/// Called when closing popup command execute
	/// </summary>
	private void OnClosePopupCommandExecute()
	{
		IsDisplayParameterEditorVisible = false;
	}

	/// <summary>
	/// Adds an item to the collection
	/// </summary>
	/// <param name="entry">An entry with display parameter properties.</param>
	private void AddItemToDisplayParameterItems(IRasterViewDisplayParameterEntryViewModel entry)
	{
		var item = new DisplayParameterItemViewModel(this, entry);
		DisplayParameterItems.Add(item);
	}

	private List<IRasterImageControlDataKindItemViewModel> rasterImageControlDataKindItemViewModels;

	#endregion Private
}
