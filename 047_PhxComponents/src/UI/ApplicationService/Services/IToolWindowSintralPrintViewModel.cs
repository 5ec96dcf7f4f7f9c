/*
 * Table tool window over ITableItemSintralPrintViewModel items, plus a Show overload taking
 * Sintral print keys.
 */
namespace Phx.Components.UI.ApplicationService.Services;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;

public interface IToolWindowSintralPrintViewModel : ITableToolWindowViewModel<ITableItemSintralPrintViewModel>
{
   void Show(Key16[] sintralPrintKeys);
}
