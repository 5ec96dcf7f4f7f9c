/*
 * Builds the context menu for racking-correction control data and caches it for later display. It
 * reads the racking-correction table from the drawing view's pattern project data and hands two
 * ordered item selections to AddParameterTableRefByItems. It then appends the shared
 * transparent/default/delete entries, a separator and the open-table entry. The finished list is
 * stored under the RackingCorrection key in controlDataKindContextMenuItemsCache.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.SewingPatternFile;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Dialogs.Models;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Dialogs;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Basic;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
   using System.Collections.Generic;
   using System.Linq;
   using Phx.Components.Data.PatternData.State;
   using Phx.Components.Data.PatternData.Tables;
   using Phx.Components.Infrastructure;
   using Phx.Components.Native;
   using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
   using Phx.Components.UI.RasterViews.ViewModels.ControlData.Dialogs;
   using Phx.Components.UI.RasterViews.ViewModels.ControlData.Dialogs.Models;
   using Phx.Components.ViewModelFactory.PatternProject;
   using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
   using Phx.Components.ViewModelFactory.SewingPatternFile;

   /// <summary>
   /// The control data area context menu manager.
   /// </summary>
   public partial class CdAreaContextMenuManager : ICleanup
   {
      #region Methods

      /// <summary>
      /// Create the racking correction menu items.
      /// </summary>
      private void CreateContextMenuRackingCorrection()
      {
         // Fill menu items
         List<ContextMenuItemBaseViewModel> contextMenuItems = [];
         var table = this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableRackingCorrectionViewModel;
         // Without a table, no table-reference entries are added, but the menu still gets the
         // shared entries below.
         if( table != null )
         {
            // Union joins three groups, each sorted by SortIndex, in order: firmware items that
            // are used or favourite, then items used in a Sintral function, then other used or
            // favourite items. An item that falls in several groups appears once, at its first
            // position. The query is lazy and only runs when AddParameterTableRefByItems
            // enumerates it.
            var parameters = table.Items.Where( d => false /* d.ItemType == TableItemRackingCorrectionType.SintralParameter (other version) */ && d.IsFirmware && ( d.IsUsed || d.IsFavorite ) ).OrderBy( d => d.SortIndex ).
                                   Union( table.Items.Where( d => false /* d.ItemType == TableItemRackingCorrectionType.SintralParameter (other version) */ && d.IsUsedInSintralFunction )
                                               .OrderBy( d => d.SortIndex ) ).
                                   Union( table.Items.Where( d => false /* d.ItemType == TableItemRackingCorrectionType.SintralParameter (other version) */ && !d.IsFirmware && !d.IsUsedInSintralFunction && ( d.IsUsed || d.IsFavorite ) )
                                               .OrderBy( d => d.SortIndex ) );
            // The parameter entries are passed with isNoIndexedValue false, unlike the input
            // valves below. Both calls append to the same list, so parameters come before input
            // valves.
            AddParameterTableRefByItems<IControlDataRackingCorrectionRw>( table.DataTable, parameters, contextMenuItems, isNoIndexedValue: false );
            // The input valves use the same three-group order as the parameters.
            var inputValves = table.Items.Where( d => false /* d.ItemType == TableItemRackingCorrectionType.InputValve (other version) */ && d.IsFirmware && ( d.IsUsed || d.IsFavorite ) ).OrderBy( d => d.SortIndex ).
                               Union( table.Items.Where( d => false /* d.ItemType == TableItemRackingCorrectionType.InputValve (other version) */ && d.IsUsedInSintralFunction ).OrderBy( d => d.SortIndex ) ).
                               Union( table.Items.Where( d => false /* d.ItemType == TableItemRackingCorrectionType.InputValve (other version) */ && !d.IsFirmware && !d.IsUsedInSintralFunction && ( d.IsUsed || d.IsFavorite ) ).OrderBy( d => d.SortIndex ) );
            AddParameterTableRefByItems<IControlDataRackingCorrectionRw>( table.DataTable, inputValves, contextMenuItems, isNoIndexedValue: true );
         }

         // The list is passed by ref, so the helper can append to it or replace it before the
         // closing entries are added.
         Add_Transparent_Default_Delete_MenuItems( ControlDataKind.RackingCorrection, ref contextMenuItems );

         // The separator and open-table entry always end the menu, whether or not a table was
         // found.
         contextMenuItems.Add( new ContextMenuItemSeparatorViewModel() );
         contextMenuItems.Add( OpenTableInteractionViewModel );
         // Each call replaces any earlier cached list for this kind, so the menu is rebuilt from
         // current table state.
         this.controlDataKindContextMenuItemsCache[ RasterImageControlDataKind.RackingCorrection ] = contextMenuItems;
      }
      #endregion
   }
}
