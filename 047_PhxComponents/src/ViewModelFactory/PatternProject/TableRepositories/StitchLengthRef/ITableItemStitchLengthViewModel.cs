using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using System;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef
{
   /// <summary>
   /// Stitch length entry. NpIndex applies only when ItemType is the Npgk index type.
   /// </summary>
   public interface ITableItemStitchLengthViewModel : ITableItemRefParameterBaseViewModel<ITableItemRefStitchLength, ITableItemNodeStitchLengthViewModel, ITableItemRefNodeStitchLength>
   {
      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Event
      /// </summary>
      public event EventHandler<EventArgs<TableItemRefStitchLengthProperties>> ItemChanged;

      /// <summary>
      /// Gibt den Typ des gegebenen Elements an.
      /// </summary>
      public TableItemStitchLengthType ItemType
      {
         get;
         set;
      }

      /// <summary>
      /// Npgk-Index oder null wenn der Typ nicht NpgkIndex ist.
      /// </summary>
      public ushort? NpIndex
      {
         // Null unless ItemType is the Npgk index type. Change the two together.
         get;
         set;
      }

      /// <summary>
      /// Key der zugehörigen Fadenzuführungsgruppe.
      /// </summary>
      public Key16 TableItemStitchLengthGroupKey
      {
         get;
         // Key of the owning group. TableItemStitchLengthGroupViewModel is the resolved entry.
         set;
      }

      /// <summary>
      /// Element der UI-Klasse der <see cref="TableItemStitchLengthGroup"/>
      /// </summary>
      ITableItemStitchLengthGroupViewModel TableItemStitchLengthGroupViewModel
      {
         get;
      }

      /// <summary>
      /// Sort value for the index column.
      /// </summary>
      public ushort? NpIndexSortable
      {
         get;
      }

      /// <summary>
      /// intern verwendete Eigenschaft mit Validation
      /// </summary>
      string NpIndexEditable
      {
         get;
         // Text form of NpIndex that the UI edits. It is checked by IndexValidation before it is
         // taken over.
         set;
      }

      /// <summary>
      /// Zugehöriges <see cref="ITableStitchLengthViewModel"/>
      /// </summary>
      ITableStitchLengthViewModel TableStitchLengthViewModel
      {
         get;
      }

      /// <summary>
      /// <see cref="Validator"/> für <see cref="NpIndex"/>
      /// </summary>
      Validator IndexValidation
      {
         get;
      }

      /// <summary>
      /// Erstellt alle Wertekombinationen anhand der Knotengruppen (Nodegroup).
      /// </summary>
      /// <param name="singlePatternDataViewModel">Die Strickstuecke in welchen die Werte wirken.</param>
      /// <returns>Die Wertekombinationen dieses Elements</returns>
      ITableItemSinglePatternValueStitchLengthGaugeNpMm GetSinglePatternValueStitchLength(ISinglePatternDataViewModel singlePatternDataViewModel);
   }
}
