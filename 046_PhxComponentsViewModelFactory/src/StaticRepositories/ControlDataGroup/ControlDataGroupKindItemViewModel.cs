/*
 * Builds the entry for one control-data group in a group selector, with an indicator colour and a
 * translated tooltip text. SetFixedProperties picks both the colour and the resource key with two
 * switches on the value and keeps the key in a field. SetLanguageDependentProperties then turns
 * that key into DisplayText. Because of this, the constructor must run SetFixedProperties first.
 * In the reverse order the key would still be null, and no text would be set.
 */
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ControlDataGroup
{
    public class ControlDataGroupKindItemViewModel : StaticRepositoryItem<ViewModelFactory.Base.ControlDataGroupKind>, IControlDataGroupKindItemViewModel
    {
        /// <summary>
        /// Holds the resource key chosen in SetFixedProperties, so the text can be rebuilt from it
        /// without running the switch again.
        /// </summary>
        private string displayTextResource;

        public ControlDataGroupKindItemViewModel(ViewModelFactory.Base.ControlDataGroupKind controlDataGroupKind)
        {
            this.Value = controlDataGroupKind;
            this.SetFixedProperties();
            // Must come after SetFixedProperties, which fills displayTextResource.
            this.SetLanguageDependentProperties();
        }

        protected override sealed void SetFixedProperties()
        {
            // Each listed kind takes its colour from ApplicationSettings.DefaultColors. Any other
            // value falls to Transparent below.
            switch (this.Value)
            {
                case ViewModelFactory.Base.ControlDataGroupKind.NumericRow:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupNumericRow;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.TakeDown:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupTakeDown;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.CarriageSpeed:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupCarriageSpeed;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.YarnCarrier:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupYarnCarrier;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.StitchLength:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupStitchLength;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Transfer:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupTransfer;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Stroke:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupStroke;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.KwLayer:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupKwLayer;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.HoldDown:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupHoldDown;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.CollectionChamber:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupCollectionChamber;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Cycles:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupCycles;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.LockBorderFixation:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupLockBorderFixation;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Sintral:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupSintral;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Intarsia:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupIntarsia;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.RearrangeRows:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupRearrangeRows;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Racking:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupRacking;
                    break;

                // RegionInfo takes the colour named ColorGroupRegion, which doesn't match its own
                // name.
                case ViewModelFactory.Base.ControlDataGroupKind.RegionInfo:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupRegion;
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Fournisseur:
                    this.IndicatorColor = ApplicationSettings.DefaultColors.ColorGroupFournisseur;
                    break;

                default:
                    // A transparent colour shows no visible indicator for kinds with no case here.
                    IndicatorColor = System.Windows.Media.Colors.Transparent;
                    break;
            }

            // The keys don't follow one naming pattern, so they can't be built from the enum
            // names. LockBorderFixation leaves out "Group", and Fournisseur uses a
            // YarnLengthControl key.
            switch (this.Value)
            {
                case ViewModelFactory.Base.ControlDataGroupKind.NumericRow:
                    this.displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupNumericRow";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.TakeDown:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupTakeDown";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.CarriageSpeed:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupCarriageSpeed";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.YarnCarrier:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupYarnCarrier";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.StitchLength:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupStichLength";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Transfer:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupTransfer";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Stroke:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupStroke";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.KwLayer:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupKwLayer";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.HoldDown:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupHoldDown";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.CollectionChamber:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupCollectionChamber";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Cycles:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupCycles";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.LockBorderFixation:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorLockBorderFixation";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Sintral:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupSintral";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Intarsia:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupIntarsia";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.RearrangeRows:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupRearrangeRows";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Racking:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupRacking";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.RegionInfo:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorGroupRegionInfo";
                    break;

                case ViewModelFactory.Base.ControlDataGroupKind.Fournisseur:
                    displayTextResource = "SymbolView_Tooltip_ControlDataGroupSelectorYarnLengthControl";
                    break;

                default:
                    // An empty key tells SetLanguageDependentProperties to leave DisplayText as it
                    // is.
                    this.displayTextResource = string.Empty;
                    break;
            }
        }

        protected override sealed void SetLanguageDependentProperties()
        {
            // Skips the lookup when no key was chosen, so unknown kinds keep their earlier
            // DisplayText.
            if (!string.IsNullOrEmpty(this.displayTextResource))
            {
                this.DisplayText = this.Translation[this.displayTextResource].ToString();
            }
        }
    }
}
