using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using System;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef
{
   /// <summary>
   /// Group table. Its ItemChanged carries the entry together with the changed property, so one
   /// handler can serve all entries.
   /// </summary>
   public interface ITableSinglePatternGroupViewModel : ITableRefBaseViewModel<ITableRefSinglePatternGroup, ITableItemRefSinglePatternGroup, ITableItemSinglePatternGroupViewModel>
   {
      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Evenet
      /// </summary>
      public event EventHandler<EventArgs<ITableItemSinglePatternGroupViewModel, TableItemRefSinglePatternGroupProperties>> ItemChanged;
   }
}
