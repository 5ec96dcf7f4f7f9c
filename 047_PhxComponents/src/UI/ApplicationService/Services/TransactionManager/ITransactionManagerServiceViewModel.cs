namespace Phx.Components.UI.ApplicationService.Services.TransactionManager;

using System.Collections.ObjectModel;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

/// <summary>
/// A view model of data transaction manager that
/// support undo/redo functionalities
/// </summary>
public interface ITransactionManagerServiceViewModel : ICleanup
   {
   /// <summary>
   /// Data transaction manager.
   /// </summary>
   ITransactionManager TransactionManager { get; }

   #region Commands

   /// <summary>
   /// Gets the execute multiple undo command.
   /// </summary>
   /// <remarks>
   /// This property and <see cref="ExecuteMultipleRedo"/> property are bound to
   /// the menu Undo/Redo commands on the ribbon.
   /// </remarks>
   ICommand ExecuteMultipleUndo { get; }

   /// <summary>
   /// Gets the execute multiple redo command.
   /// </summary>
   /// <remarks>
   /// This property and <see cref="ExecuteMultipleUndo"/> property are bound to
   /// the menu Undo/Redo commands on the ribbon.
   /// </remarks>
   ICommand ExecuteMultipleRedo { get; }
   #endregion
   #region Undo/Redo Readonlies
   /// <summary>
   ///   Gets the undo actions.
   /// </summary>
   /// <value>
   /// A collection of undo action view model.
   /// </value>
   ObservableCollection<ITaskViewModel> UndoStack { get; }

   /// <summary>
   /// Gets the redo actions.
   /// </summary>
   /// <value>
   /// A collection of redo action view model.
   /// </value>
   ObservableCollection<ITaskViewModel> RedoStack { get; }
   #endregion

   #region Props

   /// <summary>
   /// Gets user is active in undo/redo pane.
   /// </summary>
   /// <value>
   /// true if user is in undo/redo pane, otherwise false.
   /// </value>
   /// <remarks>
   /// When the undo/redo module view is activated or deactivated,
   /// this property is updated accordingly.
   /// </remarks>
   bool IsInvolvedUser { get; }

   /// <summary>
   /// Gets the current context.
   /// </summary>
   /// <value>
   /// A repository binding base.
   /// </value>
   IRepositoryBindingBase CurrentTransactionContextViewModel { get; }

   /// <summary>
   /// Gets the current context respresentation.
   /// </summary>
   /// <value>
   /// A string to represent the current context.
   /// </value>
   string CurrentTransactionContextText { get; }

   /// <summary>
   /// Text summary of the undo and redo actions currently active.
   /// </summary>
   string ActiveUndoRedoActions { get; }

   #endregion
}
