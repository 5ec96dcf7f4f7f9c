/*
 * Marks a repository-bound item whose static value is one ToolTipConfigurationCategory, adding no
 * members.
 */
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.Category
{
    public interface IToolTipConfigurationCategoryItemViewModel :
        IRepositoryBindingBase,
        IStaticRepositoryItem<ToolTipConfigurationCategory>
    {
    }
}
