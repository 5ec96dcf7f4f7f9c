/*
 * Builds the technic-preset view of a machine's yarn carrier domain: slot view models for the
 * carrier and magazine entries of the carrier table, eight rails of two tracks each, and the
 * placement of slots on tracks by key. The constructor runs slot creation, rail creation and
 * sorting in that order, since sorting looks slots up by key and places them on tracks of rails
 * that must already exist. A drop onto a rail swaps the technic colors assigned to two carrier
 * keys and asks the pattern service to recheck both keys. Changes to the active Sen, selection and
 * display mode are pushed down to the slots and to the tracks of visible rails.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.YarnCarrierPropertiesTechPreset;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModelTechPreset
{
	public class YcDomainTechPresetViewModel : BindingBase, ICleanup
	{
		private const byte MaxTrackCount = 16;

		/// <summary>
		/// Filled with eight rails by the constructor; Rails exposes only a prefix of them.
		/// </summary>
		private readonly List<YcRailTechPresetViewModel> rails;

		private readonly ITableItemRefYc tableItemEmpty;

		private SenUsage activeSen;

		private byte visibleRails;

		private Ylr activeYlr;

		private YarnCarriersDataMode yarnCarriersDataMode;

		private bool showTechnicColorResetButton;

		private DisplayMode ycParkDisplayMode;

		private YarnCarrierPropertiesTechPresetViewModel yarnCarrierPropertiesTechPresetViewModel;

		public ActionCommand<DragDropInformation> DropCommand { get; }

		/// <summary>
		/// Rebuilt on every read, so each access returns a new list holding only the magazine slots.
		/// </summary>
		public IList<YcSlotTechPresetViewModel> MagazineYarnCarriers
			=> YcSlotViewModelCollection
				.Where(itm => ((ITableItemRefBaseViewModel)itm.SenYc).Key.GetTableColorType() == TableColorTypes.MagazinColor)
				.ToList();

		public YarnCarriersDataMode YarnCarriersDataMode
		{
			get => yarnCarriersDataMode;
			// Setting always switches the park to technic yarn preset display, shows the reset
			// button and refreshes each slot's usage, even when the value is unchanged.
			set
			{
				YcParkDisplayMode = DisplayMode.TechnicYarnPreset;
				yarnCarriersDataMode = value;
				ShowTechnicColorResetButton = true;
				UpdateUsedYarnCarrier();
			}
		}

		public ActionCommand ResetTechnicYarnPreset { get; }

		public DisplayMode YcParkDisplayMode
		{
			get => ycParkDisplayMode;
			set
			{
				// A real change resets every slot to writable TechnicOnly behavior before bindings
				// are notified.
				if (ycParkDisplayMode != value)
				{
					ycParkDisplayMode = value;
					UpdateDisplayModeSettings();
					OnAutoPropertyChanged();
				}
			}
		}

		public bool ShowTechnicColorResetButton
		{
			get => showTechnicColorResetButton;
			set
			{
				if (showTechnicColorResetButton != value)
				{
					showTechnicColorResetButton = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public ITableYcViewModel TableYcViewModel { get; }

		public IMachineData MachineData { get; set; }

		public YarnCarrierPropertiesTechPresetViewModel YarnCarrierPropertiesTechPresetViewModel
		{
			get => yarnCarrierPropertiesTechPresetViewModel;
			set => yarnCarrierPropertiesTechPresetViewModel = value;
		}

		/// <summary>
		/// Takes the first VisibleRails rails in creation order and reverses them, so with six
		/// visible rails the view gets rails 5 down to 0 and the last two stay hidden.
		/// </summary>
		public IEnumerable<YcRailTechPresetViewModel> Rails => rails.Take(VisibleRails).Reverse();

		public byte VisibleRails
		{
			get => visibleRails;
			set
			{
				if (visibleRails != value)
				{
					visibleRails = value;
					// Rails is computed from VisibleRails, so its change is raised too for bound
					// lists to re-read it.
					OnPropertyChanged(() => Rails);
					OnAutoPropertyChanged();
				}
			}
		}

		[NotNull]
		public Collection<YcSlotTechPresetViewModel> YcSlotViewModelCollection { get; }

		public YcDomainTechPresetViewModel(ITableYcViewModel tableYcViewModel, IMachineData machineData)
		{
			activeYlr = Ylr.Right;
			YcSlotViewModelCollection = new Collection<YcSlotTechPresetViewModel>();
			// Key k (0 to 4) maps to four consecutive base positions starting at B03 plus k; key
			// 2, for example, gives B05, B06, B07 and B08.
			this.BasePositionTranslationTable = new Dictionary<byte, List<BasePosition>>
			{
				{
				 0, new List<BasePosition>
				 {
					 BasePosition.B03, BasePosition.B04, BasePosition.B05, BasePosition.B06
				 }
				},
				{
				 1, new List<BasePosition>
				 {
					 BasePosition.B04, BasePosition.B05, BasePosition.B06, BasePosition.B07
				 }
				},
				{
				 2, new List<BasePosition>
				 {
					 BasePosition.B05, BasePosition.B06, BasePosition.B07, BasePosition.B08
				 }
				},
				{
				 3, new List<BasePosition>
				 {
					 BasePosition.B06, BasePosition.B07, BasePosition.B08, BasePosition.B09
				 }
				},
				{
				 4, new List<BasePosition>
				 {
					 BasePosition.B07, BasePosition.B08, BasePosition.B09, BasePosition.B10
				 }
				}
			};
			TableYcViewModel = tableYcViewModel;
			MachineData = machineData;
			tableItemEmpty = TableYcViewModel.CreateItem();
			tableItemEmpty.Key = Key16.Empty;
			rails             = new List<YcRailTechPresetViewModel>();
			InitSlotViewModels();
			InitRailViewModels();
			SortSlotsToRails();
			// Two tracks per rail: a TrackCount of 12 gives 6 visible rails, and integer division
			// drops an odd last track.
			VisibleRails = (byte)(machineData.Attrib.TrackYcConfig.TrackCount / 2);
			DropCommand = new ActionCommand<DragDropInformation>(OnDropCommandExecute);
			ResetTechnicYarnPreset = new ActionCommand(OnResetTechnicYarnPresetCommandExecute);
			// Assigned last because its setter walks the slots created above.
			YarnCarriersDataMode = YarnCarriersDataMode.YarnCarriersTechConfigActive;
		}

		private void OnDropCommandExecute(DragDropInformation dragDropInfo)
		{
			if (dragDropInfo.To == DragLocation.Rail)
			{
				DropToTrack(dragDropInfo);
			}
		}

		private void DropToTrack(DragDropInformation dragDropInfo)
		{
			YcSlotTechPresetViewModel ycSlotFrom            = dragDropInfo.FromDataItem as YcSlotTechPresetViewModel;
			YcSlotTechPresetViewModel ycSlotTo              = dragDropInfo.ToDataItem as YcSlotTechPresetViewModel;
			// Dropping a slot onto itself does nothing, and moves are accepted only while no Sen
			// is active.
			if (!ReferenceEquals(ycSlotFrom, ycSlotTo) && ActiveSen == SenUsage.NotUsed)
			{
				MoveSlotData(ycSlotFrom, ycSlotTo, dragDropInfo);
			}
		}

		private void MoveSlotData(
			YcSlotTechPresetViewModel sourceSlot,
			YcSlotTechPresetViewModel targetSlot,
			DragDropInformation       dragDropInfo)
		{
			// The casts in DropToTrack yield null when a drag item is not a slot, so such drops
			// are ignored here.
			if (sourceSlot != null && targetSlot != null)
			{
				ITableItemRefYc         destinationYcTableItem = targetSlot.SenYc.DataItem;
				ITableItemRefYc         movedYcTableItem       = sourceSlot.SenYc.DataItem;

				// The target slot decides from the drag unit and key states whether it accepts the
				// move; a refusal leaves all assignments untouched.
				if (!targetSlot.CanReceiveItem(sourceSlot, dragDropInfo.Unit, dragDropInfo.KeyStates))
					return;

				// Technic color entries currently assigned to the destination carrier key.
				var destinationTech = destinationYcTableItem.Table
					                      .Machine.Attrib.BaseData.TableTechnicColor
					                      .Where(x => x.AssignedYarnCarrierKey.Key == destinationYcTableItem.Key.Key)
					                      .ToList();

				List<Key16> technicKeysToUpdate = [Key16.Empty];
				if (destinationTech.Any())
				{
					foreach (var technic in destinationTech)
					{
						technicKeysToUpdate.Add(technic.Key);
					}

					technicKeysToUpdate.Remove(Key16.Empty);
				}

				// Both lists are materialized with ToList before either reassignment, so entries
				// just given the destination key are not swapped back; technic T1 on key 70 and T2
				// on key 85 end as T1 on 85 and T2 on 70.
				var movedTechnic = movedYcTableItem.Table
					                   .Machine.Attrib.BaseData.TableTechnicColor
					                   .Where(x => x.AssignedYarnCarrierKey.Key == movedYcTableItem.Key.Key)
					                   .ToList();

				// The source carrier's technics are reassigned to the destination key, and the
				// destination's own technics are moved to the source key, so the sets are swapped.
				if (movedTechnic.Any())
				{
					var oldKey = destinationYcTableItem.Key;

					movedTechnic.ForEach(x => x.AssignedYarnCarrierKey = oldKey);
				}

				if (destinationTech.Any())
				{
					var sourceKey = movedYcTableItem.Key;

					destinationTech.ForEach(x => x.AssignedYarnCarrierKey = sourceKey);
				}

				// Both keys are rechecked even when neither had technics assigned.
				SetTechnicStateForYcInvalid(new List<Key16> { movedYcTableItem.Key, destinationYcTableItem.Key });
			}
		}

		public Ylr ActiveYlr
		{
			get => activeYlr;
			set
			{
				if (activeYlr != value)
				{
					activeYlr = value;
					// Only tracks on the rails currently visible receive the new side.
					Rails.SelectMany(rail => rail.Tracks).ForEach(track => track.ActiveYlr = activeYlr);
				}
			}
		}

		private void UpdateOnYlrChanged(Ylr ylr)
		{
			var trackList = Rails.SelectMany(x => x.Tracks)
				.OrderBy(x => ylr == Ylr.Right ? x.YlrTrackIndex : x.TrackIndex)
				.ToArray();

			int count = trackList.Length - 1;
			foreach (var rail in Rails)
			{
				if (count < 0)
				{
					break;
				}
				Enumerable.Range(0, 2).ForEach(x =>
					{
						if (count % 2 != 0)
						{
							rail.TrackA = trackList.ElementAt(count);
						}
						else
						{
							rail.TrackB = trackList.ElementAt(count);
						}

						count--;
					});
			}
		}

		public SenUsage ActiveSen
		{
			get => activeSen;
			set
			{
				if (activeSen != value)
				{
					activeSen = value;
					ActiveSenChanged();
				}
			}
		}

		private void ActiveSenChanged()
		{
			// Only yarn carrier color slots take the active Sen; magazine slots keep their own
			// value.
			YcSlotViewModelCollection
				.Where(x => x.SenYc.YarnCarrierColorViewModel.ColorType == TableColorTypes.YarnCarrierColor)
				.ForEach(x => x.ActiveSen = ActiveSen);

			// Base positions are then recomputed on every track of the visible rails.
			Rails.SelectMany(x => x.Tracks)
				.ForEach(x => x.UpdateBasePositionOnTrack());
		}

		public void Cleanup()
		{
			// Unsubscribes first; slots and rails are cleaned up before their collections are
			// emptied, leaving both empty.
			EventAggregator.Unsubscribe(this);
			YcSlotViewModelCollection.ForEach(itm => itm.Cleanup());
			if (rails != null)
			{
				rails.ForEach(m => m.Cleanup());
				rails.Clear();
			}

			YcSlotViewModelCollection.Clear();
		}

		public Dictionary<byte, List<BasePosition>> BasePositionTranslationTable { get; }

		internal void OnSlotSelectionChanged(YcSlotTechPresetViewModel ycSlotViewModel)
		{
			// Slots not in this domain's collection are ignored.
			if (this.YcSlotViewModelCollection.Contains(ycSlotViewModel))
			{
				// Every earlier selection is cleared before this slot is marked and the properties
				// view is pointed at its table item.
				this.RemoveSelectionExpectedKey();
				ycSlotViewModel.SetIsSlotSelected(true);
				this.YarnCarrierPropertiesTechPresetViewModel.TableItemYcViewModel = ycSlotViewModel.SenYc;
			}
		}

		internal void SetTechnicStateForYcInvalid(IEnumerable<Key16> ycKeys)
		{
			// Resolves the application service from the dependency container on each call and
			// passes it the carrier table with the key list.
			DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.CheckYcDependencies(this.TableYcViewModel, ycKeys.ToList());
		}

		internal void RemoveSelectionExpectedKey()
		{
			// A slot counts as selected when any of its three selection flags is set.
			foreach (YcSlotTechPresetViewModel ycSlotViewModel in YcSlotViewModelCollection.Where(
					         x => x.IsSlotSelected || x.IsTechnicSelected || x.IsYarnCarrierSelected))
			{
				ycSlotViewModel.Unselect();
			}
		}

		private void InitRailViewModels()
		{
			// Eight rails of two tracks give the sixteen tracks that SortSlotsToRails fills.
			for (byte railIndex = 1; railIndex <= 8; ++railIndex)
			{
				rails.Add(new YcRailTechPresetViewModel(this));
			}
		}

		private void InitSlotViewModels()
		{
			// Only yarn carrier (Sen) and magazine (Mit) carriers get slots; the rail sorting expects them to cover keys
			// 65..128.
			foreach (var entry in TableYcViewModel.Items.Where(
					         entry => entry.YarnCarrierColorViewModel.ColorType ==
					                  TableColorTypes.YarnCarrierColor
					         || entry
						         .YarnCarrierColorViewModel
						         .ColorType ==
					         TableColorTypes.MagazinColor))
			{
				YcSlotTechPresetViewModel ycSlotViewModel =
					new YcSlotTechPresetViewModel(this, entry);
				YcSlotViewModelCollection.Add(ycSlotViewModel);
			}
		}

		private void SortSlotsToRails()
		{
			int slotCountInTrack = 4;
			// With no slots every track stays empty and keeps its default index.
			if (YcSlotViewModelCollection.Any())
			{
				for (ushort trackIndex = 0; trackIndex < 16; trackIndex++)
				{
					// Track n holds keys 65 + 4n through that plus 3: track 0 gets 65 to 68, track
					// 15 gets 125 to 128.
					ushort key1 = (ushort)(65 + trackIndex * slotCountInTrack);
					ushort key2 = (ushort)(key1 + slotCountInTrack - 1);
					YcRailTechPresetViewModel ycRail = rails.ElementAt(trackIndex / 2);
					// Even tracks go on TrackB and odd ones on TrackA of rail n / 2, so rail 0
					// holds keys 65 to 68 on B and 69 to 72 on A.
					YcTrackTechPresetViewModel ycTrack = trackIndex % 2 == 0
						                                     ? ycRail.TrackB
						                                     : ycRail.TrackA;
					for (ushort ycKey = key1; ycKey <= key2; ycKey++)
					{
						// First throws InvalidOperationException if a key in the range has no
						// slot.
						YcSlotTechPresetViewModel slotViewModel =
							YcSlotViewModelCollection.First(
								itm => ((ITableItemRefBaseViewModel)itm.SenYc).Key.Equals(ycKey));
						// Slot positions are 1-based: key 70 on track 1, which holds 69 to 72,
						// lands in position 2.
						ycTrack.SetYcSlot((ushort)(ycKey - key1 + 1), slotViewModel);
					}
					// Stored track numbers run from 1 to 16.
					ycTrack.TrackIndex = (byte)(trackIndex + 1);
					ycTrack.UpdateBasePositionOnTrack();
				}
			}
		}

		private void UpdateUsedYarnCarrier()
		{
			// Each slot recomputes its own usage.
			YcSlotViewModelCollection.ForEach(itm => { itm.UpdateUsage(); });
		}

		private void UpdateDisplayModeSettings()
		{
			foreach (YcSlotTechPresetViewModel slotViewModel in YcSlotViewModelCollection)
			{
				slotViewModel.ResetSlotBehavior();
				slotViewModel.IsReadOnly = false;
				slotViewModel.SlotBehavior = SlotBehavior.TechnicOnly;
			}
		}

		private void OnResetTechnicYarnPresetCommandExecute()
		{
			// Reads the carrier descriptions the machine defines and writes their technic yarn
			// presets into the carrier data table.
			var ycDescriptions = YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(MachineData, false);
			YarnCarrierDescription.SetTechnicYarnPresets(ycDescriptions, TableYcViewModel.DataTable);
		}
	}
}
