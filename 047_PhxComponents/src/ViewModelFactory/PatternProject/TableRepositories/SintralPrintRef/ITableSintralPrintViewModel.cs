using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using System;
using Phx.Components.ViewModelFactory.Base.Table;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef
{
   /// <summary>
   /// Print command table. Its ItemChanged passes the entry and the changed property.
   /// </summary>
   public interface ITableSintralPrintViewModel : ITableRefBaseViewModel<ITableRefSintralPrint, ITableItemRefSintralPrint, ITableItemSintralPrintViewModel>
   {
      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Event
      /// </summary>
      public event EventHandler<EventArgs<ITableItemSintralPrintViewModel, TableItemRefSintralPrintProperties>> ItemChanged;
   }
}
