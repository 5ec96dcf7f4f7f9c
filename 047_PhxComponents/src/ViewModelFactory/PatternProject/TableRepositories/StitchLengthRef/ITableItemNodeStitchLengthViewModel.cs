using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.StaticRepositories.PowerTensionSettingsMode;
using System;
using System.Collections.ObjectModel;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef
{
   /// <summary>
   /// Sortements-Knoten <see cref="ITableItemStitchLength"/>
   /// </summary>
   public interface ITableItemNodeStitchLengthViewModel : ITableItemNodeBaseViewModel<ITableItemRefNodeStitchLength>
   {
      /// <summary>
      /// zugrunde liegendes <see cref="ITableItemStitchLengthViewModel"/>-Objekt
      /// </summary>
      ITableItemStitchLengthViewModel TableItemStitchLengthViewModel
      {
         get;
      }

      /// <summary>
      /// gibt die Beschreibung mit Vererbung aus
      /// </summary>
      string DescriptionWithInheritance
      {
         get;
      }

      /// <summary>
      /// Korrektur im Rechtswagengang.
      /// </summary>
      double? CorrectionRightCarriage
      {
         // Null means no value is set on this node.
         get;
         set;
      }

      /// <summary>
      /// gibt an ob dieser Knoten im Berarbeitungsmodus einen Wert mit Schutzzeichen hat.
      /// wird für Produktion benötigt.
      /// </summary>
      bool? IsProtect
      {
         get;
         // Nullable here, while the resolved single-pattern value is a plain bool.
         set;
      }

      /// <summary>
      /// Prüft am Knoten uns an der Gruppentabelle. Gibt nur wenn <see langword="true"/> wieder wenn in der Gruppe ein Eintrag mit (P) steht.
      /// </summary>
      bool IsProtectWithInheritance
      {
         // Checks the node and the group table. True only when the group has an entry marked (P).
         get;
      }

      /// <summary>
      /// gibt den aktuell gültigen <see cref="ITableItemNodeStitchLengthGaugeNpMmValueViewModel"/> wieder
      /// </summary>
      ITableItemNodeStitchLengthGaugeNpMmValueViewModel CurrentNpMmValueViewModel
      {
         // The entry for the currently valid gauge, picked from GaugeNpMmValueCollection.
         get;
      }

      /// <summary>
      /// gibt die Collection mit <see cref="ITableItemNodeStitchLengthGaugeNpMmValueViewModel"/> zurück
      /// <para/>steht diese nicht zur Verfügung wird eine leere ReadOnlyObservableCollection zurückgegeben.
      /// </summary>
      ReadOnlyObservableCollection<ITableItemNodeStitchLengthGaugeNpMmValueViewModel> GaugeNpMmValueCollection
      {
         // Never null. It is empty when no values are available, so callers need no null check.
         get;
      }

      /// <summary>
      /// Einstellung Leistungs- bzw Fadenspannungsvorwahl
      /// </summary>
      public PowerTensionSettingsMode? PowerTensionSettings
      {
         get;
         // Null means not set. The resolved single-pattern value is non-nullable.
         set;
      }

      /// <summary>
      /// <inheritdoc cref="PowerTensionSettings"/>
      /// <para>Dieses Eigenschaft ist defaultmäßig initialisiert und sich für das Binding in der GUI zu verwenden</para>
      /// </summary>
      IPowerTensionSettingsModeItemViewModel PowerTensionSettingsViewModel
      {
         // Always initialized. Use it for GUI binding instead of PowerTensionSettings.
         get;
      }

      /// <summary>
      /// ersetzt in LT-Produktionen den Npgk-Index.
      /// </summary>
      uint? NpIndexSortable
      {
         // Used instead of the Npgk index in LT productions.
         get;
      }

      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Event
      /// </summary>
      public event EventHandler<EventArgs<TableItemRefNodeStitchLengthProperties>> NodeChanged;
   }
}
