/*
 * Chooses an item template by the runtime type of a selection item view model. Each of the four
 * known view model types maps to one settable template property, which XAML normally fills.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;

namespace Phx.Components.UI.VmControls.Resources;

    public class DefaultItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? NeedleActionDataTemplate { get; set; }

        public DataTemplate? PatternElementDataTemplate { get; set; }

        public DataTemplate? ColorArrangementDataTemplate { get; set; }

        public DataTemplate? KnittingElementDataTemplate { get; set; }


    /// <summary>
    /// Checks run in order and the first type match wins. An item matching a check whose template
    /// property is still unset gets null.
    /// </summary>
    public override DataTemplate? SelectTemplate( object item, DependencyObject container)
        {
            if (item is NeedleActionSelectionItemViewModel) return NeedleActionDataTemplate;

            if (item is PatternElementSelectionItemViewModel) return PatternElementDataTemplate;

            if (item is ColorArrangementSelectionItemViewModel) return ColorArrangementDataTemplate;

            if (item is KnittingElementSelectionItemViewModel) return KnittingElementDataTemplate;

            // Any other item type gets null, which lets WPF fall back to its default item
            // presentation.
            return null;
        }
    }
