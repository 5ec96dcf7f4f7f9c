/*
 * Represents one entry of the selected yarn color combination and lets a color schema be dropped
 * onto it. The constructor looks up the matching color schema and color view models by comparing
 * the entry's keys against the project tables, and each stays null when no row matches. DragOver
 * signals a move only for a schema different from the entry's own. Drop swaps the entry for a copy
 * that carries the dropped schema key, runs the removal and the insertion as two long
 * transactions, and then tells the control view model that its selected item changed.
 */
using System.Linq;

using GongSolutions.Wpf.DragDrop;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.QueryExtensions;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef;

using JetBrains.Annotations;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorCombination
{
    public class ColorCombinationSelectedContainerItemViewModel : BindingBase, IDropTarget
    {
        #region Constructor

        public ColorCombinationSelectedContainerItemViewModel(
            [NotNull] IPatternProjectDataViewModel patternProjectDataViewModel,
            [NotNull] YarnColorCombinationItem yarnColorCombinationItem,
            [NotNull] ITableItemRefColorCombination tableItemRefColorCombination,
            [NotNull] TableColorCombinationControlViewModel tableColorCombinationControlViewModel)
        {
            PatternProjectViewModel         = patternProjectDataViewModel;
            TableItemRefColorCombination    = tableItemRefColorCombination;
            YarnColorCombinationItem        = yarnColorCombinationItem;
            TableColorCombinationControlViewModel = tableColorCombinationControlViewModel;
            // The lookup matches on the inner Key value rather than on the key objects, so equal
            // keys held in different instances still match. FirstOrDefault yields null when the
            // schema is not in the table.
            TableItemColorSchemaViewModel   = PatternProjectViewModel.TableColorSchemaViewModel.Items
                .FirstOrDefault(x => x.Key.Key == YarnColorCombinationItem.ColorSchemaKey.Key);
            TableItemColorViewModel         = PatternProjectViewModel.TableColorViewModel.Items
                .FirstOrDefault(x => x.Key.Key == YarnColorCombinationItem.YarnColorKey.Key);
        }

        #endregion
        #region Public Properties

        public IPatternProjectDataViewModel PatternProjectViewModel { get; set; }

        public TableColorCombinationControlViewModel TableColorCombinationControlViewModel { get; }

        [NotNull]
        public YarnColorCombinationItem YarnColorCombinationItem { get; }

        [CanBeNull]
        public ITableItemColorViewModel TableItemColorViewModel { get; }

        [CanBeNull]
        public ITableItemRefColorCombination TableItemRefColorCombination { get; }

        [CanBeNull]
        public ITableItemColorSchemaViewModel TableItemColorSchemaViewModel { get; }

        #endregion
        #region Drag and Drop

        public void DragOver(IDropInfo dropInfo)
        {
            var sourceItem = dropInfo.Data as ITableItemColorSchemaViewModel;

            // prevent from move in place...
            if (sourceItem != null && sourceItem.Key.Key != YarnColorCombinationItem.ColorSchemaKey.Key )
            {
                dropInfo.Effects = System.Windows.DragDropEffects.Move;
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Data is ITableItemColorSchemaViewModel sourceItem)
            {
                // The replacement keeps the yarn color and the main color flag and changes only
                // the schema, e.g. entry (yarn A, schema 1, main) dropped on by schema 2 becomes
                // (yarn A, schema 2, main).
                var newItem = new YarnColorCombinationItem
                {
                  ColorSchemaKey = sourceItem.Key,
                  YarnColorKey   = YarnColorCombinationItem.YarnColorKey,
                  IsMainColor    = YarnColorCombinationItem.IsMainColor
                };

                // in place move
                TransactionManagerHelper.UseTransaction(TransactionId.LONG, () =>
                {
                    // The removal is by yarn color key and runs first, so the old entry is gone
                    // before the replacement with that same yarn color key is added.
                    TableItemRefColorCombination.Remove(YarnColorCombinationItem.YarnColorKey);
                });

                TransactionManagerHelper.UseTransaction<bool>(TransactionId.LONG, () =>
                {
                    return TableItemRefColorCombination.Add(newItem);
                });

                #region notifier

                TableColorCombinationControlViewModel.FireSelectedItemChanged();

                #endregion           
            }
        }

        #endregion
    }
}
