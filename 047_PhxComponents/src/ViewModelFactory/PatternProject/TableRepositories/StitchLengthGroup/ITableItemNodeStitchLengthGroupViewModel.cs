using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using System;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup
{
   /// <summary>
   /// Sortements-Knoten
   /// </summary>
   public interface ITableItemNodeStitchLengthGroupViewModel : ITableItemNodeBaseViewModel<ITableItemRefNodeStitchLengthGroup>
   {
      /// <summary>
      /// zugrunde liegendes <see cref="ITableItemStitchLengthGroupViewModel"/>-Objekt
      /// </summary>
      ITableItemStitchLengthGroupViewModel TableItemStitchLengthGroupViewModel
      {
         // The parent group entry that this node belongs to.
         get;
      }

      /// <summary>
      /// gibt die Beschreibung mit Vererbung aus
      /// </summary>
      string DescriptionWithInheritance
      {
         // Falls back to inherited values, so it may differ from the node's own description.
         get;
      }

      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Event
      /// </summary>
      public event EventHandler<EventArgs<TableItemRefNodeStitchLengthGroupProperties>> NodeChanged;

      /// <summary>
      /// Länge in Millimeter
      /// </summary>
      double? MmCorrectionValue
      {
         // Must lie between ValueRangeMinimumMmCorrectionValue and
         // ValueRangeMaximumMmCorrectionValue. Null means no value.
         get;
         set;
      }

      /// <summary>
      /// Noppen - 0.1 mm
      /// </summary>
      double? NpCorrectionValue
      {
         // Must lie between the NP range members. Null means no value.
         get;
         set;
      }

      /// <summary>
      /// Zahlenminimum für die korrigierten mm-Werte.
      /// </summary>
      short ValueRangeMinimumMmCorrectionValue
      {
         get;
      }

      /// <summary>
      /// Zahlenmaximum für die korrigierten mm-Werte.
      /// </summary>
      short ValueRangeMaximumMmCorrectionValue
      {
         get;
      }

      /// <summary>
      /// Zahlenminimum für die korrigierten NP-Werte.
      /// </summary>
      short ValueRangeMinimumNpCorrectionValue
      {
         get;
      }

      /// <summary>
      /// Zahlenmaximum für die korrigierten NP-Werte.
      /// </summary>
      short ValueRangeMaximumNpCorrectionValue
      {
         get;
      }

      /// <summary>
      /// ersetzt in LT-Produktionen den Npgk-Index
      /// </summary>
      uint NpgkIndexSortable
      {
         // Used instead of the Npgk index for sorting in LT productions.
         get;
      }
   }
}
