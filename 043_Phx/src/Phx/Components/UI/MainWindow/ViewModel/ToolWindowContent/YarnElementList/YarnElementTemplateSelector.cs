/*
 * Picks the data template for yarn element list items by the kind of the wrapped yarn element.
 * Yarn types and yarn textures get the two templates assigned as properties. Other item types and
 * other kinds fall back to the base selector.
 */
using Phx.Components.Data.PatternData.Yarn;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.YarnElementList
{
    public class YarnElementTemplateSelector : DataTemplateSelector
    {
        #region Properties

        public DataTemplate YarnTypeDataTemplate { get; set; }
        public DataTemplate YarnTextureDataTemplate { get; set; }

        #endregion //Properties

        #region Methods

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is YarnElementItemWrapperViewModel yarnElementItemWrapperViewModel)
                switch (yarnElementItemWrapperViewModel.YarnElementViewModel.ElementKind)
                {
                    case YarnElementKind.YarnType:
                        return this.YarnTypeDataTemplate;
                    case YarnElementKind.YarnTexture:
                        return this.YarnTextureDataTemplate;
                    default:
                        break;
                }

            // The base DataTemplateSelector returns null, leaving template choice to default
            // lookup.
            return base.SelectTemplate(item, container);
        }
        #endregion //Methods
    }
}
