/*
 * Adds two plain dependency properties to the grid combo box, an item and a template for it, both
 * null by default with no change callbacks, and points the default style key at this type so the
 * theme supplies its own look.
 */
using System.Windows;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Controls
{
    /// <summary>
    /// Combo box of the grid cells that shows a head line item above its list; the head line is
    /// drawn by HeadLineTemplate.
    /// </summary>
    public class HeadLineComboBox : DataGridComboBox
    {
        public static readonly DependencyProperty HeadLineItemProperty =
            DependencyProperty.Register(nameof(HeadLineItem), typeof(object), typeof(HeadLineComboBox), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty HeadLineTemplateProperty =
            DependencyProperty.Register(nameof(HeadLineTemplate), typeof(DataTemplate), typeof(HeadLineComboBox), new FrameworkPropertyMetadata(null));

        static HeadLineComboBox()
        {
            // Without this override, WPF would look up the style keyed to the base type, so a
            // template that uses HeadLineItem and HeadLineTemplate would not be applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HeadLineComboBox), new FrameworkPropertyMetadata(typeof(HeadLineComboBox)));
        }

        public object HeadLineItem
        {
            get { return GetValue(HeadLineItemProperty); }
            set { SetValue(HeadLineItemProperty, value); }
        }

        public DataTemplate HeadLineTemplate
        {
            get { return (DataTemplate)GetValue(HeadLineTemplateProperty); }
            set { SetValue(HeadLineTemplateProperty, value); }
        }
    }
}
