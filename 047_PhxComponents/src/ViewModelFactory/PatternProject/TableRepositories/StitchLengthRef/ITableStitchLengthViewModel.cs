using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using System;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef
{
   /// <summary>
   /// Stellt ein ITableStitchLength dar.
   /// </summary>
   public interface ITableStitchLengthViewModel : ITableRefParameterBaseViewModel<ITableRefStitchLength, ITableItemRefStitchLength, ITableItemStitchLengthViewModel, ITableItemRefNodeStitchLength, ITableItemNodeStitchLengthViewModel>
   {
      /// <summary>
      /// May be null when the table is not attached to a pattern collection.
      /// </summary>
      [CanBeNull]
      IPatternCollectionViewModel PatternCollectionViewModel
      {
         get;
      }

      /// <summary>
      /// validation für eingaben in IndexDirect
      /// </summary>
      Validator IndexDirectValidation
      {
         get;
      }

      /// <summary>
      /// Soll sie alle Werte angezeigt werden ?
      /// </summary>
      bool ShowAllValues
      {
         get;
      }

      /// <summary>
      /// Bestimmt die Einheit der am UI hinzuzufügenden Spalte, abhängig von der eingestellten Maschinenfeinheit. Bei Einstellung von Gauge = 4, wird als
      /// Einheit "mm" zurückgegeben, bei allen anderen Gauges wird "Np" als Einheit zurückgegeben.
      /// </summary>
      public bool IsStitchLengthInMM
      {
         // True for gauge 4, where the column unit is mm. Every other gauge uses Np.
         get;
      }

      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Event
      /// </summary>
      public event EventHandler<EventArgs<ITableItemStitchLengthViewModel, TableItemRefStitchLengthProperties>> ItemChanged;

      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Event
      /// </summary>
      public event EventHandler<EventArgs<ITableItemNodeStitchLengthGaugeNpMmValueViewModel, StitchLengthGaugeNpMmValueProperties>> StitchLengthChanged;
   }
}
