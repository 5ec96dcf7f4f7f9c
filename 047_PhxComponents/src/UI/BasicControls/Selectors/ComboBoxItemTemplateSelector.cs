/*
 * Chooses a data template per ComboBox item: content shown inside the ComboBox's own template gets
 * SelectedItemTemplate, and everything else, such as dropdown entries, gets ItemTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.BasicControls.Selectors
{
    public class ComboBoxItemTemplateSelector: DataTemplateSelector
    {
        #region Methods

        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate SelectedItemTemplate { get; set; }

        public override DataTemplate SelectTemplate(
            object item, DependencyObject container)
        {
            bool templatedOuter = false;
            
            // The closed selection box's presenter has the ComboBox itself as TemplatedParent,
            // while dropdown presenters have a ComboBoxItem, so they fall through to ItemTemplate.
            if (container is FrameworkElement elem
                && elem.TemplatedParent is not null
                && elem.TemplatedParent is ComboBox)
            {
                templatedOuter = true;
            }

            return templatedOuter
                ? SelectedItemTemplate
                : ItemTemplate;
        }

        #endregion
    }
}
