using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;
using System;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef
{
   /// <summary>
   /// Table entry for a print command. Entries with IsFirmware set are read-only and cannot be
   /// deleted.
   /// </summary>
   public interface ITableItemSintralPrintViewModel : ITableItemRefBaseViewModel<ITableItemRefSintralPrint>
   {
      /// <summary>
      /// Farbe die statt dem letzten Byte von COLOR am Drucker an den Elementen verwendet wird.
      /// </summary>
      DataColor ItemColor
      {
         // Replaces only the last byte of the color at the printer, per the summary.
         get;
         set;
      }

      /// <summary>
      /// Befehl
      /// </summary>
      [NotNull]
      string Command
      {
         // Never null, per the annotation.
         get;
         set;
      }

      /// <summary>
      /// Beschreibung des Elements
      /// </summary>
      [NotNull]
      string Description
      {
         // Never null, per the annotation.
         get;
         set;
      }

      /// <summary>
      /// Alternativer Zielname
      /// </summary>
      string MatchingName
      {
         // May be null, since it has no NotNull annotation. Input is checked by
         // MatchingNameValidation.
         get;
         set;
      }

      /// <summary>
      /// Validation für <see cref="MatchingName"/>
      /// </summary>
      Validator MatchingNameValidation
      {
         // Bind the UI to this so that errors in MatchingName are shown.
         get;
      }

      /// <summary>
      /// Ausführungsart
      /// </summary>
      SintralExecutionDefinitionType ExecutionDefinition
      {
         // The raw value. ExecutionDefinitionViewModel is the object meant for binding and
         // reflects this value.
         get;
         set;
      }

      /// <summary>
      /// Ausführungsart auf dem SintralPrint-Eintrag
      /// </summary>
      ISintralExecutionDefinitionTypeItemViewModel ExecutionDefinitionViewModel
      {
         // Read-only wrapper of ExecutionDefinition for the UI.
         get;
      }

      /// <summary>
      /// Befehl
      /// </summary>
      [NotNull]
      string Instruction
      {
         // Never null, per the annotation. It is a separate member from Command.
         get;
         set;
      }

      /// <summary>
      /// Gemerkte Variablen
      /// </summary>
      bool IsFavorite
      {
         get;
         set;
      }

      /// <summary>
      /// Ist überschreibbar
      /// </summary>
      bool IsOverwritable
      {
         get;
         set;
      }

      /// <summary>
      /// Index für die Sortierreihenfolge.
      /// </summary>
      ushort SortIndex
      {
         // Unsigned, so it cannot be negative. Its type differs from the int SortIndex of pattern
         // groups.
         get;
         set;
      }

      /// <summary>
      /// Weist auf einen von der Firmware angelegten Eintrag hin, welcher weder geändert noch gelöscht werden kann.
      /// </summary>
      bool IsFirmware
      {
         // No setter. When true, the setters must not change the entry and deleting it is not
         // allowed.
         get;
      }

      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Event
      /// </summary>
      public event EventHandler<EventArgs<TableItemRefSintralPrintProperties>> ItemChanged;
   }
}
