using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using System;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef
{
   /// <summary>
   /// Sortements-Knoten <see cref="ITableItemStitchLengthSecond"/>
   /// </summary>
   public interface ITableItemNodeStitchLengthSecondViewModel : ITableItemNodeBaseViewModel<ITableItemRefNodeStitchLengthSecond>
   {
      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Event
      /// </summary>
      public event EventHandler<EventArgs<TableItemRefNodeStitchLengthSecondProperties>> NodeChanged;

      /// <summary>
      /// Offset
      /// </summary>
      double? Value
      {
         // Must lie between ValueRangeMinimumValue, which is signed, and ValueRangeMaximumValue,
         // which is unsigned. Null means no value.
         get;
         set;
      }

      /// <summary>
      /// Zahlenmaximum für den Offset-Wert eines Taktlängenelements
      /// </summary>
      ushort ValueRangeMaximumValue
      {
         get;
      }

      /// <summary>
      /// Zahlenminimum für den Offset-Wert eines Taktlängenelements
      /// </summary>
      short ValueRangeMinimumValue
      {
         get;
      }

      /// <summary>
      /// ersetzt in LT-Produktionen den Nps-Index
      /// </summary>
      uint? NpsIndexSortable
      {
         // Used instead of the Nps index in LT productions.
         get;
      }
   }
}
