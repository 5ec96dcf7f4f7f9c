using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Extensions;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

/// <summary>
/// Tab that groups three sub tabs (SFO, SFO init, group relation). Key handling, commits and the
/// data contract all follow whichever sub tab is active.
/// </summary>
public class FournisseurContainerViewModel : ContainerViewModelBase<SetupEditorTab>
{
	#region Constructor

	/// <summary>
	/// Configures the collection view source
	/// </summary>
	/// <param name="setupEditorViewModel">The <see cref="SetupEditorViewModel"/>.</param>
	public FournisseurContainerViewModel(SetupEditorViewModel setupEditorViewModel) : base(SetupEditorTab.Fournisseur)
	{
		SetupEditorViewModel = setupEditorViewModel;

		SfoSubContainerViewModel = new SfoSubContainerViewModel(this);
		SfoInitSubContainerViewModel = new SfoInitSubContainerViewModel(this);
		GroupRelationSubContainerViewModel = new GroupRelationSubContainerViewModel(this);
		
		// The backing field is set directly so that no table filter is stored during construction.
		// ActiveFournisseurSubTab keeps its default value, and its setter will only resync once
		// that value changes.
		activeViewModel = SfoSubContainerViewModel;
		
		ContainerViewModels = 
		[
			SfoSubContainerViewModel,
			SfoInitSubContainerViewModel,
			GroupRelationSubContainerViewModel,
		];

		// Sub tabs whose IsVisible is false are hidden by the shared visibility filter.
		ContainerListCollectionView = new ListCollectionView(ContainerViewModels)
		{
			Filter = ContainerViewModelBase.VisibilityFilter,
		};

		// This is only used as a typed expression to get property names. Its generic argument does
		// not matter because only the member names are taken.
		ContainerViewModelBase<TakeDownSubTab>? dummyItem = null;	// (for property filters)
		ContainerListCollectionView.SortDescriptions.Add(new(Property.NameOf(() => dummyItem.SortIndex), ListSortDirection.Ascending));

		// Live filtering and live sorting are enabled only where the view supports them. Without
		// them, changes to IsVisible would not re-filter the list until it is refreshed.
		if (ContainerListCollectionView.CanChangeLiveFiltering)
		{
			ContainerListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
			ContainerListCollectionView.IsLiveFiltering = true;
		}
		
		if (ContainerListCollectionView.CanChangeLiveSorting)
		{
			// Live sorting listens to IsVisible, even though the sort key is SortIndex.
			ContainerListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
			ContainerListCollectionView.IsLiveSorting = true;
		}
		
		IconResource = "FournisseurRechts27x16";

		ChangeLanguage();
	}

	#endregion


	#region Properties

	public ListCollectionView ContainerListCollectionView { get; }

	public override int SortIndex => (int)ContainerValue;

	public IPatternProjectDataViewModel PatternProjectDataViewModel => SetupEditorViewModel.PatternProjectDataViewModel;
	public IMachineDataViewModel MachineDataViewModel => PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel;
	

	#endregion
	#region Subcontainer viewModels
	
	/// <summary>
	/// Gets the SFO table control view model 
	/// </summary>
	/// <value>The SFO sub container view model table control view model.</value>
	public SfoSubContainerViewModel SfoSubContainerViewModel { get; }

	/// <summary>
	/// Gets the SFO Init sub container viewmodel
	/// </summary>
	/// <value>The SFO Init sub container view model table control view model.</value>
	public SfoInitSubContainerViewModel SfoInitSubContainerViewModel { get; }

	/// <summary>
	/// Gets the group relation control view model
	/// </summary>
	/// <value>The group relation control view model.</value>
	public GroupRelationSubContainerViewModel GroupRelationSubContainerViewModel { get; }

	private ContainerViewModelBase<FournisseurSubTab> activeViewModel;
	public ContainerViewModelBase<FournisseurSubTab> ActiveViewModel
	{
		get => activeViewModel;
		set
		{
			if (ActiveViewModel != value)
			{
				// The current table filter is saved before the active sub tab changes, so that it
				// can be restored for the sub tab being left.
				SetupEditorViewModel.StoreActiveTableFilter();
				activeViewModel = value;
				// A null value clears the active view model and leaves ActiveFournisseurSubTab
				// unchanged.
				if (value != null)
				{
					// Setting the enum calls back into this setter with the same instance. The
					// equality check stops that call from recursing.
					ActiveFournisseurSubTab = value.ContainerValue;
				}

				OnAutoPropertyChanged(nameof(ActiveViewModel));
			}
		}
	}

	public ObservableCollection<ContainerViewModelBase<FournisseurSubTab>> ContainerViewModels { get; }

	#endregion

	#region Public Methods

	public SetupEditorViewModel SetupEditorViewModel { get; }

	#region ActiveContainerValue

	private FournisseurSubTab activeFournisseurSubTab;
	public FournisseurSubTab ActiveFournisseurSubTab
	{
		get => activeFournisseurSubTab;
		set
		{
			if (ActiveFournisseurSubTab != value)
			{
				activeFournisseurSubTab = value;
				// An enum value outside these three cases leaves ActiveViewModel unchanged. The
				// transaction manager then still gets the previous sub tab's data contract.
				switch (value)
				{
					case FournisseurSubTab.GroupRelation:
						ActiveViewModel = GroupRelationSubContainerViewModel;
						break;
					case FournisseurSubTab.Sfo:
						ActiveViewModel = SfoSubContainerViewModel;
						break;
					case FournisseurSubTab.SfoInit:
						ActiveViewModel = SfoInitSubContainerViewModel;
						break;
				}
				// This throws if ActiveViewModel is null.
				ActiveViewModel.SetActiveDataContractInTransactionManager();
				OnAutoPropertyChanged(nameof(ActiveFournisseurSubTab));
			}
		}
	}

	#endregion
	

	/// <summary>
	/// This changes with the active sub tab. It throws if ActiveViewModel is null.
	/// </summary>
	public override IDataContract DataContract => ActiveViewModel.DataContract;

	/// <summary>
	/// Refresh the captions of the view
	/// </summary>
	public sealed override void ChangeLanguage()
	{
		// The sub tab captions are refreshed together with this tab's own caption.
		ContainerViewModels.ForEach(itm => itm.ChangeLanguage());

		Name = Translation["SetupData_FournisseurContainer"].ToString();
	}

	#region Hotkeys

	/// <summary>
	///    Handle an incoming key event and checks wether it needs to be processed by this viewmodel
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override bool HandleHotKey(KeyEventArgs e)
	{
		// Only the active sub tab sees hotkeys. Hidden sub tabs never receive them.
		return ActiveViewModel.HandleHotKey(e);
	}

	/// <summary>
	/// Handle an incoming Preview Key Up event and checks wether it needs to be processed by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyUp(KeyEventArgs e)
	{
		ActiveViewModel.HandlePreviewKeyUp(e);
	}

	/// <summary>
	/// Handles an incoming Preview Key Down event and checks wether it needs to be processes by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyDown(KeyEventArgs e)
	{
		ActiveViewModel.HandlePreviewKeyDown(e);
	}

	#endregion

	#region Cleanup

	/// <summary>
	/// Every sub tab is cleaned up, whether or not it is active.
	/// </summary>
	public override void Cleanup()
	{
		SfoSubContainerViewModel?.Cleanup();
		SfoInitSubContainerViewModel?.Cleanup();
		GroupRelationSubContainerViewModel?.Cleanup();
	}

	#endregion

	#endregion	

	#region Internal Functions

	/// <summary>
	/// Only the active sub tab is committed. Other sub tabs are assumed to have no open edit.
	/// </summary>
	internal override void CommitTableEditBeforeClose()
	{
		ActiveViewModel?.CommitTableEditBeforeClose();
	}

	#endregion

}
