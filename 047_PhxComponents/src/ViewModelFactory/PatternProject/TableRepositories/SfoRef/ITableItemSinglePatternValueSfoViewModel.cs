using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;
using System.ComponentModel;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef
{
   /// <summary>
   /// Enthält die Einstellungen für den SFO.
   /// </summary>
   public interface ITableItemSinglePatternValueSfoViewModel : ITableItemSinglePatternValuesViewModelBase, INotifyPropertyChanged, ICleanup
   {
      /// <summary>
      /// Arbeitskorrektur
      /// </summary>
      double? WorkingCorrection
      {
         // Null means no value is set for this single pattern.
         get;
      }

      /// <summary>
      /// Senkkorrektur.
      /// </summary>
      double? LoweringCorrection
      {
         // Null means no value is set, as with WorkingCorrection.
         get;
      }

      /// <summary>
      /// Übergabekorrektur
      /// </summary>
      double? CommuteCorrection
      {
         // Null means no value is set, as with the other corrections.
         get;
      }

      /// <summary>
      /// Operations Modus
      /// </summary>
      public IOperationModeItemViewModel SelectedOperationMode
      {
         // Read-only here. The values are resolved for one single pattern and are not edited
         // through this object.
         get;
      }

      /// <summary>
      /// Reduzierung der Anzahl Reihen pro Transportrad bzw. Spurenzahlen pro Transportrad bzw. Messerabstand pro Transportrad bzw. Nockenabstand pro Transportrad
      /// </summary>
      short? REC
      {
         // Read together with PREC, which gives its decimal places. Null when no value applies.
         get;
      }

      /// <summary>
      /// REC Dezimalstellen Komma
      /// </summary>
      byte? PREC
      {
         // Number of decimal places to apply to REC. Null when REC has no decimal setting.
         get;
      }

      /// <summary>
      /// Element der UI-Klasse SFOTable
      /// </summary>
      ITableItemSfoViewModel TableItemSfoViewModel
      {
         // Back reference to the table entry these resolved values came from.
         get;
      }
   }
}
