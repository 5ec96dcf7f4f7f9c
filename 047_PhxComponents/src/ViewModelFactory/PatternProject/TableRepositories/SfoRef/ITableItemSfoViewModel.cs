using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using System;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef
{
   /// <summary>
   /// Table entry for the SFO table, built from an ITableItemRefSfo and holding its values per node
   /// as ITableItemNodeSfoViewModel entries.
   /// </summary>
   public interface ITableItemSfoViewModel : ITableItemRefParameterBaseViewModel<ITableItemRefSfo, ITableItemNodeSfoViewModel, ITableItemRefNodeSfo>
   {
      /// <summary>
      /// Fournisseur
      /// </summary>
      Key16 TableFournisseurIndexKey
      {
         // Holds only the key. The resolved entry is TableItemFournisseurIndexViewModel, so both
         // must describe the same entry after a set.
         get;
         set;
      }

      /// <summary>
      /// Fournisseur
      /// </summary>
      ITableItemFournisseurIndexViewModel TableItemFournisseurIndexViewModel
      {
         // Read-only view of the entry that TableFournisseurIndexKey points to. Change the key to
         // change it.
         get;
      }

      /// <summary>
      /// Zeilentransport Gruppe
      /// </summary>
      Key16 FournisseurGroup
      {
         // A group key, kept separate from TableFournisseurIndexKey, so the two are set
         // independently.
         get;
         set;
      }

      /// <summary>
      /// Erstellt alle Wertekombinationen anhand der Knotengruppen (Nodegroup).
      /// </summary>
      /// <param name="singlePatternDataViewModel">Die Strickstuecke in welchen die Werte wirken.</param>
      /// <returns>Die Wertekombinationen dieses Elements</returns>
      ITableItemSinglePatternValueSfoViewModel GetSinglePatternValueSfo(ISinglePatternDataViewModel singlePatternDataViewModel);

      /// <summary>
      /// Diese Eigenschaft wird gefeuert, wenn beim Bearbeiten dieses Eintrags ein Wert geändert wird.
      /// </summary>
      public event EventHandler<EventArgs<TableItemRefSfoProperties>> ItemChanged;
   }
}
