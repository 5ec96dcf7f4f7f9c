/*
 * Table tool window over ITableItemRowSintralFunctionCallViewModel items. It adds a Show overload
 * taking a Key16[] selection of row Sintral function keys.
 */
namespace Phx.Components.UI.ApplicationService.Services;

using Phx.Components.Data;

public interface IToolWindowRowSintralFunctionCallViewModel : ITableToolWindowViewModel<Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef.ITableItemRowSintralFunctionCallViewModel>
{
   void Show(Key16[] rowSintralFunctionKeys);
}
