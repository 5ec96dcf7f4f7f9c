/*
 * Keeps the cam-modification settings of one machine's six knitting systems in step with view
 * items, and writes user edits back to the machine data. UpdateMachineData attaches an
 * IMachineData and subscribes to its cam-modification DataChanged event. UpdateCamModifications
 * then loads every valid system, needle bed and carriage direction from HasCamModification and
 * ValidCamModifications. Single-cell toggles come in through OnCamModificationStateChanged, and
 * default-row toggles through OnCamModificationDefaultItemChanged, which pushes one value into the
 * matching item of every system. UpdateDefaultModificationItems folds the per-system states back
 * into tri-state default rows. The isUpdateRunning flag blocks write-back while items are loaded
 * from data, and Cleanup detaches the handler and empties the collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl
{
	/// <summary>
	/// Every child item gets this instance as its owner in the constructor, so the children can
	/// reach the internal handlers below.
	/// </summary>
	public class MachineCamModificationsViewModel : Phx.Components.UI.BasicControls.BaseClasses.BindingBase, Phx.Components.Infrastructure.ICleanup
	{
		/// <summary>
		/// Holds one default row per SupportedModifications entry, in the dictionary's enumeration
		/// order, and backs DefaultCamModificationListCollectionView.
		/// </summary>
		private readonly System.Collections.Generic.List<Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationDefaultItemViewModel> defaultCamModificationItems;
		/// <summary>
		/// Backing field. InitSelectedCamModification writes it directly, so selecting from data
		/// skips the dialogs and removals done in the property setter.
		/// </summary>
		private Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationDefaultItemViewModel selectedCamModificationDefaultItemViewModel;
		/// <summary>
		/// Holds header items for S1 to S6. UpdateCamModifications copies each system's validity
		/// into them and marks the first and last header.
		/// </summary>
		private readonly System.Collections.Generic.List<Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel> systemHeaderItems;
		/// <summary>
		/// Set only for the span of UpdateCamModifications that copies data into item states. While
		/// it is true, OnCamModificationStateChanged returns at once, so loading never writes back
		/// to the machine data.
		/// </summary>
		private bool isUpdateRunning;
		/// <summary>
		/// Backing field for CamModificationsEditable. It is computed in UpdateCamModifications
		/// from valid non-Standard modifications and OptionsEditable.
		/// </summary>
		private bool camModificationsEditable;
		/// <summary>
		/// Holds exactly one item per knitting system S1 to S6, all created in the constructor
		/// whatever the machine. IsValidForMachine marks which of them the attached machine
		/// actually has.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem, Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel> knittingSystems = new System.Collections.Generic.Dictionary<Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem, Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel>();
		/// <summary>
		/// Starts true. It only affects CamModificationsEditable, and only from the next
		/// UpdateCamModifications on.
		/// </summary>
		private bool optionsEditable = true;
		/// <summary>
		/// Maps each modification offered in the selector to its translation key. The insertion
		/// order also sets the order of the default rows.
		/// </summary>
		public System.Collections.Generic.Dictionary<Phx.Components.Data.PatternData.Machine.CamModification, string> SupportedModifications { get; } = new System.Collections.Generic.Dictionary<Phx.Components.Data.PatternData.Machine.CamModification, string> { { Phx.Components.Data.PatternData.Machine.CamModification.Standard, "" }, { Phx.Components.Data.PatternData.Machine.CamModification.HoldDeepWithTuck, "SystemModifications_ConfigMCSystem_HoldDeep" }, { Phx.Components.Data.PatternData.Machine.CamModification.DevoreOneSystem, "SystemModifications_ConfigMCSystem_DevoreOneSystem" }, { Phx.Components.Data.PatternData.Machine.CamModification.FlexPly, "SystemModifications_ConfigMCSystem_FlexPly" } };
		public MachineCamModificationsViewModel()
		{
			defaultCamModificationItems = new System.Collections.Generic.List<Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationDefaultItemViewModel>();
			// Creates one default row per supported modification.
			foreach (System.Collections.Generic.KeyValuePair<Phx.Components.Data.PatternData.Machine.CamModification, string> camModificationItem in SupportedModifications)
			{
				Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationDefaultItemViewModel item = new Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationDefaultItemViewModel(this, camModificationItem.Key, camModificationItem.Value);
				defaultCamModificationItems.Add(item);
			}
			// Fills all six systems up front. Later code indexes S1 to S6 directly and relies on
			// every key being present.
			knittingSystems[Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S1] = new Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel(this, Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S1);
			knittingSystems[Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S2] = new Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel(this, Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S2);
			knittingSystems[Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S3] = new Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel(this, Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S3);
			knittingSystems[Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S4] = new Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel(this, Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S4);
			knittingSystems[Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S5] = new Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel(this, Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S5);
			knittingSystems[Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S6] = new Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel(this, Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S6);
			systemHeaderItems = new System.Collections.Generic.List<Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel>
			{
				new Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel(this, Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S1), 
				new Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel(this, Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S2), 
				new Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel(this, Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S3), 
				new Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel(this, Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S4), 
				new Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel(this, Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S5), 
				new Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel(this, Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S6)
			};
			// Shows a default row only while its front or rear bed is enabled.
			System.Windows.Data.ListCollectionView listCollectionView = new System.Windows.Data.ListCollectionView(defaultCamModificationItems);
			listCollectionView.Filter = DefaultCamModificationFilter;
			DefaultCamModificationListCollectionView = listCollectionView;
			// Live filtering shows or hides a row as soon as its enabled flags change, with no
			// manual Refresh. It is only turned on where the view supports it.
			if (DefaultCamModificationListCollectionView.CanChangeLiveFiltering)
			{
				// Never dereferenced. It only gives the lambdas below a typed target from which to
				// take the property names.
				Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationDefaultItemViewModel dummyItem = null;
				DefaultCamModificationListCollectionView.LiveFilteringProperties.Add(Phx.Components.UI.BasicControls.Helpers.Property.NameOf<bool>(() => dummyItem.IsFrontModificationEnabled));
				DefaultCamModificationListCollectionView.LiveFilteringProperties.Add(Phx.Components.UI.BasicControls.Helpers.Property.NameOf<bool>(() => dummyItem.IsRearModificationEnabled));
				DefaultCamModificationListCollectionView.IsLiveFiltering = true;
			}
			// The first default row comes from the first SupportedModifications entry, which is
			// Standard. The setter is not used here because no machine data is attached yet.
			selectedCamModificationDefaultItemViewModel = defaultCamModificationItems.First();
		}
		/// <summary>
		/// Rejects anything that is not a default row, and any row with neither bed enabled.
		/// </summary>
		private static bool DefaultCamModificationFilter(object obj) => (obj is Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationDefaultItemViewModel camModificationDefaultItemViewModel) && (camModificationDefaultItemViewModel.IsFrontModificationEnabled || camModificationDefaultItemViewModel.IsRearModificationEnabled);
		public System.Windows.Data.ListCollectionView DefaultCamModificationListCollectionView { get; }
		public Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationDefaultItemViewModel SelectedCamModificationDefaultItemViewModel
		{
			get => selectedCamModificationDefaultItemViewModel;
			set
			{
				if (SelectedCamModificationDefaultItemViewModel != value)
				{
					// Runs before the field changes, so the handler sees the old modification.
					// Example: going from FlexPly to Standard shows the FlexPly-deactivated
					// message, removes FlexPly from every valid system, bed and direction, and
					// reloads. UpdateShowFlexPlyCheckBox then clears UseFlexPlyForKnitting.
					HandelCamModificationChange(selectedCamModificationDefaultItemViewModel.CamModification, value.CamModification);
					selectedCamModificationDefaultItemViewModel = value;
					UpdateShowDevoreCheckBox();
					UpdateShowFlexPlyCheckBox();
					OnAutoPropertyChanged();
				}
			}
		}
		/// <summary>
		/// Set only by UpdateCamModifications.
		/// </summary>
		public bool CamModificationsEditable
		{
			get => camModificationsEditable;
			set
			{
				if (CamModificationsEditable != value)
				{
					camModificationsEditable = value;
					OnAutoPropertyChanged();
				}
			}
		}
		/// <summary>
		/// Changing this does not recompute CamModificationsEditable by itself. The new value takes
		/// effect at the next UpdateCamModifications.
		/// </summary>
		public bool OptionsEditable
		{
			get => optionsEditable;
			set
			{
				if (OptionsEditable != value)
				{
					optionsEditable = value;
					OnAutoPropertyChanged();
				}
			}
		}
		/// <summary>
		/// Reads and writes the attached machine data directly, with no local copy, so it needs
		/// MachineData to be set.
		/// </summary>
		public bool UseDevoreForKnitting
		{
			get => MachineData.Attrib.CamModification.UseDevore1SystemModificatedSystemsForStandardKnitting;
			set
			{
				if (UseDevoreForKnitting != value)
				{
					MachineData.Attrib.CamModification.UseDevore1SystemModificatedSystemsForStandardKnitting = value;
					OnAutoPropertyChanged();
				}
			}
		}
		/// <summary>
		/// Same pass-through as UseDevoreForKnitting, for the FlexPly flag.
		/// </summary>
		public bool UseFlexPlyForKnitting
		{
			get => MachineData.Attrib.CamModification.UseFlexPlyModificatedSystemsForStandardKnitting;
			set
			{
				if (UseFlexPlyForKnitting != value)
				{
					MachineData.Attrib.CamModification.UseFlexPlyModificatedSystemsForStandardKnitting = value;
					OnAutoPropertyChanged();
				}
			}
		}
		/// <summary>
		/// Callers raise change notifications for this through UpdateShowDevoreCheckBox, because it
		/// is derived from the selection.
		/// </summary>
		public bool IsDevoreCheckboxVisible => SelectedCamModificationDefaultItemViewModel.CamModification == Phx.Components.Data.PatternData.Machine.CamModification.DevoreOneSystem;
		public bool IsFlexPlyCheckboxVisible => SelectedCamModificationDefaultItemViewModel.CamModification == Phx.Components.Data.PatternData.Machine.CamModification.FlexPly;
		/// <summary>
		/// Returns the dictionary's live value collection, so Cleanup's Clear also empties what
		/// bound views see.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel> SystemItems => knittingSystems.Values;
		public System.Collections.Generic.IList<Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationDefaultItemViewModel> DefaultCamModificationItems => defaultCamModificationItems;
		public System.Collections.Generic.IEnumerable<Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel> SystemHeaderItems => systemHeaderItems;
		/// <summary>
		/// Removes the handler from the previous machine first, so a replaced machine no longer
		/// drives this view model. Item states are reloaded before the selection is chosen, because
		/// CheckForCamModification only scans systems already flagged IsValidForMachine.
		/// Subscribing last means the handler only reacts to changes made after this refresh.
		/// </summary>
		public void UpdateMachineData(Phx.Components.Data.PatternData.Machine.IMachineData machineData)
		{
			if (MachineData != null)
			{
				MachineData.Attrib.CamModification.DataChanged -= OnCamModificationChanged;
			}
			MachineData = machineData;
			UpdateCamModifications();
			// Takes the selection from the data through the field, with no activation or
			// deactivation dialogs and no removals.
			InitSelectedCamModification();
			UpdateShowDevoreCheckBox();
			UpdateShowFlexPlyCheckBox();
			if (MachineData != null)
			{
				MachineData.Attrib.CamModification.DataChanged += OnCamModificationChanged;
			}
		}
		/// <summary>
		/// The selected row is also in defaultCamModificationItems, so it is told about the
		/// language change twice.
		/// </summary>
		public void OnLanguageChanged()
		{
			OnPropertyChanged(() => Translation);
			SelectedCamModificationDefaultItemViewModel.OnLanguageChanged();
			OnPropertyChanged(() => SupportedModifications);
			defaultCamModificationItems.ForEach(delegate(Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationDefaultItemViewModel itm)
			{
				itm.OnLanguageChanged();
			});
		}
		public Phx.Components.Data.PatternData.Machine.IMachineData MachineData { get; private set; }
		/// <summary>
		/// UpdateCamModifications returns early once knittingSystems is empty, so a reload after
		/// Cleanup does nothing to the items. MachineData itself stays assigned.
		/// </summary>
		public void Cleanup()
		{
			if (MachineData != null)
			{
				MachineData.Attrib.CamModification.DataChanged -= OnCamModificationChanged;
			}
			knittingSystems.ForEach(delegate(System.Collections.Generic.KeyValuePair<Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem, Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel> itm)
			{
				itm.Value.Cleanup();
			});
			knittingSystems.Clear();
			defaultCamModificationItems.Clear();
			systemHeaderItems.Clear();
		}
		/// <summary>
		/// Writes one cell toggle (system, bed, direction, modification) into the machine data. It
		/// does nothing during a reload or with no machine attached, and it writes only when the
		/// data differs from the requested state. Example: activating FlexPly on S2, Front,
		/// LeftToRight also sets S2, Rear, LeftToRight. The default rows are recomputed afterwards.
		/// </summary>
		internal void OnCamModificationStateChanged(Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationInfo camModificationInfo)
		{
			if (isUpdateRunning || !(MachineData != null))
			{
				return;
			}
			if (camModificationInfo.IsActive)
			{
				// Skips the transaction when the modification is already present.
				if (!MachineData.Attrib.CamModification.HasCamModification(camModificationInfo.KnittingSystem, camModificationInfo.NeedleBed, camModificationInfo.CarriageDirection, camModificationInfo.CamModification))
				{
					using Phx.Components.Data.TransactionUnit transactionUnit = new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.UnNamed /* other version: TransactionId.TransMachSetFabStateSetup, declared nowhere */);
					MachineData.Attrib.CamModification.SetCamModification(camModificationInfo.KnittingSystem, camModificationInfo.NeedleBed, camModificationInfo.CarriageDirection, camModificationInfo.CamModification);
					// FlexPly is always kept on both beds together for the same system and
					// direction.
					if (camModificationInfo.CamModification == Phx.Components.Data.PatternData.Machine.CamModification.FlexPly)
					{
						if (camModificationInfo.NeedleBed == Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Front)
						{
							MachineData.Attrib.CamModification.SetCamModification(camModificationInfo.KnittingSystem, Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Rear, camModificationInfo.CarriageDirection, camModificationInfo.CamModification);
						}
						else if (camModificationInfo.NeedleBed == Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Rear)
						{
							MachineData.Attrib.CamModification.SetCamModification(camModificationInfo.KnittingSystem, Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Front, camModificationInfo.CarriageDirection, camModificationInfo.CamModification);
						}
						// Other version: the Dublure/DublureRear bed pair (no such needle beds here).
						// else if (camModificationInfo.NeedleBed == Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Dublure)
						// {
						// 	MachineData.Attrib.CamModification.SetCamModification(camModificationInfo.KnittingSystem, Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.DublureRear, camModificationInfo.CarriageDirection, camModificationInfo.CamModification);
						// }
						// else if (camModificationInfo.NeedleBed == Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.DublureRear)
						// {
						// 	MachineData.Attrib.CamModification.SetCamModification(camModificationInfo.KnittingSystem, Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Dublure, camModificationInfo.CarriageDirection, camModificationInfo.CamModification);
						// }
					}
					// Once a cam modification is set on a system, bed and direction, any
					// CamModification cam function at the same spot is removed. This happens only
					// on activation; deactivation leaves cam functions unchanged.
					// MachineData.Attrib.CamFunction.RemoveCamFunction(camModificationInfo.KnittingSystem, camModificationInfo.NeedleBed, camModificationInfo.CarriageDirection, Phx.Components.Data.PatternData.Machine.SysFunction.CamModification); (other version: no cam modification system function here)
				}
			}
			else if (MachineData.Attrib.CamModification.HasCamModification(camModificationInfo.KnittingSystem, camModificationInfo.NeedleBed, camModificationInfo.CarriageDirection, camModificationInfo.CamModification))
			{
				using Phx.Components.Data.TransactionUnit transactionUnit2 = new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.UnNamed /* other version: TransactionId.TransMachSetFabStateSetup, declared nowhere */);
				// Opposite of the activation branch. It removes only when present and mirrors
				// FlexPly removal to the other bed.
				MachineData.Attrib.CamModification.RemoveCamModification(camModificationInfo.KnittingSystem, camModificationInfo.NeedleBed, camModificationInfo.CarriageDirection, camModificationInfo.CamModification);
				if (camModificationInfo.CamModification == Phx.Components.Data.PatternData.Machine.CamModification.FlexPly)
				{
					if (camModificationInfo.NeedleBed == Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Front)
					{
						MachineData.Attrib.CamModification.RemoveCamModification(camModificationInfo.KnittingSystem, Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Rear, camModificationInfo.CarriageDirection, camModificationInfo.CamModification);
					}
					else if (camModificationInfo.NeedleBed == Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Rear)
					{
						MachineData.Attrib.CamModification.RemoveCamModification(camModificationInfo.KnittingSystem, Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Front, camModificationInfo.CarriageDirection, camModificationInfo.CamModification);
					}
					// Other version: the Dublure/DublureRear bed pair (no such needle beds here).
					// else if (camModificationInfo.NeedleBed == Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Dublure)
					// {
					// 	MachineData.Attrib.CamModification.RemoveCamModification(camModificationInfo.KnittingSystem, Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.DublureRear, camModificationInfo.CarriageDirection, camModificationInfo.CamModification);
					// }
					// else if (camModificationInfo.NeedleBed == Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.DublureRear)
					// {
					// 	MachineData.Attrib.CamModification.RemoveCamModification(camModificationInfo.KnittingSystem, Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Dublure, camModificationInfo.CarriageDirection, camModificationInfo.CamModification);
					// }
				}
			}
			// Runs on every path past the first guard, even when nothing was written, so the
			// tri-state rows follow the cell states.
			UpdateDefaultModificationItems();
		}
		/// <summary>
		/// Pushes a default row's front and rear values into all six systems, valid or not, setting
		/// both carriage directions of each bed. A null side is left untouched. Example: front true
		/// and rear null sets only the front LeftToRight and RightToLeft states to active. First
		/// requires every system to have an item for this modification.
		/// </summary>
		internal void OnCamModificationDefaultItemChanged(Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationDefaultItemViewModel defaultModificationItemViewModel)
		{
			if (!defaultModificationItemViewModel.ModificationStateOfFrontSystems.HasValue && !defaultModificationItemViewModel.ModificationStateOfRearSystems.HasValue)
			{
				return;
			}
			// The query is lazy, so the lookup runs system by system inside the foreach.
			System.Collections.Generic.IEnumerable<Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationItemViewModel> modifications = from itm in knittingSystems.Values
				select itm.CamModifications.First((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationItemViewModel itm2) => itm2.CamModification == defaultModificationItemViewModel.CamModification);
			foreach (Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationItemViewModel camModification in modifications)
			{
				if (defaultModificationItemViewModel.ModificationStateOfFrontSystems.HasValue)
				{
					camModification.FrontState.ToLeftState.IsActive = defaultModificationItemViewModel.ModificationStateOfFrontSystems.Value;
					camModification.FrontState.ToRightState.IsActive = defaultModificationItemViewModel.ModificationStateOfFrontSystems.Value;
				}
				if (defaultModificationItemViewModel.ModificationStateOfRearSystems.HasValue)
				{
					camModification.RearState.ToLeftState.IsActive = defaultModificationItemViewModel.ModificationStateOfRearSystems.Value;
					camModification.RearState.ToRightState.IsActive = defaultModificationItemViewModel.ModificationStateOfRearSystems.Value;
				}
			}
		}
		/// <summary>
		/// Raises the visibility change, then switches the Devore flag off in the machine data when
		/// Devore is no longer selected, so a hidden option never stays on.
		/// </summary>
		private void UpdateShowDevoreCheckBox()
		{
			OnPropertyChanged(() => IsDevoreCheckboxVisible);
			if (SelectedCamModificationDefaultItemViewModel.CamModification != Phx.Components.Data.PatternData.Machine.CamModification.DevoreOneSystem && UseDevoreForKnitting)
			{
				UseDevoreForKnitting = false;
			}
		}
		/// <summary>
		/// Same rule as UpdateShowDevoreCheckBox, for FlexPly.
		/// </summary>
		private void UpdateShowFlexPlyCheckBox()
		{
			OnPropertyChanged(() => IsFlexPlyCheckboxVisible);
			if (SelectedCamModificationDefaultItemViewModel.CamModification != Phx.Components.Data.PatternData.Machine.CamModification.FlexPly && UseFlexPlyForKnitting)
			{
				UseFlexPlyForKnitting = false;
			}
		}
		/// <summary>
		/// Reloads every item state from the machine data. Example: SysCount 4 makes S1 to S4 valid
		/// and S5 and S6 invalid, and marks the S4 header as last. Each valid system's modification
		/// items then get IsActive and IsValidOnMachine for both beds and both directions. After
		/// that the default rows are recomputed and editability is derived.
		/// </summary>
		private void UpdateCamModifications()
		{
			if (knittingSystems.Count <= 0)
			{
				return;
			}
			// MachineData is read without a null check, so callers reach this only with a machine
			// attached.
			int systemCount = MachineData.Attrib.System.SysCount;
			knittingSystems[Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S1].IsValidForMachine = systemCount >= 1;
			knittingSystems[Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S2].IsValidForMachine = systemCount >= 2;
			knittingSystems[Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S3].IsValidForMachine = systemCount >= 3;
			knittingSystems[Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S4].IsValidForMachine = systemCount >= 4;
			knittingSystems[Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S5].IsValidForMachine = systemCount >= 5;
			knittingSystems[Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S6].IsValidForMachine = systemCount >= 6;
			// Raised only after validity is set, and cleared only after the default rows are
			// rebuilt, so both cell and default-row updates are shielded.
			isUpdateRunning = true;
			systemHeaderItems.ForEach(delegate(Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel itm)
			{
				itm.IsValidForMachine = knittingSystems[itm.KnittingSystem].IsValidForMachine;
			});
			// S1 is always the first header. Only the header whose number equals SysCount is
			// marked last, so a count of 0 or above 6 marks none.
			systemHeaderItems.First((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel itm) => itm.KnittingSystem == Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S1).IsFirstHeaderItem = true;
			systemHeaderItems.First((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel x) => x.KnittingSystem == Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S1).IsLastHeaderItem = systemCount == 1;
			systemHeaderItems.First((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel x) => x.KnittingSystem == Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S2).IsLastHeaderItem = systemCount == 2;
			systemHeaderItems.First((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel x) => x.KnittingSystem == Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S3).IsLastHeaderItem = systemCount == 3;
			systemHeaderItems.First((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel x) => x.KnittingSystem == Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S4).IsLastHeaderItem = systemCount == 4;
			systemHeaderItems.First((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel x) => x.KnittingSystem == Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S5).IsLastHeaderItem = systemCount == 5;
			systemHeaderItems.First((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemHeaderModificationItemViewModel x) => x.KnittingSystem == Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.S6).IsLastHeaderItem = systemCount == 6;
			// Invalid systems keep whatever states they had before.
			foreach (Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel knittingSystem in knittingSystems.Values.Where((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel itm) => itm.IsValidForMachine))
			{
				foreach (Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationItemViewModel camModification in knittingSystem.CamModifications)
				{
					Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed[] needleBeds = new Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed[2]
					{
						Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Front,
						Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Rear
					};
					foreach (Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed needleBed in needleBeds)
					{
						Phx.Components.Data.PatternData.State.CarriageDirection[] carritageDirections = new Phx.Components.Data.PatternData.State.CarriageDirection[2]
						{
							Phx.Components.Data.PatternData.State.CarriageDirection.RightToLeft,
							Phx.Components.Data.PatternData.State.CarriageDirection.LeftToRight
						};
						foreach (Phx.Components.Data.PatternData.State.CarriageDirection carritageDirection in carritageDirections)
						{
							System.Collections.Generic.IReadOnlyList<Phx.Components.Data.PatternData.Machine.CamModification> validCamModifications = MachineData.Attrib.CamModification.ValidCamModifications(knittingSystem.KnittingSystem, needleBed, carritageDirection);
							// A null direction state means this cell has no view item, and it is
							// skipped.
							Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationStateItemViewModel directionState = camModification.GetCamModificationState(needleBed).GetDirectionState(carritageDirection);
							if (directionState != null)
							{
								directionState.IsActive = MachineData.Attrib.CamModification.HasCamModification(knittingSystem.KnittingSystem, needleBed, carritageDirection, camModification.CamModification);
								// A null list leaves IsValidOnMachine at its previous value.
								if (validCamModifications != null)
								{
									directionState.IsValidOnMachine = validCamModifications.Contains(camModification.CamModification);
								}
							}
						}
					}
				}
			}
			UpdateDefaultModificationItems();
			isUpdateRunning = false;
			// Editable only if some valid system has a non-Standard modification that is valid on
			// its front or rear bed. Example: a machine where only Standard is valid gives false.
			// The result is then combined with OptionsEditable.
			bool foundAtLeastOneValidModification = false;
			foreach (Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel item in SystemItems.Where((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel x) => x.IsValidForMachine))
			{
				foreach (Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationItemViewModel camModification2 in item.CamModifications)
				{
					if (!camModification2.FrontState.IsValidOnMachine && !camModification2.RearState.IsValidOnMachine)
					{
						continue;
					}
					if (camModification2.CamModification != Phx.Components.Data.PatternData.Machine.CamModification.Standard)
					{
						foundAtLeastOneValidModification = true;
						// Leaves only the inner loop. The outer loop runs on, but the flag cannot
						// return to false.
						break;
					}
				}
			}
			CamModificationsEditable = foundAtLeastOneValidModification && OptionsEditable;
		}
		/// <summary>
		/// Only a ReloadCamModification notification triggers a full reload. Other property
		/// notifications are ignored here.
		/// </summary>
		private void OnCamModificationChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.Machine.CamModificationProperties> e)
		{
			if (e.Argument == Phx.Components.Data.PatternData.Machine.CamModificationProperties.ReloadCamModification /* All: the bulk change here */ /* other version: || e.Argument == ...AllFunctions || e.Argument == ...Version */)
			{
				UpdateCamModifications();
				if (false) // other version: e.Argument == Phx.Components.Data.PatternData.Machine.CamModificationProperties.Version
				{
					InitSelectedCamModification();
					UpdateShowDevoreCheckBox();
					UpdateShowFlexPlyCheckBox();
				}
			}
		}
		/// <summary>
		/// For an old HoldDeepWithTuck, DevoreOneSystem or FlexPly, it shows a deactivation message
		/// and removes that modification everywhere. It then shows an activation message for the
		/// new one. Standard on either side shows nothing and removes nothing. The final reload
		/// updates the items to match the removals.
		/// </summary>
		private void HandelCamModificationChange(Phx.Components.Data.PatternData.Machine.CamModification oldModification, Phx.Components.Data.PatternData.Machine.CamModification newModification)
		{
			if (oldModification == Phx.Components.Data.PatternData.Machine.CamModification.HoldDeepWithTuck)
			{
				// Message texts are looked up by key in the inherited Translation table.
				Phx.Components.UI.Dialogs.Common.PhxMessageBox.Show(base.Translation["MachineConfiguration_Message_HoldDeepIsDeactivated"].ToString());
				DeleteCamModificationValues(oldModification);
			}
			if (oldModification == Phx.Components.Data.PatternData.Machine.CamModification.DevoreOneSystem)
			{
				Phx.Components.UI.Dialogs.Common.PhxMessageBox.Show(base.Translation["MachineConfiguration_Message_Devore1SystemIsDeactivated"].ToString());
				DeleteCamModificationValues(oldModification);
			}
			if (oldModification == Phx.Components.Data.PatternData.Machine.CamModification.FlexPly)
			{
				Phx.Components.UI.Dialogs.Common.PhxMessageBox.Show(base.Translation["MachineConfiguration_Message_FlexPlyIsDeactivated"].ToString());
				DeleteCamModificationValues(oldModification);
			}
			if (newModification == Phx.Components.Data.PatternData.Machine.CamModification.HoldDeepWithTuck)
			{
				Phx.Components.UI.Dialogs.Common.PhxMessageBox.Show(base.Translation["MachineConfiguration_Message_HoldDeepIsActivated"].ToString());
			}
			if (newModification == Phx.Components.Data.PatternData.Machine.CamModification.DevoreOneSystem)
			{
				Phx.Components.UI.Dialogs.Common.PhxMessageBox.Show(base.Translation["MachineConfiguration_Message_Devore1SystemIsActivated"].ToString());
			}
			if (newModification == Phx.Components.Data.PatternData.Machine.CamModification.FlexPly)
			{
				Phx.Components.UI.Dialogs.Common.PhxMessageBox.Show(base.Translation["MachineConfiguration_Message_FlexPlyIsActivated"].ToString());
			}
			// At this point the selection field still holds the old value, because the setter
			// assigns it only after this returns.
			UpdateCamModifications();
		}
		/// <summary>
		/// Picks the default row that matches the first modification found in the data. The change
		/// is announced by hand because the setter is bypassed.
		/// </summary>
		private void InitSelectedCamModification()
		{
			Phx.Components.Data.PatternData.Machine.CamModification currentCamModification = CheckForCamModification();
			selectedCamModificationDefaultItemViewModel = defaultCamModificationItems.First((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationDefaultItemViewModel x) => x.CamModification == currentCamModification);
			OnPropertyChanged(() => SelectedCamModificationDefaultItemViewModel);
		}
		/// <summary>
		/// Returns the first non-Standard modification set anywhere on a valid system. It scans
		/// systems in dictionary order, beds Front then Rear, and directions LeftToRight then
		/// RightToLeft. Example: if nothing is set on S1 or S2 and FlexPly is set on S3 Rear, it
		/// returns FlexPly. With nothing set, it returns Standard.
		/// </summary>
		private Phx.Components.Data.PatternData.Machine.CamModification CheckForCamModification()
		{
			foreach (Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel item in knittingSystems.Values.Where((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel itm) => itm.IsValidForMachine))
			{
				foreach (Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationItemViewModel camModification in item.CamModifications)
				{
					if (camModification.CamModification == Phx.Components.Data.PatternData.Machine.CamModification.Standard)
					{
						continue;
					}
					Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed[] needleBeds = new Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed[2]
					{
						Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Front,
						Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Rear
					};
					foreach (Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed needleBed in needleBeds)
					{
						Phx.Components.Data.PatternData.State.CarriageDirection[] carriageDirections = new Phx.Components.Data.PatternData.State.CarriageDirection[2]
						{
							Phx.Components.Data.PatternData.State.CarriageDirection.LeftToRight,
							Phx.Components.Data.PatternData.State.CarriageDirection.RightToLeft
						};
						foreach (Phx.Components.Data.PatternData.State.CarriageDirection carriageDirection in carriageDirections)
						{
							if (MachineData.Attrib.CamModification.HasCamModification(item.KnittingSystem, needleBed, carriageDirection, camModification.CamModification))
							{
								return camModification.CamModification;
							}
						}
					}
				}
			}
			return Phx.Components.Data.PatternData.Machine.CamModification.Standard;
		}
		/// <summary>
		/// Removes the given modification from every valid system, both beds and both directions,
		/// without checking first. That is four calls per system, so a SysCount of 3 makes 12
		/// calls.
		/// </summary>
		private void DeleteCamModificationValues(Phx.Components.Data.PatternData.Machine.CamModification oldModification)
		{
			foreach (Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel item in knittingSystems.Values.Where((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel itm) => itm.IsValidForMachine))
			{
				Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed[] needleBeds = new Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed[2]
				{
					Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Front,
					Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed.Rear
				};
				foreach (Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed needleBed in needleBeds)
				{
					Phx.Components.Data.PatternData.State.CarriageDirection[] carriageDirections = new Phx.Components.Data.PatternData.State.CarriageDirection[2]
					{
						Phx.Components.Data.PatternData.State.CarriageDirection.LeftToRight,
						Phx.Components.Data.PatternData.State.CarriageDirection.RightToLeft
					};
					foreach (Phx.Components.Data.PatternData.State.CarriageDirection carriageDirection in carriageDirections)
					{
						MachineData.Attrib.CamModification.RemoveCamModification(item.KnittingSystem, needleBed, carriageDirection, oldModification);
					}
				}
			}
		}
		/// <summary>
		/// Folds per-system states into each default row, bed by bed. The row is true if every
		/// valid system's collective state is true, false if every one is false, and null if they
		/// are mixed or any is null. Example: S1 front true and S2 front false gives front null. A
		/// bed is enabled if any valid system reports it valid on the machine.
		/// </summary>
		private void UpdateDefaultModificationItems()
		{
			foreach (Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationDefaultItemViewModel defaultItem in defaultCamModificationItems)
			{
				bool isActiveInAllFrontModifications = true;
				bool isDisabledInAllFrontModifications = true;
				bool isActiveInAllRearModifications = true;
				bool isDisabledInAllRearModifications = true;
				bool atLeastOneFrontModificationValid = false;
				bool atLeastOneRearModificationValid = false;
				foreach (Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel item in knittingSystems.Values.Where((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.SystemModificationItemViewModel itm) => itm.IsValidForMachine))
				{
					// Systems with no item for this modification are skipped. If none has one, the
					// "all" flags stay true, so the row reads true with both beds disabled.
					Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationItemViewModel detaultItemForKnittingSystem = item.CamModifications.FirstOrDefault((Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl.CamModificationItemViewModel itm) => itm.CamModification == defaultItem.CamModification);
					if (detaultItemForKnittingSystem != null)
					{
						// Once an "all" flag turns false it stays false, so each flag checks only
						// until the first mismatch.
						if (isActiveInAllFrontModifications)
						{
							isActiveInAllFrontModifications = detaultItemForKnittingSystem.FrontState.CamModificationCollectiveState == true;
						}
						if (isDisabledInAllFrontModifications)
						{
							isDisabledInAllFrontModifications = detaultItemForKnittingSystem.FrontState.CamModificationCollectiveState == false;
						}
						if (isActiveInAllRearModifications)
						{
							isActiveInAllRearModifications = detaultItemForKnittingSystem.RearState.CamModificationCollectiveState == true;
						}
						if (isDisabledInAllRearModifications)
						{
							isDisabledInAllRearModifications = detaultItemForKnittingSystem.RearState.CamModificationCollectiveState == false;
						}
						if (!atLeastOneFrontModificationValid)
						{
							atLeastOneFrontModificationValid = detaultItemForKnittingSystem.FrontState.IsValidOnMachine;
						}
						if (!atLeastOneRearModificationValid)
						{
							atLeastOneRearModificationValid = detaultItemForKnittingSystem.RearState.IsValidOnMachine;
						}
					}
				}
				// The active case is tested first, so a bed with no matching items reads as true
				// rather than false.
				if (isActiveInAllFrontModifications)
				{
					defaultItem.ModificationStateOfFrontSystems = true;
				}
				else if (isDisabledInAllFrontModifications)
				{
					defaultItem.ModificationStateOfFrontSystems = false;
				}
				else
				{
					defaultItem.ModificationStateOfFrontSystems = null;
				}
				if (isActiveInAllRearModifications)
				{
					defaultItem.ModificationStateOfRearSystems = true;
				}
				else if (isDisabledInAllRearModifications)
				{
					defaultItem.ModificationStateOfRearSystems = false;
				}
				else
				{
					defaultItem.ModificationStateOfRearSystems = null;
				}
				// These flags feed the live filter set up in the constructor, so rows with neither
				// bed enabled disappear from the list view.
				defaultItem.IsFrontModificationEnabled = atLeastOneFrontModificationValid;
				defaultItem.IsRearModificationEnabled = atLeastOneRearModificationValid;
			}
		}
	}
}
