using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using System;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef
{
   /// <summary>
   /// Stitch length value of a node for one machine gauge, in both mm and Np.
   /// </summary>
   public interface ITableItemNodeStitchLengthGaugeNpMmValueViewModel : IRepositoryBindingBase
   {
      /// <summary>
      /// Die Maschinenfeinheit des Strickstuecks welche diese Kombination verwendet.
      /// </summary>
      GaugeElement GaugeElement
      {
         get;
      }

      /// <summary>
      /// Maschinenfeinheit
      /// </summary>
      byte GaugeId
      {
         // The gauge as a byte. It belongs to GaugeElement.
         get;
      }

      /// <summary>
      /// Länge in Millimeter
      /// <para/>getter inclusive Vererbung
      /// </summary>
      double? MmValue
      {
         // The getter includes inheritance, so a value read back may come from a parent even when
         // none was set here.
         get;
         set;
      }

      /// <summary>
      /// Noppen - 0.1 mm
      /// </summary>
      double? NpValue
      {
         // Checked against ValidationMinNpValue, ValidationMaxNpValue, ValidationStepSize and
         // ValidationDecimalPlaces.
         get;
         set;
      }

      /// <summary>
      /// assoziiertes <see cref="IStitchLengthGaugeNpMmValue"/>
      /// </summary>
      IStitchLengthGaugeNpMmValue StitchLengthGaugeNpMmValue
      {
         get;
      }

      /// <summary>
      /// Schrittweite für Validierung NpValue
      /// </summary>
      double ValidationStepSize
      {
         get;
      }

      /// <summary>
      /// Nachkommastellen für Validierung NpValue
      /// </summary>
      int ValidationDecimalPlaces
      {
         get;
      }

      /// <summary>
      /// Länge in Millimeter.
      /// </summary>
      [Obsolete("MmValue verwenden - PHX-27354")]
      double? MmValueWithSinglePatternConfiguration
      {
         // Obsolete. Use MmValue.
         get;
         set;
      }

      /// <summary>
      /// Noppen - 0.1 mm
      /// </summary>
      [Obsolete("NpValue verwenden - PHX-27354")]
      double? NpValueWithSinglePatternConfiguration
      {
         // Obsolete. Use NpValue.
         get;
         set;
      }

      /// <summary>
      /// Validierung
      /// </summary>
      double ValidationMaxNpValue
      {
         get;
      }

      /// <summary>
      /// Lower bound of NpValue. It pairs with ValidationMaxNpValue.
      /// </summary>
      double ValidationMinNpValue
      {
         get;
      }

      /// <summary>
      /// Upper bound of MmValue.
      /// </summary>
      double ValidationMaxMmValue
      {
         get;
      }

      /// <summary>
      /// Lower bound of MmValue.
      /// </summary>
      double ValidationMinMmValue
      {
         get;
      }

      /// <summary>
      /// Zugehöriges <see cref="ITableItemNodeStitchLengthViewModel"/> wird zwingend benötigt um zu erkennen ob ein Eintrag vererbt wird
      /// </summary>
      public ITableItemNodeStitchLengthViewModel TableItemNodeStitchLengthViewModel
      {
         // Needed to tell whether the value is inherited.
         get;
      }
   }
}
