/*
 * Builds the rows of the racking value statistics tab from the racking values in the statistics
 * tool's data storage. Each entry becomes a row with a one-character code for its racking kind and
 * a text form of its signed relative value, in which the sign becomes a left or right prefix.
 * Every row also points to the rear racking value view model from the pattern project. The rows
 * are then sorted by that text with an ordinal comparison, and the tab's name and icon are taken
 * from the rear racking value view model.
 */
using Lanvemex.Basics.DataStructures;
using Phx.Framework;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;
using Phx.Components.UI.VmControls.Common.StatisticsTool.Helper;
using Phx.Components.Business;
using Phx.Components.Controls.PlugIns.MenuItemControl;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.StaticRepositories.Machine.MachineModels;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public partial class RackingValueSubContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
    {
        #region [INI]

        /// <summary>
        /// The base receives StatisticsToolTab.RackingCorrection, the same value the racking
        /// correction sub-container passes, so both sub-containers report one tab identity.
        /// </summary>
        public RackingValueSubContainerViewModel( RackingContainerViewModel rackingContainerViewModel ) : base( StatisticsToolTab.RackingCorrection )
        {
            this.RackingContainerViewModel = rackingContainerViewModel;

            #region Repository2 pro Zeile auf der GUI
            //hole dass Statistik Repository für dass Container 
            this.RackingValues = this.RackingContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.RackingValues;
            // für jeden Eintrag Aufbauen des HelperClass
            foreach( KeyValuePair<Int32, IStatisticRackingValueItem> statisticTableBaseItem in this.RackingValues )
            {
                // This is read from the pattern project for each entry with no per-entry
                // selection, so every row gets whatever this property returns.
                IControlDataRackingRearValueViewModel rackingrearValueViewModel = this.RackingContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.ControlDataRackingRearValueViewModel;

                // Racking kinds other than Normal, Transfer and Half leave the code empty. For
                // example, Transfer gives "U".
                String rackType = String.Empty;
                switch ( statisticTableBaseItem.Value.RackingType )
                {
                    case RackingTypeKind.Normal:
                        rackType = "N";
                        break;
                    case RackingTypeKind.Transfer:
                        rackType = "U";
                        break;
                    case RackingTypeKind.Half:
                        rackType = "#";
                        break;
                }

                // Negative values get an L prefix and positive values an R prefix, followed by the
                // magnitude. For example, -3 gives "L3" and 4 gives "R4". Zero falls through to
                // ToString and shows as plain "0".
                String RelativeValue = String.Empty;
                if ( statisticTableBaseItem.Value.RelativeValue < 0 )
                {
                    RelativeValue = "L" + Math.Abs( statisticTableBaseItem.Value.RelativeValue );
                }
                else if ( statisticTableBaseItem.Value.RelativeValue > 0 )
                {
                    RelativeValue = "R" + Math.Abs( statisticTableBaseItem.Value.RelativeValue );
                }
                else
                {
                    RelativeValue = statisticTableBaseItem.Value.RelativeValue.ToString();
                }
                HelperClassRackingValue helperClassHelperClassRackingValue = new HelperClassRackingValue
                {
                    StatisticBaseItem = statisticTableBaseItem.Value,
                    Type = rackType,
                    Value = RelativeValue,
                    RackingRearValueViewModel = rackingrearValueViewModel
                };
                this.FormattedRackingValues.Add( helperClassHelperClassRackingValue );
            }
            // Ordinal sorting compares character codes, so "0" comes before every L value and all
            // L values come before R values. Digits are compared one by one, so "L12" sorts before
            // "L3" because '1' is less than '3'.
            this.FormattedRackingValues.Sort( ( itemLeft, itemRight )
                    => String.Compare( itemLeft.Value, itemRight.Value, StringComparison.Ordinal ) );
            #endregion

            // Namen für den Tab Container Header
            this.Name = this.RackingContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.ControlDataRackingRearValueViewModel.DisplayName;
            this.IconResource = this.RackingContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.ControlDataRackingRearValueViewModel.IconResource;
        }
        #endregion

        #region [Properties]
        /// <summary>
        /// Keyed by Int32, unlike the Key16 keys of the table-based sub-containers. It is assigned
        /// by reference from the data storage.
        /// </summary>
        public Dictionary<Int32, IStatisticRackingValueItem> RackingValues
        {
            get;
            set;
        }
        /// <summary>
        /// The display rows, in the ordinal text order set by the constructor.
        /// </summary>
        public List<HelperClassRackingValue> FormattedRackingValues { get; set; } = new List<HelperClassRackingValue>();

        public RackingContainerViewModel RackingContainerViewModel
        {
            get;
        }

        /// <summary>
        /// Delegates to the parent racking container's active sub-tab, cast to Int32.
        /// </summary>
        public override Int32 ActiveSubTab => (Int32)RackingContainerViewModel.ActiveSubTab;

        #endregion
    }

    #region [Helper class]
    /// <summary>
    /// A row for the racking value grid: the statistic entry from the base class plus the prepared
    /// kind code and value text.
    /// </summary>
    public class HelperClassRackingValue : StatisticHelperClassRowBase
    {
        public IControlDataRackingRearValueViewModel RackingRearValueViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// A one-character kind code, "N", "U" or "#", or empty for any other kind.
        /// </summary>
        public String Type
        {
            get;
            set;
        }

        /// <summary>
        /// The signed value as text with an L or R prefix. It is also the sort key of the row list.
        /// </summary>
        public String Value
        {
            get;
            set;
        }
    }
    #endregion
}
