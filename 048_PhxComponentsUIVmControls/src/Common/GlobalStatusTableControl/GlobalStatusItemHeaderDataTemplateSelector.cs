/*
 * Picks the data template for a status item's header from the item's runtime type, much like the
 * details selector but with a shorter chain. The first type check the item passes decides the
 * template. Anything else, null included, receives Header_DefaultDataTemplate.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.GlobalStatusTableControl
{
    public class GlobalStatusItemHeaderDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Header_IconResourceKeyAndTooltipDataTemplate { get; set; }
        public DataTemplate Header_RepositoryBaseDataTemplate { get; set; }
        public DataTemplate Header_IndicatorWithIconResourceDataTemplate { get; set; }
        public DataTemplate Header_DefaultDataTemplate { get; set; }
        public DataTemplate Header_KnittingElementItemDataTemplate { get; set; }
        public DataTemplate Header_PatternElementDataTemplate { get; set; }
        public DataTemplate Header_ItemResourceStringDataTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {

            // Repository items are tested before everything else, so an item that is also a module
            // or pattern element view model still gets the repository header.
            if (item is IRepositoryBase)
            {
                return Header_RepositoryBaseDataTemplate;
            }
            else if (item is IIndicatorWithIconResourceViewModel)
            {
                return Header_IndicatorWithIconResourceDataTemplate;
            }
            else if (item is IModuleViewModelBase)
            {
                return Header_KnittingElementItemDataTemplate;
            }
            else if (item is IPatternElementLocalViewModel)
            {
                return Header_PatternElementDataTemplate;
            }
            else if (item is GlobalStatusIconResourceKeyAndTooltip)
            {
                return Header_IconResourceKeyAndTooltipDataTemplate;
            }
            else if (item is string)
            {
                return Header_ItemResourceStringDataTemplate;
            }
            // A template property left unset in XAML makes its branch return null rather than this
            // default.
            return Header_DefaultDataTemplate;
        }

    }
}
