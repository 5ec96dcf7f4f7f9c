using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using System;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity
{
   /// <summary>
   /// Stitch density table. Its ItemChanged passes the entry and the changed property.
   /// </summary>
   public interface ITableStitchDensityViewModel : ITableRefBaseViewModel<ITableRefStitchDensity, ITableItemRefStitchDensity, ITableItemStitchDensityViewModel>
   {
      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Event
      /// </summary>
      public event EventHandler<EventArgs<ITableItemStitchDensityViewModel, TableItemRefStitchDensityProperties>> ItemChanged;
   }
}
