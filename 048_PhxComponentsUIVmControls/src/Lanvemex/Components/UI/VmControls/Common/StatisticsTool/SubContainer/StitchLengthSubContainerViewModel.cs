/*
 * Builds the rows of the stitch length statistics tab when constructed. It reads the stitch length
 * statistics from the statistics tool's data storage and looks up the stitch length table item
 * with the same Key16 for each entry. When a pattern collection is loaded, it also adds that
 * item's value for the current pattern. Entries without a matching table item are dropped. The
 * same pattern collection check sets the gauge flag and label, and the rows are sorted with
 * firmware items ahead of pattern items by SortIndex before the tab's name and icon are taken from
 * the stitch length table.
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
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchWidthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ThreadPathRef;
using Phx.Components.ViewModelFactory.StaticRepositories.Machine.MachineModels;
using Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;
using Phx.Components.ViewModelFactory.PatternProject;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public partial class StitchLengthSubContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
    {
        #region [INI]

        /// <summary>
        /// The container must already expose its statistics tool with data storage and pattern
        /// project view model, because the constructor dereferences them directly.
        /// </summary>
        public StitchLengthSubContainerViewModel( StitchLengthContainerViewModel stitchLengthContainerViewModel ) : base( StatisticsToolTab.StitchLength )
        {
            this.StitchLengthContainerViewModel = stitchLengthContainerViewModel;

            #region Repository2 pro Zeile auf der GUI
            //hole dass Statistik Repository für dass Container 
            this.StitchLengths = this.StitchLengthContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.StitchLengths;

            // Fetched once and used for every key lookup in the loop.
            ITableStitchLengthViewModel tableStitchLengthViewModel = this.StitchLengthContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel;

            if( this.StitchLengthContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null )
            {
                // Whether the alternative column is determined by the gauge
                // Was the Export with Gauge xxx made and not yet reloaded and therefore PatternCollectionViewModel is null, otherwise Gauge is not taken over
                this.ShowGauge = true;
                // The label is the letter E followed by the machine gauge; for example, a gauge of
                // 12 gives "E12". In the other branch, CurrentGauge is not set.
                this.CurrentGauge = "E" + this.StitchLengthContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.Gauge;
            }
            else
            {
                // The loop below then leaves each row's single pattern value empty.
                this.ShowGauge = false;
            }

            // für jeden Eintrag Aufbauen des HelperClass
            foreach( KeyValuePair<Key16, IStatisticStitchLengthItem> statisticTableBaseItem in this.StitchLengths )
            {
                // find the respective table item with the key
                ITableItemStitchLengthViewModel tableItemStitchLengthViewModel = tableStitchLengthViewModel.Items.FirstOrDefault( itm => itm.Key.Equals( statisticTableBaseItem.Key ) );

                // ERROR : this happen since some version Dalranix.Cps.5.0.0.2993 with some key16 0000000000000000
                if( tableItemStitchLengthViewModel != null )
                {
                    // The value is taken for the pattern currently selected in the collection, so
                    // each row reflects only that pattern.
                    ITableItemSinglePatternValueStitchLengthGaugeNpMm singlePatternValue = this.StitchLengthContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel == null ? null : tableItemStitchLengthViewModel.GetSinglePatternValueStitchLength( this.StitchLengthContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel );

                    // Only entries whose key matched a table item reach this point, so the sort
                    // below can read TableItemStitchLengthViewModel without a null check.
                    HelperClassStitchLength helperClassstatisticTableBaseItem = new HelperClassStitchLength
                    {
                        StatisticBaseItem = statisticTableBaseItem.Value,
                        TableItemStitchLengthViewModel = tableItemStitchLengthViewModel,
                        TableItemSinglePatternValueStitchLengthGaugeNpMm = singlePatternValue
                    };

                    this.FormattedStitchLengths.Add( helperClassstatisticTableBaseItem );
                }
            }

            // Firmware items come first, and each group is ordered by ascending SortIndex. For
            // example, a pattern item with SortIndex 1 still follows a firmware item with
            // SortIndex 9, because the firmware branch returns -1 or 1 before SortIndex is
            // compared.
            this.FormattedStitchLengths.Sort( ( itemLeft, itemRight ) =>
            {
                if( itemLeft.TableItemStitchLengthViewModel.IsFirmware )
                {
                    if( itemRight.TableItemStitchLengthViewModel.IsFirmware ) return itemLeft.TableItemStitchLengthViewModel.SortIndex - itemRight.TableItemStitchLengthViewModel.SortIndex;
                    // right is a pattern item
                    return -1;
                }
                else
                {
                    if( itemRight.TableItemStitchLengthViewModel.IsFirmware ) return 1;

                    return itemLeft.TableItemStitchLengthViewModel.SortIndex - itemRight.TableItemStitchLengthViewModel.SortIndex;
                }
            } );
            #endregion

            // Namen für den Tab Container Header
            this.Name = this.StitchLengthContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.DisplayName;
            this.IconResource = this.StitchLengthContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.IconResource;

        }
        #endregion

        #region [Properties]
        /// <summary>
        /// True only when a pattern collection existed at construction, which is the same case in
        /// which CurrentGauge is filled.
        /// </summary>
        public Boolean ShowGauge { get; set; }

        public String CurrentGauge { get; set; }

        /// <summary>
        /// Keyed by Key16. The loop matches each key against table item keys with Equals.
        /// </summary>
        public Dictionary<Key16, IStatisticStitchLengthItem> StitchLengths
        {
            get;
            set;
        }

        /// <summary>
        /// Holds only the matched rows, in firmware-first order.
        /// </summary>
        public List<HelperClassStitchLength> FormattedStitchLengths { get; set; } = new List<HelperClassStitchLength>();

        public StitchLengthContainerViewModel StitchLengthContainerViewModel
        {
            get;
        }

        /// <summary>
        /// Delegates to the parent stitch length container's active sub-tab, cast to Int32.
        /// </summary>
        public override Int32 ActiveSubTab => (Int32)this.StitchLengthContainerViewModel.ActiveSubTab;

        #endregion
    }

    #region [Helper class]
    /// <summary>
    /// A row for the stitch length grid. The table item is never null for rows the constructor
    /// creates.
    /// </summary>
    public class HelperClassStitchLength : StatisticHelperClassRowBase
    {
        public ITableItemStitchLengthViewModel TableItemStitchLengthViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// A typed view of the base item. The as cast gives null instead of throwing when
        /// StatisticBaseItem is not an IStatisticStitchLengthItem.
        /// </summary>
        public IStatisticStitchLengthItem StatisticStitchLengthItem  => this.StatisticBaseItem as IStatisticStitchLengthItem;

        /// <summary>
        /// The per-pattern stitch length for the pattern selected at construction, or null without
        /// a pattern collection.
        /// </summary>
        public ITableItemSinglePatternValueStitchLengthGaugeNpMm TableItemSinglePatternValueStitchLengthGaugeNpMm
        {
            get;
            set;
        }
    }
    #endregion
}
