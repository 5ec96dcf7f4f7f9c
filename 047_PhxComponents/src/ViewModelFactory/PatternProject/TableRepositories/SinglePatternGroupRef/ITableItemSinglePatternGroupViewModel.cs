using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System;
using System.Collections.ObjectModel;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef
{
   /// <summary>
   /// Table entry for a single pattern group. It also reports where it is used, through
   /// IUsedKnittingElementInformation.
   /// </summary>
   public interface ITableItemSinglePatternGroupViewModel : ITableItemRefBaseViewModel<ITableItemRefSinglePatternGroup>, IUsedKnittingElementInformation
   {
      /// <summary>
      /// Index welcher den Sortierindex speichert.
      /// </summary>
      int SortIndex
      {
         // Decides the display order. It is separate from the key, so reordering does not change
         // the identity of the entry.
         get;
         set;
      }

      /// <summary>
      /// Name
      /// </summary>
      [NotNull]
      string Name
      {
         // Never null, per the annotation. Assign an empty string rather than null.
         get;
         set;
      }

      /// <summary>
      /// gibt eine Collection mit allen aktuell zugewiesenen <see cref="ISinglePatternDataViewModel"/>-Strickstücken wieder
      /// </summary>
      ReadOnlyObservableCollection<ISinglePatternDataViewModel> SinglePatternCollection
      {
         // Read-only to callers. Patterns are assigned elsewhere, and the collection raises change
         // notifications for bindings.
         get;
      }

      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Evenet
      /// </summary>
      public event EventHandler<EventArgs<TableItemRefSinglePatternGroupProperties>> ItemChanged;
   }
}
