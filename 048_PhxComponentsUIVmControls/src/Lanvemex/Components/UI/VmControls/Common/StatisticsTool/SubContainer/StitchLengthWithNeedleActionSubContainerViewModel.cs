/*
 * Builds the rows of a stitch length tab broken down by needle action. Each statistic entry, keyed
 * by a string, is matched to a stitch length table item through the entry's ColorKey and to a
 * needle action through its SymbolId. Entries with no table item are skipped, while a missing
 * needle action still yields a row. The gauge label and per-pattern values exist only when a
 * pattern collection is loaded, and rows are sorted firmware first by SortIndex. The tab's name
 * comes from a translation entry, and its icon is a fixed resource name.
 */
using Lanvemex.Basics.DataStructures;
using Phx.Framework;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;
using Phx.Components.Business;
using Phx.Components.Controls.PlugIns.MenuItemControl;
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
    public partial class StitchLengthWithNeedleActionSubContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
    {
        #region [INI]

        /// <summary>
        /// Passes StatisticsToolTab.StitchLength, the same tab value the plain stitch length
        /// sub-container uses.
        /// </summary>
        public StitchLengthWithNeedleActionSubContainerViewModel( StitchLengthContainerViewModel stitchLengthContainerViewModel ) : base( StatisticsToolTab.StitchLength )
        {
            this.StitchLengthContainerViewModel = stitchLengthContainerViewModel;

            // The dictionary's string key is never used for matching; only the values' ColorKey
            // and SymbolId are.
            this.StitchLengthWithNeedleActions = this.StitchLengthContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.StitchLengthWithNeedleActions;

            // Fetched once, so that every ColorKey lookup in the loop goes through its Items.
            ITableStitchLengthViewModel tableStitchLengthViewModel = this.StitchLengthContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel;

            if( this.StitchLengthContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null )
            {
                // Whether the alternative column is determined by the gauge
                // Was the Export with Gauge xxx made and not yet reloaded and therefore PatternCollectionViewModel is null, otherwise Gauge is not taken over
                this.ShowGauge = true;
                // The label is E plus the gauge; for example, a gauge of 14 gives "E14".
                this.CurrentGauge = "E" + this.StitchLengthContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.Gauge;
            }
            else
            {
                // CurrentGauge is left unset here, and each row's single pattern value below
                // becomes null.
                this.ShowGauge = false;
            }

            // Fetched once before the loop. FirstOrDefault returns the first match, so entries
            // with the same SymbolId share one needle action item.
            INeedleActionViewModel needleActionViewModel = Factory.GetNeedleActionViewModel();

            // für jeden Eintrag Aufbauen des HelperClass
            foreach( KeyValuePair<String, IStatisticStitchLengthWithNeedleActionItem> statisticTableBaseItem in this.StitchLengthWithNeedleActions )
            {
                // find the respective table item with the key
                ITableItemStitchLengthViewModel tableItemStitchLengthViewModel = tableStitchLengthViewModel.Items.FirstOrDefault( itm => itm.Key.Equals( statisticTableBaseItem.Value.ColorKey ) );
                // Find the needle action for the statistic item
                INeedleActionItemViewModel needleActionItemViewModel = needleActionViewModel.Items.FirstOrDefault( a => a.NeedleActionIds.SymbolId == statisticTableBaseItem.Value.SymbolId );
                // ERROR : this happen since some version Dalranix.Cps.5.0.0.2993 with some key16 0000000000000000
                if( tableItemStitchLengthViewModel != null )
                {
                    // The ternary tests for a non-null collection, the inverse of the test in the
                    // stitch length sub-container, with the same result: a value for the current
                    // pattern, or null.
                    ITableItemSinglePatternValueStitchLengthGaugeNpMm singlePatternValue = this.StitchLengthContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null ? tableItemStitchLengthViewModel.GetSinglePatternValueStitchLength( this.StitchLengthContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel ) : null;
                    // NeedleActionItemViewModel may be null here, because only the table item
                    // lookup guards the row. Entries that share a ColorKey give several rows on
                    // one table item.
                    HelperClassStitchLengthWithNeedleAction helperClassstatisticTableBaseItem = new HelperClassStitchLengthWithNeedleAction
                    {
                        StatisticBaseItem = statisticTableBaseItem.Value,
                        TableItemStitchLengthViewModel = tableItemStitchLengthViewModel,
                        NeedleActionItemViewModel = needleActionItemViewModel,
                        TableItemSinglePatternValueStitchLengthGaugeNpMm = singlePatternValue
                    };

                    this.FormattedStitchLengths.Add( helperClassstatisticTableBaseItem );
                }
            }

            // Uses the same firmware-first, ascending SortIndex order as the plain stitch length
            // rows. Rows on the same table item therefore compare equal, and the unstable
            // List.Sort does not keep their relative order.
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
            // The header name is looked up in the translation table by key and the icon is a fixed
            // resource name, whereas the other sub-containers take both from a view model.
            this.Name = TranslationManager.Translation["StatisticsTool_StitchLength_StitchLengthWithNeedleActionSubTab"].ToString();
            this.IconResource = "NeedleActionStitch";
        }
        #endregion

        #region [Properties]
        /// <summary>
        /// True only when a pattern collection existed at construction.
        /// </summary>
        public Boolean ShowGauge { get; set; }

        /// <summary>
        /// Null unless a pattern collection existed at construction.
        /// </summary>
        public String CurrentGauge { get; set; }

        public Dictionary<String, IStatisticStitchLengthWithNeedleActionItem> StitchLengthWithNeedleActions
        {
            get;
            set;
        }

        /// <summary>
        /// Holds only the entries with a matched table item, in firmware-first order.
        /// </summary>
        public List<HelperClassStitchLengthWithNeedleAction> FormattedStitchLengths { get; set; } = new List<HelperClassStitchLengthWithNeedleAction>();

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
}
