/*
 * Opens the setup editor tool window at a chosen main tab and sub tab, and can also scroll to and
 * select table rows that match given keys. Each parameterless Show method calls Show first, then
 * sets ActiveMainTab on the content view model, and then sets the sub tab on the matching
 * container. Each overload that takes keys first calls its parameterless variant so the right tab
 * is active. It then filters the table control's InternalItems by key and passes the matches to
 * ScrollAndSelectedItem.
 */
namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.SetupEditor;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.Cycles;
using Phx.Components.UI.VmControls.Common.Tables.Sfo;
using Phx.Components.UI.VmControls.Common.Tables.StitchLengthGroup;
using Phx.Components.UI.VmControls.Common.Tables.Ycli;

public partial class ToolWindowSetupEditorViewModel : ToolWindowViewModelBase<SetupEditorViewModel>, IToolWindowSetupDataViewModel
{
	/// <summary>
	/// Passes the SetupEditor window type and the content view model factory to the base class,
	/// which exposes the result as ToolWindowContentViewModel.
	/// </summary>
	public ToolWindowSetupEditorViewModel(
		MainWindowViewModelBase mainWindowViewModel, Func<SetupEditorViewModel> viewModel)
		: base(mainWindowViewModel, ToolWindowType.SetupEditor, viewModel)
	{
	}

	public override void OnActivated()
	{
		// Runs before base.OnActivated, so the active view model's data contract is already set in
		// the transaction manager when the base activation logic runs.
		this.ToolWindowContentViewModel.ActiveViewModel.SetActiveDataContractInTransactionManager();

		base.OnActivated();
	}

	public void ShowTakeDownMain()
	{
		// Shows the window before switching tabs, so the tab changes apply to the content that is
		// now shown. The take-down methods then set the main tab and then the sub tab.
		this.Show();
		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.TakeDown;
		this.ToolWindowContentViewModel.TakeDownContainerViewModel.ActiveTakeDownSubTab = TakeDownSubTab.Main;
	}

	public void ShowTakeDownAuxiliary()
	{
		this.Show();
		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.TakeDown;
		this.ToolWindowContentViewModel.TakeDownContainerViewModel.ActiveTakeDownSubTab = TakeDownSubTab.Auxiliary;
	}

	public void ShowTakeDownCorrection()
	{
		this.Show();
		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.TakeDown;
		this.ToolWindowContentViewModel.TakeDownContainerViewModel.ActiveTakeDownSubTab = TakeDownSubTab.Correction;
	}

	public void ShowYdi()
	{
		this.Show();

		// The yarn carrier container can be null. In that case the window is still shown, but both
		// tab selections are skipped.
		if (this.ToolWindowContentViewModel.YarnCarrierContainerViewModel is null)
		{
			return;
		}

		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.YarnCarrier;
		this.ToolWindowContentViewModel.YarnCarrierContainerViewModel.ActiveYarnCarrierSubTab = YarnCarrierSubTab.Ydi;
	}

	public void ShowYci()
	{
		this.Show();

		if (this.ToolWindowContentViewModel.YarnCarrierContainerViewModel is null)
		{
			return;
		}

		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.YarnCarrier;
		this.ToolWindowContentViewModel.YarnCarrierContainerViewModel.ActiveYarnCarrierSubTab = YarnCarrierSubTab.Yci;
	}

	public void ShowYcli()
	{
		this.Show();

		if (this.ToolWindowContentViewModel.YarnCarrierContainerViewModel is null)
		{
			return;
		}

		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.YarnCarrier;
		this.ToolWindowContentViewModel.YarnCarrierContainerViewModel.ActiveYarnCarrierSubTab = YarnCarrierSubTab.Ycli;
	}

	/// <summary>
	/// Opens the Ycli sub tab and selects every row whose item key is in ycliKeys. For example,
	/// keys {3, 7} against rows keyed 1 to 10 select two rows. An empty array passes an empty list.
	/// </summary>
	public void ShowYcli(Key16[] ycliKeys)
	{
		this.ShowYcli();

		// ShowYcli returning early does not stop this method, so the null check is repeated here
		// before the container is dereferenced.
		if (this.ToolWindowContentViewModel.YarnCarrierContainerViewModel is null)
		{
			return;
		}

		TableYcliControlViewModel tableYcliCtl = this.ToolWindowContentViewModel.YarnCarrierContainerViewModel.YcliSubContainerViewModel.TableYcliControlViewModel;

		List<TableItemYcliWrapperViewModel> ycliList = tableYcliCtl.InternalItems.Where(
			itm => ycliKeys.Contains(itm.ItemViewModel.Key)).ToList();

		tableYcliCtl.ScrollAndSelectedItem(ycliList.ToList());
	}

	public void ShowYpi()
	{
		this.Show();

		if (this.ToolWindowContentViewModel.YarnCarrierContainerViewModel is null)
		{
			return;
		}

		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.YarnCarrier;
		this.ToolWindowContentViewModel.YarnCarrierContainerViewModel.ActiveYarnCarrierSubTab = YarnCarrierSubTab.Ypi;
	}

	public void ShowReclaiming()
	{
		this.Show();
		// Reclaiming, as well as the stitch length and group tabs, is a sub tab under the stitch
		// length main tab.
		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.StitchLength;
		this.ToolWindowContentViewModel.StitchLengthContainerViewModel.ActiveStitchLengthSubTab = StitchLengthSubTab.Pnp;
	}

	public void ShowStitchLength()
	{
		this.Show();
		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.StitchLength;
		this.ToolWindowContentViewModel.StitchLengthContainerViewModel.ActiveStitchLengthSubTab = StitchLengthSubTab.Np;
	}

	public void ShowStitchDensity()
	{
		this.Show();
		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.StitchDensity;
	}

	public void ShowFournisseur()
	{
		this.Show();
		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.Fournisseur;
		this.ToolWindowContentViewModel.FournisseurContainerViewModel.ActiveFournisseurSubTab = FournisseurSubTab.Sfo;
	}

	/// <summary>
	/// Opens the Sfo sub tab and selects rows by matching the Key value of each Key16 against the
	/// row's TableFournisseurIndex, not against the item key.
	/// </summary>
	public void ShowFournisseur(Key16[] fournisseurKeys)
	{
		this.ShowFournisseur();

		TableSfoControlViewModel tableSfoCtl = this.ToolWindowContentViewModel.FournisseurContainerViewModel.SfoSubContainerViewModel.TableSfoControlViewModel;

		// Only the table control is checked for null here, and the method returns without
		// selecting anything. The containers on the path to it are not checked.
		if (tableSfoCtl == null)
		{
			return;
		}

		// This projection is lazy, so it is enumerated again for each row tested in the Where
		// below.
		var fournisseurUshorts = fournisseurKeys.Select(key16 => key16.Key);

		List<TableItemSfoWrapperViewModel> sfoList = tableSfoCtl.InternalItems.Where(
			itm => fournisseurUshorts.Contains(itm.TableFournisseurIndex)).ToList();

		tableSfoCtl.ScrollAndSelectedItem(sfoList);
	}

	public void ShowStitchLengthGroup()
	{
		this.Show();
		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.StitchLength;
		this.ToolWindowContentViewModel.StitchLengthContainerViewModel.ActiveStitchLengthSubTab = StitchLengthSubTab.Npgk;
	}

	/// <summary>
	/// Selects every row whose item key is in keys, whether or not it is a main item.
	/// </summary>
	public void ShowStitchLengthGroup(Key16[] keys)
	{
		this.ShowStitchLengthGroup();

		TableStitchLengthGroupControlViewModel ctl = this.ToolWindowContentViewModel.StitchLengthContainerViewModel.StitchLengthNpgkSubContainerViewModel.TableStitchLengthGroupControlViewModel;

		List<TableItemStitchLengthGroupWrapperViewModel> selectedItms = ctl.InternalItems.Where(
			itm => keys.Contains(itm.ItemViewModel.Key)).ToList();

		ctl.ScrollAndSelectedItem(selectedItms);
	}

	/// <summary>
	/// Same lookup as ShowStitchLengthGroup(keys), but it keeps only rows flagged IsMainItem. So a
	/// key that occurs on several rows selects only its main-item rows.
	/// </summary>
	public void ShowStitchLengthGroupMainItems(Key16[] keys)
	{
		this.ShowStitchLengthGroup();

		TableStitchLengthGroupControlViewModel ctl = this.ToolWindowContentViewModel.StitchLengthContainerViewModel.StitchLengthNpgkSubContainerViewModel.TableStitchLengthGroupControlViewModel;

		List<TableItemStitchLengthGroupWrapperViewModel> selectedItms = ctl.InternalItems.Where(
				itm => keys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem).ToList();

		ctl.ScrollAndSelectedItem(selectedItms);
	}

	public void ShowStitchLengthSecond()
	{
		this.Show();
		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.StitchLength;
		this.ToolWindowContentViewModel.StitchLengthContainerViewModel.ActiveStitchLengthSubTab = StitchLengthSubTab.Nps;
	}

	public void ShowStitchLengthCorrection()
	{
		this.Show();
		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.StitchLength;
		this.ToolWindowContentViewModel.StitchLengthContainerViewModel.ActiveStitchLengthSubTab = StitchLengthSubTab.Correction;
	}

	public void ShowCarriageSpeed()
	{
		this.Show();
		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.CarriageSpeed;
	}

	public void ShowCycle()
	{
		this.Show();
		this.ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.Cycle;
	}

	/// <summary>
	/// Opens the cycle tab and looks up the keys in two separate tables of the overview control:
	/// the cycle table and the counter table.
	/// </summary>
	public void ShowCycle(Key16[] keys)
	{
		this.ShowCycle();

		TableCycleOverviewControlViewModel table = this.ToolWindowContentViewModel.CycleContainerViewModel.TableCycleOverviewControlViewModel;

		// The cycle table only gets direct or cycle switch rows and the counter table only counter rows, even when
		// the same key is present in both tables.
		var cycleList = table.CycleViewModel.InternalItems.Where(
			itm => keys.Contains(itm.ItemViewModel.Key) 
				   && (itm.ItemViewModel.ItemType == Components.Data.PatternData.Tables.TableItemCycleType.Direct 
					   || itm.ItemViewModel.ItemType == Components.Data.PatternData.Tables.TableItemCycleType.CycleSwitch) /* other version: DMA || MA, the cycle table's rows */).ToList();

		// A key stored both as a Direct row and as a Counter row ends up in both lists, so both
		// tables scroll and select.
		var counterList = table.CounterViewModel.InternalItems.Where(
			itm => keys.Contains(itm.ItemViewModel.Key)
				   && itm.ItemViewModel.ItemType == Components.Data.PatternData.Tables.TableItemCycleType.Counter /* TC */).ToList();

		// ScrollAndSelectedItem is called only for a table that has at least one match. A table
		// with no match is not given an empty list.
		if (cycleList.Any())
		{
			this.ToolWindowContentViewModel.CycleContainerViewModel.TableCycleOverviewControlViewModel.CycleViewModel.ScrollAndSelectedItem(cycleList);
		}

		if (counterList.Any())
		{
			this.ToolWindowContentViewModel.CycleContainerViewModel.TableCycleOverviewControlViewModel.CounterViewModel.ScrollAndSelectedItem(counterList);
		}
	}
}
