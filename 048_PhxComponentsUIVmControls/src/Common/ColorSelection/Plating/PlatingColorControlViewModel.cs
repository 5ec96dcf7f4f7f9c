/*
 * Keeps a palette list of plating colors in step with the project's plating color table, and
 * offers ribbon commands to create a plating color, delete one, or delete all unreferenced ones.
 * Init subscribes to the plating table's item collection. Each add or remove there is looked up by
 * key as a color table item and passed to OnItemAdded or the inherited OnItemRemoved, so Items
 * follows the table. The commands change the color table and the plating color table together
 * inside one transaction, using the same key in both. Cleanup detaches the handler that Init
 * attached.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.Plating
{
   /// <summary>
   /// defines the Plating color control view model for the ColorSelectionControl
   /// </summary>
   [HelpTopic(HelpTopicId.TheRibbonPlatingColorsPalette)]
   public class PlatingColorControlViewModel : ColorBaseViewModel<ColorElementItem>
   {
      #region constructors

      /// <summary>
      /// ctor
      /// </summary>
      public PlatingColorControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus)
         : base(patternProjectDataViewModel, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus) => InitCommands();

      /// <summary>
      /// ctor
      /// </summary>
      public PlatingColorControlViewModel(ITableColorViewModel tableColor, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus)
         : base(tableColor, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus) => InitCommands();
      #endregion constructors

      #region public

      /// <inheritdoc/>
      public ActionRibbonCommand CreateNewPlaitingColorCommand { get; private set; }

      /// <inheritdoc/>
      public ActionRibbonCommand<ColorElementItem> DeletePlaitingColorCommand { get; private set; }

      /// <inheritdoc/>
      public ActionRibbonCommand DeleteUnusedPlaitingColorsCommand { get; private set; }

      /// <inheritdoc/>
      public ITablePlatingColorViewModel TablePlatingColorViewModel => PatternProjectDataViewModel?.TablePlatingColorViewModel;

      /// <inheritdoc/>
      public override void Cleanup()
      {
         // The table is null when there is no project data view model, which is the same case Init
         // skips.
         if (TablePlatingColorViewModel is { } tableViewModel)
         {
            // Without this, the plating collection would keep calling into this view model after
            // cleanup.
            tableViewModel.Items.RemoveCollectionChanged(OnPlatingColorCollectionChanged);
         }
         base.Cleanup();
      }
      #endregion public

      #region protected

      /// <inheritdoc/>
      protected override void Init()
      {
         // With no plating table there is nothing to watch, so no handler is attached.
         if (TablePlatingColorViewModel is null)
         {
            return;
         }
         TablePlatingColorViewModel.Items.AddCollectionChanged(OnPlatingColorCollectionChanged);
      }

      /// <inheritdoc/>
      protected override void OnItemAdded(ITableItemColorViewModel newItem)
      {
         // Only items with a plating color key are shown. A null item is ignored because the
         // null-conditional makes the comparison false.
         if (newItem?.Key.GetTableColorType() == TableColorTypes.PlatingColor)
         {
            if (newItem.IsSubItem)
            {
               // A sub item joins the entry whose main item has the same MainIndex. If no such
               // entry exists, it is silently dropped.
               Items.FirstOrDefault(itm => itm.MainItem.MainIndex == newItem.MainIndex)?.AddSubItem(newItem);
            }
            else
            {
               // Main items become new palette entries, appended at the end of Items.
               ColorElementItem newColorItem = new(this, newItem);
               Items.Add(newColorItem);
            }
         }
      }

      #endregion protected

      #region private

      /// <summary>
      /// initializes the Commands
      /// </summary>
      private void InitCommands()
      {
         // Create has no can-execute check, while both delete commands get one.
         CreateNewPlaitingColorCommand = new ActionRibbonCommand(OnCreateNewPlaitingColorCommandExecute) { LabelTranslationKey = "ColorSelectionControl_CreateNewPlaitingColor" };
         DeletePlaitingColorCommand = new ActionRibbonCommand<ColorElementItem>(OnDeletePlaitingColorCommandExecute, OnDeletePlaitingColorCommandCanExecute, true) { LabelTranslationKey = "ColorSelectionControl_DeletePlaitingColor" };
         DeleteUnusedPlaitingColorsCommand = new ActionRibbonCommand(OnDeleteUnusedPlaitingColorsCommandExecute, OnDeleteUnusedPlaitingColorsCommandCanExecute, true) { LabelTranslationKey = "ColorSelectionControl_DeleteUnusedPlaitingColors" };
      }

      /// <inheritdoc/>
      private void OnCreateNewPlaitingColorCommandExecute()
      {
         // The new plating row and the new color row share one key, the next free plating key of
         // the color table, which links the two rows.
         var newItem = TablePlatingColorViewModel.CreateItem();
         var newColorItem = TableColorViewModel.DataTable.CreateItem();
         newColorItem.Key = TableColorViewModel.DataTable.GetNextFreePlatingColorKey();
         newItem.Key = newColorItem.Key;
         // The color row is added first, so its key already exists when the plating add event is
         // handled and looked up by key.
         TransactionManagerHelper.UseTransaction(TransactionId.CreateNewPlaitingColorInPlaitingColorTable,
            () =>
            {
               TableColorViewModel.AddItem(newColorItem);
               TablePlatingColorViewModel.AddItem(newItem);
            });
      }

      /// <summary>
      /// determines whether the given plating color can be deleted
      /// </summary>
      /// <param name="colorItem">the color item to delete</param>
      /// <returns>true if the color exists in the color table and is not referenced</returns>
      private bool OnDeletePlaitingColorCommandCanExecute(ColorElementItem colorItem)
      {
         // Deletion is allowed only when the main item's key is still in the color table and
         // nothing references it.
         return TableColorViewModel.DataTable.ContainsKey(colorItem.MainItem.Key) && !colorItem.MainItem.IsReferenced;
      }

      /// <inheritdoc/>
      private void OnDeletePlaitingColorCommandExecute(ColorElementItem colorItem)
      {
         TransactionManagerHelper.UseTransaction(TransactionId.CreateNewPlaitingColorInPlaitingColorTable,
            () =>
            {
               // The plating row is removed first, so its Remove event is handled while the color
               // row for the key can still be found.
               TablePlatingColorViewModel.DataTable.Remove(colorItem.ActiveItem.Key);
               TableColorViewModel.DataTable.Remove(colorItem.ActiveItem.Key);
            });
      }
      /// <inheritdoc/>
      private bool OnDeleteUnusedPlaitingColorsCommandCanExecute(object obj)
      {
         // Enabled when at least one plating-type color item has no reference.
         return TableColorViewModel.Items.Any(itm => !itm.IsReferenced && itm.ColorType == TableColorTypes.PlatingColor);
      }

      /// <inheritdoc/>
      private void OnDeleteUnusedPlaitingColorsCommandExecute()
      {
         // This query is lazy and is evaluated only inside the transaction.
         var unUsedItems = TableColorViewModel.Items.Where(itm => !itm.IsReferenced && itm.ColorType == TableColorTypes.PlatingColor);
         TransactionManagerHelper.UseTransaction(TransactionId.DeleteUnusedPlatingColorsInPlatingColorTable,
            () =>
            {
               // ToList takes a snapshot, because removing rows would otherwise change the
               // sequence while it is being enumerated.
               foreach (var item in unUsedItems.ToList())
               {
                  // Each key is removed from both tables, plating first, as in the single delete.
                  TablePlatingColorViewModel.DataTable.Remove(item.Key);
                  TableColorViewModel.DataTable.Remove(item.Key);
               }
            });
      }
      
      /// <summary>
      /// if the collection changed
      /// </summary> 
      private void OnPlatingColorCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
      {
         // Only Add and Remove are handled. Replace, Move and Reset leave Items unchanged.
         switch (eventArgs.Action)
         {
            case NotifyCollectionChangedAction.Add:
               if (eventArgs.NewItems is not null)
               {
                  // OfType skips entries of other types. Each plating item is mapped to the color
                  // table item with the same key, since OnItemAdded and OnItemRemoved take color
                  // items.
                  foreach (var item in eventArgs.NewItems.OfType<ITableItemPlatingColorViewModel>())
                  {
                     var colorItem = GetColorItemViewModelByKey(item.Key);
                     OnItemAdded(colorItem);
                  }
               }
               break;
            case NotifyCollectionChangedAction.Remove:
               if (eventArgs.OldItems is not null)
               {
                  foreach (var item in eventArgs.OldItems.OfType<ITableItemPlatingColorViewModel>())
                  {
                     var colorItem = GetColorItemViewModelByKey(item.Key);
                     OnItemRemoved(colorItem);
                  }
               }
               break;
         }
      }
      #endregion private
   }
}
