/*
 * Bindable wrapper around a global sintral function call table item; it exposes the item's key and
 * falls back to Key16.Empty when no item is set.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections
{
    public class TableItemSintralFunctionBeforeStartViewModelEx : BindingBase
    {
        public ITableItemGlobalSintralFunctionCallViewModel Item { get; set; }

        public Key16 Key => this.Item?.Key ?? Key16.Empty;
    }
}
