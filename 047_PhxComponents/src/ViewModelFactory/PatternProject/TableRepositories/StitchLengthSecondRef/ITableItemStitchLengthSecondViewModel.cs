using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using System;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef
{
   /// <summary>
   /// Secondary stitch length entry. NpsIndex applies only for the Nps index type.
   /// </summary>
   public interface ITableItemStitchLengthSecondViewModel : ITableItemRefParameterBaseViewModel<ITableItemRefStitchLengthSecond, ITableItemNodeStitchLengthSecondViewModel, ITableItemRefNodeStitchLengthSecond>
   {
      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Event
      /// </summary>
      public event EventHandler<EventArgs<TableItemRefStitchLengthSecondProperties>> ItemChanged;

      /// <summary>
      /// Gibt den Typ des gegebenen Elements an.
      /// </summary>
      public TableItemStitchLengthSecondType ItemType
      {
         get;
         set;
      }

      /// <summary>
      /// Nps-Index oder null wenn der Typ nicht NpsIndex ist.
      /// </summary>
      public ushort? NpsIndex
      {
         get;
         // Null unless ItemType is the Nps index type.
         set;
      }

      /// <summary>
      /// intern verwendete Eigenschaft mit Validation
      /// </summary>
      string NpsIndexEditable
      {
         get;
         // Text the UI edits, checked by IndexValidation before it becomes NpsIndex.
         set;
      }

      /// <summary>
      /// <see cref="Validator"/> für <see cref="NpsIndex"/>
      /// </summary>
      Validator IndexValidation
      {
         get;
      }
   }
}
