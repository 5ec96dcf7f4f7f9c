/*
 * Holds the comb and clamp choices of a start configuration for a bound view, under a parent view
 * model that supplies the pattern data and the replace-start mode. SetMachineConfiguration stores
 * the machine's clamp configuration and comb type, derives UseClamp and CombUsage from them and
 * raises change for every property. UpdateCombAndClampData loads stored values, and
 * GetCombAndClampData writes the current ones into a fresh data object. Because
 * SetMachineConfiguration recomputes UseClamp, a loaded UseClamp survives only when loading
 * follows it. The CombUsage setter is the hub that adjusts pickup after press-off, UseClamp and
 * the derived flags and texts, while the pickup element itself is kept by a nested knitting action
 * selector.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;

namespace Phx.Components.UI.VmControls.Common.StartConfig
{
    public class CombAndClampSettingsViewModel : BindingBase, ICleanup
    {
        public CombAndClampSettingsViewModel(StartConfigRefControlViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            // The pickup element is kept by this selector rather than in a field, and
            // PickupAfterPressOffKnittingElement reads and writes its KeyOrId.
            PickupAfterPressOffKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(ParentViewModel.PatternProjectDataViewModel)
            {
                AllowedKnittingElementTypes = new List<ModuleTypes>() { /* ModuleTypes.PresserModule (other version: ModuleTypes holds no presser module) */ }
            };
            PickupAfterPressOffKnittingActionSelectorViewModel.SetFolderId(ConstantId.PickupAfterPressOffFolderId, true, false);
        }
        
        #region =======Members

        private bool canChangeCombSetting;

        /// <summary>
        /// Null until SetMachineConfiguration runs. While it is null, the comb and pickup controls
        /// report hidden or disabled, and the clamp count counts as none.
        /// </summary>
        private IMcAttribClampItem clampConfig;

        private CombUsage combUsage;

        private bool isClampingAtCastOff;

        private bool isCombThreadModule;

        /// <summary>
        /// Holds the element that was cleared when comb usage switched to Comb in replace-start
        /// mode, so it can be put back when usage switches away again.
        /// </summary>
        private UnionKeKeyOrId lastSelectedPickupAfterPressOffKnittingElement;

        private FabricType selectedFabricType;

        private bool useClamp;

        private bool usePickupAfterPressOff;
        private CombType combType;

        #endregion Members

        #region =======Properties

        public StartConfigRefControlViewModel ParentViewModel { get; }

        public KnittingActionSelectorViewModel PickupAfterPressOffKnittingActionSelectorViewModel { get; }

        public bool CanChangeCombSetting
        {
            // The stored flag alone is not enough: the comb must also be enabled, so true needs
            // both.
            get => canChangeCombSetting && IsCombEnabled;
            set
            {
                if (canChangeCombSetting == value) return;
                canChangeCombSetting = value;
                OnAutoPropertyChanged();
            }
        }
        
        public CombType CombType { 
            get => combType;
            private set
            {
                combType = value;
                OnAutoPropertyChanged();
            }
        }

        public string CombCheckBoxText
        {
            get
            {
                // A pseudo comb for belt take-down shows the knitting piece transition label
                // joined with the clamp label. A real comb for belt take-down adds the belt
                // take-down label, and every other type shows the plain comb label.
                if (CombType == CombType.CombPseudoForBeltTakeDown)
                {
                    return Translation["CombPseudoForBeltTakeDown_KnittingPieceTransition"].ToString() + " / " + Translation["UseClamp_DiaNew"].ToString();
                }
                else if (CombType == CombType.CombForBeltTakeDown)
                    {
                    return Translation["UseComb_DiaNew"].ToString() + " / " + Translation["NewPatternDialog_Label_BeltTakeDown"].ToString();                    
                }
                return Translation["UseComb_DiaNew"].ToString();
            }
        }

        /// <summary>
        /// The comb needs a comb type, at least one clamp position on either side and dry fabric
        /// (another version's fabric kind, never the case here, so the comb stays disabled).
        /// With no clamp configuration the sum is null, and a null compared with 0 is false, so the
        /// comb is disabled.
        /// </summary>
        public bool IsCombEnabled => CombType != CombType.CombNot && (clampConfig?.CountClampPosLeft + clampConfig?.CountClampPosRight) > 0 && false /* selectedFabricType == FabricType.Dry (other version: FabricType holds no dry fabric) */;

        /// <summary>
        /// The clamp is editable only while the comb is not in use and the machine has clamp
        /// positions. For example, 1 left plus 0 right gives 1 &gt; 0, while a null configuration
        /// yields a null sum that compares as false.
        /// </summary>
        public bool IsClampEnabled => !UseComb && (clampConfig?.CountClampPosLeft + clampConfig?.CountClampPosRight) > 0;
        public bool IsCombVisible => clampConfig != null;

        public bool IsClampingAtCastOff
        {
            get => isClampingAtCastOff;
            set
            {
                if (IsClampingAtCastOff == value) return;
                isClampingAtCastOff = value;
                OnAutoPropertyChanged();
            }
        }

        public FabricType SelectedFabricType
        {
            get => selectedFabricType;
            set
            {
                if (SelectedFabricType != value)
                {
                    selectedFabricType = value;
                    // Only the two dependents are raised, because both derive from the fabric
                    // type.
                    OnPropertyChanged(() => CanPickupAfterPressOff);
                    OnPropertyChanged(() => IsCombEnabled);
                }
            }
        }

        /// <summary>
        /// Pickup after press-off is offered only with the comb off and dry fabric (another
        /// version's fabric kind, never the case here).
        /// </summary>
        public bool CanPickupAfterPressOff => CombUsage == CombUsage.None && false /* SelectedFabricType == FabricType.Dry (other version: FabricType holds no dry fabric) */;

        public bool IsPickupAfterPressOffEnable => clampConfig != null && CombUsage is CombUsage.None;

        /// <summary>
        /// In replace-start mode the option is shown only when it is also enabled, that is with
        /// comb usage None. Outside that mode any clamp configuration is enough.
        /// </summary>
        public bool IsPickupAfterPressOffVisible => clampConfig != null && (!ParentViewModel.IsReplaceStartMode || IsPickupAfterPressOffEnable);

        public bool UseClamp
        {
            get => useClamp;
            set
            {
                if (UseClamp == value) return;
                useClamp = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsCombThreadModule
        {
            get => isCombThreadModule;
            set
            {
                if (IsCombThreadModule == value) return;
                isCombThreadModule = value;
                OnAutoPropertyChanged();
            }
        }

        public UnionKeKeyOrId PickupAfterPressOffKnittingElement
        {
            // When the selector holds no key, a key built from an empty Guid is returned, so
            // callers never get null.
            get => PickupAfterPressOffKnittingActionSelectorViewModel.KeyOrId ?? new UnionKeKeyOrId(Guid.Empty);
            set
            {
                // Equal values are ignored, so assigning the current element leaves the selector
                // untouched.
                if (PickupAfterPressOffKnittingElement == value) return;
                PickupAfterPressOffKnittingActionSelectorViewModel.KeyOrId = value;
            }
        }

        public bool UseComb
        {
            get => CombUsage != CombUsage.None;
            set
            {
                if (UseComb != value)
                {
                    if (value)
                    {
                        // Turning the comb on picks the usage from the machine's comb type: a
                        // pseudo comb for belt take-down becomes a knitting piece transition, and
                        // any other type becomes Comb. This change notice comes in addition to the
                        // UseComb notice that the CombUsage setter raises.
                        CombUsage = CombType == CombType.CombPseudoForBeltTakeDown ? CombUsage.KnittingPieceTransition
                                                                                   : CombUsage.Comb;
                    }
                    else
                    {
                        CombUsage = CombUsage.None;
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        public string ProcessText
        {
            get
            {
                if (CombUsage == CombUsage.KnittingPieceTransition)
                {
                    return Translation["StartConfigControl_CombProcess_KnittingPieceTransition"].ToString();
                }
                return Translation["StartConfigControl_Combthread"].ToString();
            }
        }

        public CombUsage CombUsage
        {
            get => combUsage;
            set
            {
                if (CombUsage == value) return;
                combUsage = value;
                OnAutoPropertyChanged();

                // Outside replace-start mode, choosing the comb switches pickup after press-off
                // off.
                if (value == CombUsage.Comb && !ParentViewModel.IsReplaceStartMode)
                {
                    UsePickupAfterPressOff = false;
                }
                else if (value == CombUsage.Comb && ParentViewModel.IsReplaceStartMode)
                {
                    // In replace-start mode the selected pickup element is saved and replaced by
                    // an empty key instead. Any later non-Comb usage restores the saved one,
                    // including a switch between None and KnittingPieceTransition.
                    lastSelectedPickupAfterPressOffKnittingElement = PickupAfterPressOffKnittingElement;
                    PickupAfterPressOffKnittingElement = new UnionKeKeyOrId();
                }
                else if (value != CombUsage.Comb && ParentViewModel.IsReplaceStartMode)
                {
                    PickupAfterPressOffKnittingElement = lastSelectedPickupAfterPressOffKnittingElement;
                }

                // Clamping follows comb usage: any usage other than None turns it on. This runs
                // only on an actual change, because equal values return early above.
                UseClamp = value != CombUsage.None;

                // These properties derive from CombUsage and have no setters of their own, so
                // bindings learn of the change only through these notices.
                OnPropertyChanged(() => IsPickupAfterPressOffEnable);
                OnPropertyChanged(() => IsPickupAfterPressOffVisible);
                OnPropertyChanged(() => CanPickupAfterPressOff);
                OnPropertyChanged(() => IsClampEnabled);
                OnPropertyChanged(() => ProcessText);
                OnPropertyChanged(() => UseComb);
            }
        }

        public bool UsePickupAfterPressOff
        {
            get => usePickupAfterPressOff;
            set
            {
                if (UsePickupAfterPressOff == value) return;
                usePickupAfterPressOff = value;
                OnAutoPropertyChanged();
            }
        }

        #endregion Properties

        public void Cleanup()
        {
            // Passes cleanup on to the nested selector, which this view model created.
            PickupAfterPressOffKnittingActionSelectorViewModel.Cleanup();
        }

        public void ChangeLanguage()
        {
            // Refreshes the text bindings after a language switch.
            OnPropertyChanged(() => Translation);
            OnPropertyChanged(() => CombCheckBoxText);
        }

        public void UpdateCombAndClampData(ICombAndClampData combAndClampData)
        {
            // A null argument leaves all values unchanged. Comb usage and UsePickupAfterPressOff
            // are not read from the data.
            if (combAndClampData != null)
            {
                UseClamp = combAndClampData.UseClamp;
                IsCombThreadModule = combAndClampData.IsCombthreadModule;
                IsClampingAtCastOff = combAndClampData.IsClampingAtCastOff;
                PickupAfterPressOffKnittingElement = combAndClampData.PickupAfterPressOffModule;
            }
        }

        public ICombAndClampData GetCombAndClampData()
        {
            // Each call gets a new instance from the dependency-injection factory.
            var combAndClampData = DependencyInjectionFactory.GetInstance<ICombAndClampData>();
            combAndClampData.UseClamp = UseClamp;
            combAndClampData.IsClampingAtCastOff = IsClampingAtCastOff;
            combAndClampData.IsCombthreadModule = IsCombThreadModule;

            if (UsePickupAfterPressOff)
            {
                // The pickup element is written only when pickup after press-off is chosen.
                // Otherwise the property keeps whatever value the new instance starts with.
                combAndClampData.PickupAfterPressOffModule = PickupAfterPressOffKnittingElement;
            }            

            return combAndClampData;
        }

        public void SetMachineConfiguration(IMcAttribClampItem clampConfiguration, CombType combType)
        {
            clampConfig = clampConfiguration;
            CombType = combType;
            // The null-propagated sum falls back to 0, so a missing configuration means no clamp.
            // For example, 0 left and 2 right gives UseClamp true.
            UseClamp = ((clampConfig?.CountClampPosLeft + clampConfig?.CountClampPosRight) ?? 0) > 0;
            if (UseClamp &&
                combType == CombType.CombPseudoForBeltTakeDown && UseClamp)
            {
                CombUsage = CombUsage.KnittingPieceTransition;
            }
            else
            {
                // With clamps, CombForBeltTakeDown or another real comb type becomes Comb, while
                // CombNot or no clamps give None. The CombUsage setter then sets UseClamp to
                // whether usage is not None, but only if usage changed. So with clamps and
                // CombNot, UseClamp stays true when usage was already None and turns false when it
                // was Comb.
                CombUsage = UseClamp && combType != CombType.CombNot && combType != CombType.CombPseudoForBeltTakeDown ? CombUsage.Comb : CombUsage.None;
            }

            // Every property is raised, because the clamp configuration and comb type feed many
            // derived flags and texts.
            OnAllPropertiesChanged();
        }

        public void SetDefaultFolderIfEmpty()
        {
            // The selector opens the pickup-after-press-off folder only when nothing is selected,
            // and an existing selection is left as it is.
            if (!PickupAfterPressOffKnittingActionSelectorViewModel.KeyOrId.HasValue)
            {
                PickupAfterPressOffKnittingActionSelectorViewModel.LastDataBaseFolder = ConstantId.PickupAfterPressOffFolderId;
                PickupAfterPressOffKnittingActionSelectorViewModel.LoadFolder();
            }
        }
    }
}
