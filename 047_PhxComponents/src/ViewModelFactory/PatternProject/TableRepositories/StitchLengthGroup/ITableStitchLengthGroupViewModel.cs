using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using System;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup
{
   /// <summary>
   /// Zustandsviewmodel für <see cref="ITableStitchLengthGroup"/>
   /// </summary>
   public interface ITableStitchLengthGroupViewModel : ITableRefParameterBaseViewModel<ITableRefStitchLengthGroup, ITableItemRefStitchLengthGroup, ITableItemStitchLengthGroupViewModel, ITableItemRefNodeStitchLengthGroup, ITableItemNodeStitchLengthGroupViewModel>
   {
      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Event
      /// </summary>
      public event EventHandler<EventArgs<ITableItemStitchLengthGroupViewModel, TableItemRefStitchLengthGroupProperties>> ItemChanged;
   }
}
