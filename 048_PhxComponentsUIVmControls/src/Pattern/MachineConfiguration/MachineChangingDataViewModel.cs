/*
 * Edits a machine's configuration through its IMachineData, mostly by writing straight through to
 * MachineData.Attrib and raising a change notification only when the value actually differs. The
 * constructor first runs InitUnattachedMachineData if no pattern collection is attached, which
 * brings the gauge, setup type, tandem, memory configuration and plush values to valid choices. It
 * then subscribes to gauge changes and derives editability from whether the yarn carrier table is
 * empty. After that it restores the expander states from inter-process UI settings, creates the
 * presser-foot and feed-wheel child view models and lists the configuration template files found
 * on disk. UpdateViewModel later re-synchronises the child view models and selection lists with
 * the current machine data. Cleanup stores the expander states again and detaches the gauge
 * handler.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.VmControls.Pattern.MachineConfiguration.PresserFootControl;
using Phx.Components.UI.VmControls.Pattern.MachineConfiguration.FeedWheelControl;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.YcType;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using System.IO;
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration
{
	[HelpTopic(HelpTopicId.MachineSettingsDialog)]
	public class MachineChangingDataViewModel : MachineDataViewModelBase
	{
		#region members
		/// <summary>
		/// Backing field for the chosen gauge; while it is null, NeedleCount and
		/// NeedleCountTandemWorkingArea return an empty string. GaugesDataChanged assigns this
		/// field directly, bypassing the setter so no GaugeId is written back.
		/// </summary>
		private GaugeElement selectedGauge;
		private GaugeElement selectedNeedleHeadGauge;
		/// <summary>
		/// String form of the tandem coupling width, kept for list binding; the setter parses it
		/// into the integer stored in MachineData.
		/// </summary>
		private string selectedTandemCouplingWidth;

		// Expander states
		private bool isCommonSettingsExpanded = true;
		/// <summary>
		/// All expander states start expanded and are replaced by LoadUiSettings when a saved
		/// attribute is present.
		/// </summary>
		private bool isOptionsExpanded = true;
		private bool isSystemFunctionsExpanded = true;
		private bool isPresserFootExpanded = true;
		private bool isFeedWheelExpanded = true;

		/// <summary>
		/// Backing field for OptionsEditable; its setter also pushes the value to the cam function
		/// and cam modification view models.
		/// </summary>
		private bool optionsEditable;

		/// <summary>
		/// Both lists stay null until InitConfigFiles finds a template of the matching kind; when
		/// created they begin with an empty entry ahead of the file names.
		/// </summary>
		private List<string> availableConfigFiles;
		private List<string> availableConfigFilesKw;

		public MachineChangingDataViewModel([JetBrains.Annotations.NotNull] IMachineData machineData)
			: base(machineData)
		{
			// Only machine data not bound to a pattern collection is normalised here, and the
			// gauge handler is attached only afterwards, so the writes made during initialisation
			// do not reach GaugesDataChanged.
			if (MachineData.PatternCollection == null)
			{
				InitUnattachedMachineData();
				MachineData.Attrib.Gauges.DataChanged += GaugesDataChanged;
			}

			// Options can be edited only while the yarn carrier table is empty; a table with, for
			// example, three entries makes them read-only.
			OptionsEditable = MachineData.Attrib.BaseData.TableYc.Count == 0;

			// LoadUiSettings writes the expander fields before any child view model exists, so the
			// restored states are in place from the start.
			LoadUiSettings();

			// The presser-foot and feed-wheel editors follow the same empty-table rule as the
			// options.
			MachinePresserFootViewModel = new MachinePresserFootViewModel(MachineData, true)
			{
				IsEditable = MachineData.Attrib.BaseData.TableYc.Count == 0
			};
			MachineFeedWheelViewModel = new MachineFeedWheelViewModel(MachineData, true)
			{
				IsEditable = MachineData.Attrib.BaseData.TableYc.Count == 0
			};

			// Fills AvailableConfigFiles and AvailableConfigFilesKw from the template directory.
			InitConfigFiles();
		}

		#endregion // members

		#region properties

		/// <summary>
		/// Propagates editability to the cam function and cam modification view models so that all
		/// option editors lock together.
		/// </summary>
		public bool OptionsEditable
		{
			get => optionsEditable;
			set
			{
				if (OptionsEditable != value)
				{
					optionsEditable = value;
					MachineCamFunctionsViewModel.CamFunctionsEditable = value;
					MachineCamModificationsViewModel.CamModificationsEditable = value;
					MachineCamModificationsViewModel.OptionsEditable = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsCommonSettingsExpanded
		{
			get => isCommonSettingsExpanded;
			set
			{
				if (IsCommonSettingsExpanded != value)
				{
					isCommonSettingsExpanded = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsOptionsExpanded
		{
			get => isOptionsExpanded;
			set
			{
				if (IsOptionsExpanded != value)
				{
					isOptionsExpanded = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsSystemFunctionsExpanded
		{
			get => isSystemFunctionsExpanded;
			set
			{
				if (IsSystemFunctionsExpanded != value)
				{
					isSystemFunctionsExpanded = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsPresserFootExpanded
		{
			get => isPresserFootExpanded;
			set
			{
				if (IsPresserFootExpanded != value)
				{
					isPresserFootExpanded = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsFeedWheelExpanded
		{
			get => isFeedWheelExpanded;
			set
			{
				if (IsFeedWheelExpanded != value)
				{
					isFeedWheelExpanded = value;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Writes through to the auxiliary take-down flag in MachineData; there is no local field.
		/// </summary>
		public override bool IsAuxTakeDownUsed
		{
			get => MachineData.Attrib.AuxTakeDown.IsEnabled;
			set
			{
				if (MachineData.Attrib.AuxTakeDown.IsEnabled != value)
				{
					MachineData.Attrib.AuxTakeDown.IsEnabled = value;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// The IP address and SELAN number are stored directly in MachineData.Attrib.Online.
		/// </summary>
		public override string IpAddress
		{
			get => MachineData.Attrib.Online.IpAddr;
			set
			{
				if (MachineData.Attrib.Online.IpAddr != value)
				{
					MachineData.Attrib.Online.IpAddr = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public override int SelanNumber
		{
			get => MachineData.Attrib.Online.SelanNumber;
			set
			{
				if (MachineData.Attrib.Online.SelanNumber != value)
				{
					MachineData.Attrib.Online.SelanNumber = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public List<string> AvailableConfigFiles
		{
			get => availableConfigFiles;
			set
			{
				if (AvailableConfigFiles != value)
				{
					availableConfigFiles = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public List<string> AvailableConfigFilesKw
		{
			get => availableConfigFilesKw;
			set
			{
				if (AvailableConfigFilesKw != value)
				{
					availableConfigFilesKw = value;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Builds a fresh list on every get: it takes the YC types the machine supports, drops
		/// HH2DCOT unless that feature is enabled, keeps only the factory items whose value is in
		/// that set and wraps each one in a new YcTypeItemViewModel.
		/// </summary>
		public IEnumerable<YcTypeItemViewModel> SupportedYcTypeViewModels
		{
			get
			{
				IYcTypeViewModel ycTypeViewModel = Factory.GetYcTypeViewModel();

				var supportedYcTypes = new List<YcType>();
				foreach (IMcAttribSupportedYcItem suppYcItem in MachineData.Attrib.SupportedYc.AllSupportedYcTypes)
				{
					supportedYcTypes.Add(suppYcItem.YcType);
				}

				if (!Features.IsFeatureEnabled(FeatureKind.IsaCoTHH2dFunctionEnabled))
				{
					supportedYcTypes.Remove(YcType.HH2DCOT);
				}

				// The order of the result follows the factory's item list, not the machine's
				// supported list.
				var ycTypes = ycTypeViewModel.Items.Where(itm => supportedYcTypes.Contains(itm.Value)).ToList();

				var result = new List<YcTypeItemViewModel>(); ;
				foreach (IYcTypeItemViewModel ycType in ycTypes)
				{
					result.Add(new YcTypeItemViewModel(ycType, MachineData, false));
				}

				return result;
			}
		}

		/// <summary>
		/// Enabling plush also strips cam functions that conflict with it, while disabling only
		/// clears the flag.
		/// </summary>
		public override bool IsPlushSelected
		{
			get => MachineData.Attrib.Plush.IsEnabled;
			set
			{
				if (MachineData.Attrib.Plush.IsEnabled != value)
				{
					MachineData.Attrib.Plush.IsEnabled = value;
					if (value)
					{
						// The two plush systems are taken from the tandem pair when tandem is
						// enabled, otherwise from the normal pair.
						IControlDataEnums.KnittingSystem[] knittingSystems = new IControlDataEnums.KnittingSystem[]
						{
							MachineData.Attrib.Tandem.IsEnabled ? MachineData.Attrib.Plush.TandemSystem1 : MachineData.Attrib.Plush.System1,
							MachineData.Attrib.Tandem.IsEnabled ? MachineData.Attrib.Plush.TandemSystem2 : MachineData.Attrib.Plush.System2
						};
						CarriageDirection[] directions = new CarriageDirection[]
						{
							CarriageDirection.kLeft2Right,
							CarriageDirection.kRight2Left
						};
						// Every combination of the two systems and both carriage directions is
						// processed, which gives four passes over each needle bed.
						foreach (IControlDataEnums.KnittingSystem knittingSystem in knittingSystems)
						{
							foreach (CarriageDirection direction in directions)
							{
								IReadOnlyList<SysFunction> bedFirst = MachineData.Attrib.CamFunction.ValidCamFunctions(knittingSystem,
									IControlDataEnums.NeedleBed.kFirst,
									direction);
								IReadOnlyList<SysFunction> bedSecord = MachineData.Attrib.CamFunction.ValidCamFunctions(knittingSystem,
									IControlDataEnums.NeedleBed.kSecond,
									direction);

								foreach (SysFunction sysFunction in bedFirst)
								{
									if (MachineData.Attrib.CamFunction.HasCamFunction(knittingSystem, IControlDataEnums.NeedleBed.kFirst, direction, sysFunction))
									{
										// On the first bed only the listed Kft functions (kKft0 to
										// kKft3, kKft8 and kDestKft) are removed; any other
										// function that is present stays.
										if (sysFunction == SysFunction.kKft0 ||
											sysFunction == SysFunction.kKft1 ||
											sysFunction == SysFunction.kKft2 ||
											sysFunction == SysFunction.kKft3 ||
											sysFunction == SysFunction.kKft8 ||
											sysFunction == SysFunction.kDestKft)
										{
											MachineData.Attrib.CamFunction.RemoveCamFunction(knittingSystem, IControlDataEnums.NeedleBed.kFirst, direction, sysFunction);
										}
									}
								}

								foreach (SysFunction sysFunction in bedSecord)
								{
									if (MachineData.Attrib.CamFunction.HasCamFunction(knittingSystem, IControlDataEnums.NeedleBed.kSecond, direction, sysFunction))
									{
										// On the second bed everything present is removed except
										// kDestKft.
										if (sysFunction != SysFunction.kDestKft)
										{
											MachineData.Attrib.CamFunction.RemoveCamFunction(knittingSystem, IControlDataEnums.NeedleBed.kSecond, direction, sysFunction);
										}
									}
								}
							}
						}
					}
					OnAutoPropertyChanged();
				}
			}
		}

		public override bool IsTandemEnabled
		{
			get => MachineData.Attrib.Tandem.IsEnabled;
			set
			{
				if (MachineData.Attrib.Tandem.IsEnabled != value)
				{
					MachineData.Attrib.Tandem.IsEnabled = value;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Only setting true has an effect; the type is deselected by selecting the other type.
		/// SupportedYcTypeViewModels is re-announced because its list depends on the drive type.
		/// </summary>
		public override bool IsYarnCarrierType1Selected
		{
			get { return MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.oldYarnCarrier; }
			set
			{
				if (value)
				{
					if (MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType != IntarsiaYarnCarrierDriveType.oldYarnCarrier)
					{
						// ChangeYarnCarrierDrive changes the drive type only when no pattern
						// collection is attached; with a pattern attached, the notifications still
						// fire while the stored type stays the same.
						ChangeYarnCarrierDrive(IntarsiaYarnCarrierDriveType.oldYarnCarrier);
						OnPropertyChanged(() => SupportedYcTypeViewModels);
						OnAutoPropertyChanged();
					}
				}
			}
		}

		/// <summary>
		/// Mirrors IsYarnCarrierType1Selected for the new yarn carrier drive type.
		/// </summary>
		public override bool IsYarnCarrierType2Selected
		{
			get
			{
				return MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.newYarnCarrier;
			}
			set
			{
				if (value)
				{
					if (MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType != IntarsiaYarnCarrierDriveType.newYarnCarrier)
					{
						ChangeYarnCarrierDrive(IntarsiaYarnCarrierDriveType.newYarnCarrier);
						OnPropertyChanged(() => SupportedYcTypeViewModels);
						OnAutoPropertyChanged();
					}
				}
			}
		}

		public string NeedleCount
		{
			get
			{
				if (selectedGauge != null)
				{
					return MachineData.Attrib.Gauges.NeedleCount.ToString();
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Empty when no gauge is selected or tandem is not available, otherwise the tandem needle
		/// count from MachineData.
		/// </summary>
		public string NeedleCountTandemWorkingArea
		{
			get
			{
				if (selectedGauge == null || !IsTandemAvailable)
				{
					return string.Empty;
				}
				return MachineData.Attrib.Tandem.NeedleCount.ToString();
			}
		}

		/// <summary>
		/// Writes GaugeId only when the new gauge differs from the stored one; even when the value
		/// is set to null, the needle head gauge list is rebuilt for the GaugeId that remains
		/// stored.
		/// </summary>
		public GaugeElement SelectedGauge
		{
			get => selectedGauge;
			set
			{
				if (selectedGauge != value)
				{
					selectedGauge = value;
					if (value != null && value.Id != MachineData.Attrib.Gauges.GaugeId)
						MachineData.Attrib.Gauges.GaugeId = value.Id;
					InitAvailableNeedleHeadGauges(MachineData.Attrib.Gauges.GaugeId);
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// The needle hook gauge id is stored as an int, so the element's Id is cast when written.
		/// </summary>
		public override GaugeElement SelectedNeedleHeadGauge
		{
			get => selectedNeedleHeadGauge;
			set
			{
				if (selectedNeedleHeadGauge != value)
				{
					selectedNeedleHeadGauge = value;
					if (value != null && value.Id != MachineData.Attrib.Gauges.NeedleHookGaugeId)
						MachineData.Attrib.Gauges.NeedleHookGaugeId = (int)value.Id;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Ignored entirely when tandem is not available. A null value stores a width of 0, and any
		/// other value must be an integer string, because int.Parse throws otherwise.
		/// </summary>
		public string SelectedTandemCouplingWidth
		{
			get => selectedTandemCouplingWidth;
			set
			{
				if (IsTandemAvailable && selectedTandemCouplingWidth != value)
				{
					selectedTandemCouplingWidth = value;
					MachineData.Attrib.Tandem.CouplingWidth = value != null ? int.Parse(value) : 0;
					bool tandem = MachineData.Attrib.Tandem.IsEnabled;
					MachineData.Attrib.Tandem.IsEnabled = tandem;

					// The coupling width changes the tandem working area and its needle count, so
					// those bindings are refreshed along with the width list.
					OnAutoPropertyChanged();
					OnPropertyChanged(() => AvailableTandemCouplingWidth);
					OnPropertyChanged(() => TandemWorkingArea);
					OnPropertyChanged(() => NeedleCountTandemWorkingArea);
				}
			}
		}

		#endregion // properties

		#region methods

		/// <summary>
		/// Refreshes the translation binding and asks each of the four child view models to
		/// re-translate.
		/// </summary>
		public override void ChangeLanguage()
		{
			OnPropertyChanged(() => Translation);
			MachineCamFunctionsViewModel.OnLanguageChanged();
			MachineCamModificationsViewModel.OnLanguageChanged();
			MachinePresserFootViewModel.OnLanguageChanged();
			MachineFeedWheelViewModel.OnLanguageChanged();
		}

		/// <summary>
		/// Saves the expander states first; removing the gauge handler is harmless when it was
		/// never attached.
		/// </summary>
		public override void Cleanup()
		{
			SaveUiSettings();

			MachineData.Attrib.Gauges.DataChanged -= GaugesDataChanged;

			MachineCamFunctionsViewModel?.Cleanup();
			MachineCamModificationsViewModel?.Cleanup();
		}

		/// <summary>
		/// OptionsEditable is set before UpdateMachineData so the child editors receive the new
		/// editability, and OnAllPropertiesChanged runs last so the bindings read the finished
		/// state.
		/// </summary>
		public void UpdateViewModel()
		{
			OptionsEditable = MachineData.Attrib.BaseData.TableYc.Count == 0;
			UpdateMachineData();
			OnAllPropertiesChanged();
		}

		/// <summary>
		/// Hands the current machine data to each child view model, then rebuilds the gauge, needle
		/// head, coupling width, memory and clamp lists in that order, because the needle head list
		/// depends on the stored GaugeId.
		/// </summary>
		private void UpdateMachineData()
		{
			MachineCamFunctionsViewModel.UpdateMachineData(MachineData);
			MachineCamModificationsViewModel.UpdateMachineData(MachineData);
			MachinePresserFootViewModel.UpdateMachineData(MachineData);
			MachineFeedWheelViewModel.UpdateMachineData(MachineData);
			MachinePresserFootViewModel.IsEditable = MachineData.Attrib.BaseData.TableYc.Count == 0;
			MachineFeedWheelViewModel.IsEditable = MachineData.Attrib.BaseData.TableYc.Count == 0;

			InitAvailableGauges();
			InitAvailableNeedleHeadGauges(MachineData.Attrib.Gauges.GaugeId);
			InitAvailableTandemCouplingWidth();
			InitAvailableMachineMemoryConfigurations();
			InitClampItems();

			// Yarn Carrier
			HasIntarsia1Yc = MachineData.Attrib.SupportedYc.AllSupportedYcTypes.FirstOrDefault(x => x.YcType == YcType.YC2) != null;
			IsYarnCarrierType2Available = MachineData.Attrib.SupportedYc.AllSupportedYcTypes.FirstOrDefault(x => x.YcType == YcType.YC3) != null;

			if (MachineData.PatternCollection == null)
			{
				InitUnattachedMachineData();
				MachineData.Attrib.Gauges.DataChanged += GaugesDataChanged;
			}
		}

		/// <summary>
		/// The drive type is changed only for machine data that is not bound to a pattern
		/// collection.
		/// </summary>
		protected override void ChangeYarnCarrierDrive(IntarsiaYarnCarrierDriveType yarnCarrierDriveType)
		{
			if (MachineData.PatternCollection == null)
			{
				MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType = yarnCarrierDriveType;
			}
		}

		/// <summary>
		/// After a clamp change, the machine-dependent yarn carrier data of an attached pattern
		/// project is recalculated. If type 1 is selected but no longer available, the selection
		/// switches to type 2.
		/// </summary>
		protected override void UpdateMachineDependentYarnCarrierDataOnClampItemChange()
		{
			IPatternCollection patternCollection = MachineData.PatternCollection;

			if (patternCollection != null)
			{
				IMachineDataDependencies machineDataDependencies = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
				machineDataDependencies.UpdateYcTableMachineDependentData(patternCollection.PatternProject, true);
				machineDataDependencies.UpdateMachineDependendData(patternCollection.PatternProject);
			}

			if (IsYarnCarrierType1Selected && !IsYarnCarrierType1Available)
			{
				IsYarnCarrierType2Selected = true;
			}

			OnPropertyChanged(() => IsYarnCarrierType1Available);
		}

		#region events

		/// <summary>
		/// Keeps the gauge selections consistent when MachineData reports a gauge change.
		/// </summary>
		private void GaugesDataChanged(object sender, EventArgs<GaugeProperties> e)
		{
			switch (e.Argument)
			{
				case GaugeProperties.GaugeId:
					InitAvailableGauges();
					// If the stored gauge is not in the rebuilt list, the first entry is used, so
					// AvailableGauges must not be empty here.
					GaugeElement gauge = GaugeDefinition.Find(MachineData.Attrib.Gauges.GaugeId);
					selectedGauge = AvailableGauges.Contains(gauge)
						? gauge
						: AvailableGauges[0];
					InitAvailableNeedleHeadGauges(MachineData.Attrib.Gauges.GaugeId);
					// The needle hook gauge is set through the setter, so a fallback to the first
					// entry is also written back to NeedleHookGaugeId.
					GaugeElement headGauge = GaugeDefinition.Find((byte)MachineData.Attrib.Gauges.NeedleHookGaugeId);
					if (headGauge != null && AvailableNeedleHeadGauges.Contains(headGauge))
					{
						SelectedNeedleHeadGauge = headGauge;
					}
					else
					{
						SelectedNeedleHeadGauge = AvailableNeedleHeadGauges[0];
					}
					OnPropertyChanged(() => SelectedGauge);
					OnPropertyChanged(() => SelectedNeedleHeadGauge);
					OnPropertyChanged(() => NeedleCount);
					OnPropertyChanged(() => TandemWorkingArea);
					OnPropertyChanged(() => NeedleCountTandemWorkingArea);
					break;
				// A change to the hook gauge only rebuilds the needle head list for the current
				// gauge.
				case GaugeProperties.NeedleHookGaugeId:
					InitAvailableNeedleHeadGauges(MachineData.Attrib.Gauges.GaugeId);
					break;
			}
		}

		#endregion // events

		/// <summary>
		/// Initialize the machine data if this view model is not connected/linked with any pattern.
		/// </summary>
		private void InitUnattachedMachineData()
		{
			// Falls back to the first available gauge when the stored one is not offered; setting
			// it through SelectedGauge also writes GaugeId and rebuilds the needle head list.
			GaugeElement gauge = GaugeDefinition.Find(MachineData.Attrib.Gauges.GaugeId);
			SelectedGauge = AvailableGauges.Contains(gauge)
				? gauge
				: AvailableGauges[0];

			// An unsupported setup type is replaced by the first possible one; First throws if
			// none are possible.
			SelectedSetupType = MachineData.Attrib.Setup.PossibleSetupTypes.Contains(MachineData.Attrib.Setup.Type) ?
				MachineData.Attrib.Setup.Type : MachineData.Attrib.Setup.PossibleSetupTypes.First();

			// Tandem cannot stay enabled on a machine where it is not available.
			if (MachineData.Attrib.Tandem.IsEnabled && !MachineData.Attrib.Tandem.IsAvailable)
			{
				MachineData.Attrib.Tandem.IsEnabled = false;
			}
			IsTandemEnabled = MachineData.Attrib.Tandem.IsEnabled;
			string couplingWidth = MachineData.Attrib.Tandem.CouplingWidth.ToString();

			// An unlisted width is replaced by the first listed one; for example, a stored 0 with
			// the list {"40","60"} becomes "40". Without tandem the setter ignores the value.
			if (MachineData.Attrib.Tandem.IsAvailable && !AvailableTandemCouplingWidth.Contains(couplingWidth))
			{
				ReadOnlyCollection<string> tandemCouplingWidths = AvailableTandemCouplingWidth;
				if (tandemCouplingWidths != null && tandemCouplingWidths.Any())
				{
					couplingWidth = tandemCouplingWidths.First();
				}
			}
			SelectedTandemCouplingWidth = couplingWidth;

			// The first possible memory configuration is chosen, then replaced by the first entry
			// of AvailableMachineMemoryConfigurations when that list is not empty.
			List<IMcAttribMemoryUpgradeItem> memoryUpgradeItems = MachineData.Attrib.MemoryUpgrade.PossibleMachineMemoryConfigurations.ToList();
			if (memoryUpgradeItems.Count > 0)
			{
				SelectedMachineMemoryConfiguration = memoryUpgradeItems[0].QCPUType;
			}
			if (AvailableMachineMemoryConfigurations.Count > 0)
			{
				SelectedMachineMemoryConfiguration = AvailableMachineMemoryConfigurations[0];
			}

			// Plush is switched off when the machine cannot offer it; turning it off only clears
			// the flag.
			if (!IsPlushAvailable && IsPlushSelected)
			{
				IsPlushSelected = false;
			}
		}

		/// <summary>
		/// Restores the expander states only from an element named MachineConfigurationVmSettings;
		/// unknown attributes are ignored.
		/// </summary>
		private void LoadUiSettings()
		{
			XElement ui = InterProcessData.GetUiSettingsMachineConfigurationMachineSelectionDialogV2();
			if (ui == null)
			{
				return;
			}
			if (ui.Name.LocalName != "MachineConfigurationVmSettings")
			{
				return;
			}
			foreach (XAttribute a in ui.Attributes())
			{
				switch (a.Name.LocalName)
				{
					case "IsCommonSettingsExpanded":
						// TryParse writes its out argument even on failure, so an attribute that
						// is not "True" or "False" (case ignored) collapses that expander instead
						// of keeping the default.
						bool.TryParse(a.Value, out isCommonSettingsExpanded);
						break;
					case "IsOptionsExpanded":
						bool.TryParse(a.Value, out isOptionsExpanded);
						break;
					case "IsSystemFunctionsExpanded":
						bool.TryParse(a.Value, out isSystemFunctionsExpanded);
						break;
					case "IsPresserFootExpanded":
						bool.TryParse(a.Value, out isPresserFootExpanded);
						break;
					case "IsFeedWheelExpanded":
						bool.TryParse(a.Value, out isFeedWheelExpanded);
						break;
				}
			}

			// The fields were set directly, so each expander binding is notified explicitly.
			OnPropertyChanged(() => IsCommonSettingsExpanded);
			OnPropertyChanged(() => IsOptionsExpanded);
			OnPropertyChanged(() => IsSystemFunctionsExpanded);
			OnPropertyChanged(() => IsPresserFootExpanded);
			OnPropertyChanged(() => IsFeedWheelExpanded);
		}

		private void SaveUiSettings()
		{
			// bool.ToString produces "True" or "False", which LoadUiSettings parses back.
			XElement ui = new XElement("MachineConfigurationVmSettings",
				new XAttribute("IsCommonSettingsExpanded", isCommonSettingsExpanded.ToString()),
				new XAttribute("IsOptionsExpanded", isOptionsExpanded.ToString()),
				new XAttribute("IsSystemFunctionsExpanded", isSystemFunctionsExpanded.ToString()),
				new XAttribute("IsPresserFootExpanded", isPresserFootExpanded.ToString()),
				new XAttribute("IsFeedWheelExpanded", isFeedWheelExpanded.ToString()));

			InterProcessData.SetUiSettingsMachineConfigurationMachineSelectionDialogV2(ui);
		}

		private void InitConfigFiles()
		{
			// An empty last-used directory falls back to the application's machine directory.
			string path = InterProcessData.GetLastDirectoryForMachineConfigurations();
			if (path == string.Empty)
			{
				path = Infrastructure.ApplicationSettings.Directories.MachineDirectory;
			}
			if (Directory.Exists(path))
			{
				// Only .ctpl files in the top level of the directory are considered.
				string[] files = Directory.GetFiles(path, "*.ctpl");
				if (files.Any())
				{
					var templates = DependencyInjectionFactory.GetInstance<IUserTemplates>();
					// numberOfRequests is updated by each template query and is used as the
					// initial capacity when a list is first created; the other two ref values are
					// not read here.
					int numberOfRequests = 0;
					byte dummy2 = 0;
					string dummy3 = "";

					foreach (string file in files)
					{
						Dictionary<bool, int> bInfo = templates.GetInfosFromConfigurationTemplate(file, ref numberOfRequests, ref dummy2, ref dummy3);
						if (bInfo != null && bInfo.Any())
						{
							// The key of the first dictionary entry decides the list: true puts
							// the file name in the Kw list, false in the plain list; templates
							// that return null or an empty result are skipped.
							if (bInfo.First().Key)
							{
								if (availableConfigFilesKw == null)
									availableConfigFilesKw = new List<string>(numberOfRequests) { string.Empty };
								availableConfigFilesKw.Add(Path.GetFileName(file));
							}
							else
							{
								if (availableConfigFiles == null)
									availableConfigFiles = new List<string>(numberOfRequests) { string.Empty };
								availableConfigFiles.Add(Path.GetFileName(file));
							}
						}
					}
				}
			}
		}
		#endregion // methods
	}
}
