/*
 * Undo or redo entry held in the transaction manager's UndoStack and RedoStack. It carries the
 * transaction id, the context data and its binding view model, and a description. Its selection
 * and highlight flags are settable.
 */
namespace Phx.Components.UI.ApplicationService.Services.TransactionManager;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;

/// <summary>
/// A single undo or redo action.
/// </summary>
public interface ITaskViewModel
   {
   TransactionId TransactionId { get; }

   IDataContract TransactionContext { get; }

   bool IsSelected { get; set; }

   bool IsHighlighted { get; set; }

   bool IsInCurrentContext { get; }

   string Description { get; }

   bool ShowTransactionId { get; }

   IRepositoryBindingBase TransactionContextViewModel { get; }
}
