/*
 * Picks a template for module entries depending on whether they are repository or local view
 * models. For repository entries, it also checks whether their knitting element data has loaded.
 * Anything else goes to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.VmControls.Resources;

public class KnittingElementTemplateSelector : DataTemplateSelector
{
    public DataTemplate LocalKnittingElementDataTemplate { get; set; }

    public DataTemplate RepositoryKnittingElementDataTemplate { get; set; }

    public DataTemplate LoadedRepositoryKnittingElementDataTemplate { get; set; }

    /// <summary>
    /// An item implementing both interfaces is treated as a repository entry, because that check
    /// comes first.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
       
      
        if (item is IModuleRepositoryViewModel moduleRepositoryViewModel)
        {
            // The loaded template is used only when the data is loaded and the template is set.
            // For example, a loaded repository item with no loaded template configured still gets
            // RepositoryKnittingElementDataTemplate.
            if (moduleRepositoryViewModel.IsKnittingElementDataLoaded &&
                LoadedRepositoryKnittingElementDataTemplate is not null)
                return LoadedRepositoryKnittingElementDataTemplate;

            return RepositoryKnittingElementDataTemplate;
        }

        if (item is IModuleLocalViewModel)
        {
            return LocalKnittingElementDataTemplate;
        }

        // The base DataTemplateSelector returns null, so unrecognized items get WPF's default
        // presentation.
        return base.SelectTemplate(item, container);
    }
}
