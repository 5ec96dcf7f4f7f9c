/*
 * Builds the rows of the racking correction statistics tab once, in the constructor. It reads the
 * racking correction statistics from the parent container's shared data storage. It pairs each
 * entry with the table item that has the same key and, when a pattern collection is loaded, with
 * that item's value for the current pattern. It then sorts the rows so firmware items come before
 * pattern items. Nothing in this class rebuilds FormattedRackingCorrections, the name or the icon
 * after construction.
 */
using Lanvemex.Basics.DataStructures;
using Phx.Framework;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;
using Phx.Components.UI.VmControls.Common.StatisticsTool.Helper;
using Phx.Components.Business;
using Phx.Components.Controls.PlugIns.MenuItemControl;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.StaticRepositories.Machine.MachineModels;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public partial class RackingCorrectionSubContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
    {
        #region [INI]

        /// <summary>
        /// The base receives StatisticsToolTab.RackingCorrection. The container passed in must
        /// already expose its statistics tool, data storage and pattern project view model, because
        /// the constructor reads through all of them directly.
        /// </summary>
        public RackingCorrectionSubContainerViewModel( RackingContainerViewModel rackingContainerViewModel ) : base( StatisticsToolTab.RackingCorrection )
        {
            this.RackingContainerViewModel = rackingContainerViewModel;

            #region Repository2 pro Zeile auf der GUI
            //hole dass Statistik Repository für dass Container 
            this.RackingCorrections = this.RackingContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.RackingCorrections;
            // für jeden Eintrag Aufbauen des HelperClass
            foreach ( KeyValuePair<Key16, IStatisticTableBaseItem> statisticTableBaseItem in this.RackingCorrections )
            {
                // Matching compares the inner Key of both Key16 values. First throws
                // InvalidOperationException when no table item matches, so every statistic key
                // must exist in the racking correction table or construction fails.
                ITableItemRackingCorrectionViewModel tableItemRackingCorrectionViewModel = this.RackingContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableRackingCorrectionViewModel.Items.First( a => a.Key.Key == statisticTableBaseItem.Key.Key );
                // Reads the value for the pattern that is currently selected, so the row reflects
                // only that pattern. Without a pattern collection (export not reloaded) the value
                // stays empty.
                ITableItemSinglePatternValueRackingCorrectionViewModel singlePatternValue = this.RackingContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel == null ? null : tableItemRackingCorrectionViewModel.GetSinglePatternValueRackingCorrection( this.RackingContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel );
                // Each row keeps the raw statistic item, the table item that supplies IsFirmware
                // and SortIndex for sorting, and the per-pattern value.
                HelperClassRacking helperClassstatisticTableBaseItem = new HelperClassRacking
                {
                    StatisticBaseItem = statisticTableBaseItem.Value,
                    TableItemRackingCorrectionViewModel = tableItemRackingCorrectionViewModel,
                    TableItemSinglePatternValueRackingCorrection = singlePatternValue
                };
                this.FormattedRackingCorrections.Add( helperClassstatisticTableBaseItem );
            }

            // Sort all items
            this.FormattedRackingCorrections.Sort( ( itemLeft, itemRight ) =>
            {
                // Firmware items sort before pattern items, and each group is ordered by ascending
                // SortIndex through subtraction. For example, two firmware rows with SortIndex 7
                // and 2 give 5, which puts the second row first. List.Sort is unstable, so rows
                // with equal SortIndex can end up in any order.
                if( itemLeft.TableItemRackingCorrectionViewModel.IsFirmware )
                {
                    if( itemRight.TableItemRackingCorrectionViewModel.IsFirmware ) return itemLeft.TableItemRackingCorrectionViewModel.SortIndex - itemRight.TableItemRackingCorrectionViewModel.SortIndex;
                    // right is a pattern item
                    return -1;
                }
                else
                {
                    // Left is a pattern item here, so a firmware item on the right returns 1,
                    // which places the pattern row after it.
                    if( itemRight.TableItemRackingCorrectionViewModel.IsFirmware ) return 1;
                    return itemLeft.TableItemRackingCorrectionViewModel.SortIndex - itemRight.TableItemRackingCorrectionViewModel.SortIndex;
                }
            } );
            #endregion

            // Namen für den Tab Container Header
            this.Name = this.RackingContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableRackingCorrectionViewModel.DisplayName;
            this.IconResource = this.RackingContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableRackingCorrectionViewModel.IconResource;
        }
        #endregion

        #region [Properties]
        /// <summary>
        /// Holds the same dictionary instance as the data storage, keyed by Key16. The rows are
        /// built from it only once, in the constructor.
        /// </summary>
        public Dictionary<Key16, IStatisticTableBaseItem> RackingCorrections
        {
            get;
            set;
        }

        /// <summary>
        /// The display rows, in the firmware-first order set by the constructor. It is initialized
        /// inline, so the list exists before the constructor body adds to it.
        /// </summary>
        public List<HelperClassRacking> FormattedRackingCorrections { get; set; } = new List<HelperClassRacking>();

        public RackingContainerViewModel RackingContainerViewModel
        {
            get;
        }

        /// <summary>
        /// Reports the parent racking container's active sub-tab cast to Int32, so the selection
        /// state is kept only in the container.
        /// </summary>
        public override Int32 ActiveSubTab => (Int32)RackingContainerViewModel.ActiveSubTab;

        #endregion
    }

    #region [Helper class]
    /// <summary>
    /// One display row. StatisticBaseItem, from the base class, holds the statistic entry.
    /// </summary>
    public class HelperClassRacking : StatisticHelperClassRowBase
    {
        public ITableItemRackingCorrectionViewModel TableItemRackingCorrectionViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Null when no pattern collection was loaded at construction time.
        /// </summary>
        public ITableItemSinglePatternValueRackingCorrectionViewModel TableItemSinglePatternValueRackingCorrection
        {
            get;
            set;
        }
    }
    #endregion
}
