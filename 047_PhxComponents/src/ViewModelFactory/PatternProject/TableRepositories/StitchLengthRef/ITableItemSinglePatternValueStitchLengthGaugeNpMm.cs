using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System.ComponentModel;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef
{
   /// <summary>
   /// Stellt die Einstellungen für die Fadenzuführung in einem Stuck dar.
   /// </summary>
   public interface ITableItemSinglePatternValueStitchLengthGaugeNpMm : ITableItemSinglePatternValuesViewModelBase, INotifyPropertyChanged, ICleanup
   {
      /// <summary>
      /// Länge in Millimeter.
      /// </summary>
      double? MmValue
      {
         // Read-only resolved value for one single pattern. Null means no value.
         get;
      }

      /// <summary>
      /// Noppen - 0.1 mm
      /// </summary>
      double? NpValue
      {
         get;
      }

      /// <summary>
      /// Einstellung Leistungs- bzw Fadenspannungsvorwahl
      /// </summary>
      public PowerTensionSettingsMode PowerTensionSettings
      {
         get;
      }

      /// <summary>
      /// Korrektur im Rechtswagengang
      /// </summary>
      short CorrectionRightCarriage
      {
         // A short here, while the node holds a nullable double.
         get;
      }

      /// <summary>
      /// Gibt an ob dieser Wert mit Schutzzeichen versehen ist
      /// </summary>
      bool IsProtect
      {
         get;
      }

      /// <summary>
      /// Element der UI-Klasse StitchLengthTable
      /// </summary>
      ITableItemNodeStitchLengthViewModel TableItemNodeStitchLengthViewModel
      {
         // Back reference to the node these values were resolved from.
         get;
      }
   }
}
