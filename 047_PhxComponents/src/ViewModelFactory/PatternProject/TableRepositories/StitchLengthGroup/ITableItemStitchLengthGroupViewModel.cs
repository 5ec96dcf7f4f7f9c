using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using System;
using System.Collections.ObjectModel;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup
{
   /// <summary>
   /// Sortements-Gruppe
   /// </summary>
   public interface ITableItemStitchLengthGroupViewModel : ITableItemRefParameterBaseViewModel<ITableItemRefStitchLengthGroup, ITableItemNodeStitchLengthGroupViewModel, ITableItemRefNodeStitchLengthGroup>
   {
      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Event
      /// </summary>
      public event EventHandler<EventArgs<TableItemRefStitchLengthGroupProperties>> ItemChanged;

      /// <summary>
      /// Npgk-Index der aus mm nach Np umgerechnet wird.
      /// </summary>
      ushort NpgkIndex
      {
         // Checked by IndexValidation. The summary says it is converted from mm to Np.
         get;
         set;
      }

      /// <summary>
      /// ViewModel - Items einer StitchLength-Gruppe
      /// </summary>
      ReadOnlyObservableCollection<ITableItemStitchLengthViewModel> TableItemStitchLengthViewModels
      {
         // Read-only. It holds the stitch length entries of this group.
         get;
      }

      /// <summary>
      /// zugehörige Tabelle als <see cref="ITableStitchLengthGroupViewModel"/>
      /// </summary>
      ITableStitchLengthGroupViewModel TableStitchLengthGroupViewModel
      {
         get;
      }

      /// <summary>
      /// <see cref="Validator"/> für <see cref="NpgkIndex"/>
      /// </summary>
      Validator IndexValidation
      {
         // Bind the UI to this so that NpgkIndex errors are shown.
         get;
      }
   }
}
