using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using System;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef
{
   /// <summary>
   /// SFO table. Its ItemChanged passes both the changed entry and the changed property, unlike the
   /// entry's own event, which passes only the property.
   /// </summary>
   public interface ITableSfoViewModel : ITableRefParameterBaseViewModel<ITableRefSfo, ITableItemRefSfo, ITableItemSfoViewModel, ITableItemRefNodeSfo, ITableItemNodeSfoViewModel>
   {
      /// <summary>
      /// Diese Eigenschaft wird gefeuert, wenn beim Bearbeiten dieses Eintrags ein Wert geändert wird.
      /// </summary>
      public event EventHandler<EventArgs<ITableItemSfoViewModel, TableItemRefSfoProperties>> ItemChanged;
   }
}
