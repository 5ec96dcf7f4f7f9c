/*
 * Builds the view model for a YCLI table. The constructor wraps each existing data item through
 * OnItemAdded and only then initializes the used and referenced flags. Items report their changes
 * through FireItemChangeEvent, which re-raises them on the table's ItemChanged with the item
 * attached. SetBaseInformation supplies the title, colour and icons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

/// <summary>
/// Base for YCLI Tables.
/// </summary>
public class TableYcliViewModel : TableRefParameterBaseViewModel<ITableRefYcli, ITableItemRefYcli, ITableItemYcliViewModel,
                                     ITableItemRefNodeYcli, ITableItemNodeYcliViewModel>, ITableYcliViewModel
{
   /// <summary>
   /// Holds the table-level ItemChanged handlers; Cleanup clears them after the base cleanup.
   /// </summary>
   private readonly UiWeakEvent itemChangedUiWeakEvent = new();

   public TableYcliViewModel(PatternProjectDataViewModel parentViewModel, ITableRefYcli table) : base(parentViewModel,
      table)
   {
      ParentViewModel = parentViewModel;

      foreach (var ycliItem in DataTable)
      {
         OnItemAdded(ycliItem);
      }

      InitUsedFlags();

      InitReferencedFlags();
   }

   public event EventHandler<EventArgs<ITableItemYcliViewModel, TableItemRefYcliProperties>> ItemChanged
   {
      add { itemChangedUiWeakEvent.Add(value); }
      remove { itemChangedUiWeakEvent.Remove(value); }
   }

   public override void Cleanup()
   {
      base.Cleanup();

      itemChangedUiWeakEvent.Clear();
   }

   /// <summary>
   /// Called by each item's change handler; it adds the item so that a table listener knows which
   /// row changed.
   /// </summary>
   internal void FireItemChangeEvent(TableItemYcliViewModel tableItemYcliViewModel, EventArgs<TableItemRefYcliProperties> e)
   {
      itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemYcliViewModel, TableItemRefYcliProperties>(tableItemYcliViewModel, e.Argument));
   }

   protected sealed override ITableItemYcliViewModel OnItemAdded(ITableItemRefYcli item)
   {
      // Check if item already exist in collection
      if (MyItems.All(itm => itm.DataItem != item))
      {
         // A SortIndex of 0 is treated as unset and becomes the current count plus one, so with 3
         // items the next item gets 4.
         if (item.SortIndex == 0)
         {
            item.SortIndex = (ushort)(InternalItems.Count + 1);
         }

         TableItemYcliViewModel tableItemYcliViewModel = new TableItemYcliViewModel(this, item);

         // The new row is queued on the UI thread.
         Factory.AddSyncToUiThread(InternalItems, tableItemYcliViewModel);

         return tableItemYcliViewModel;
      }

      return null;
   }

   /// <summary>
   /// Sets the name, the table and the icon in dependency of the type of table.
   /// </summary>
   protected override void SetBaseInformation()
   {
      DisplayName = Translation["YclYcliTableTitle"].ToString();

      BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupYarnCarrier;
      IconResource = "Ycli16";
      // Produces "Ycli16_White".
      IconWhiteResource = IconResource + "_White";
   }
}
