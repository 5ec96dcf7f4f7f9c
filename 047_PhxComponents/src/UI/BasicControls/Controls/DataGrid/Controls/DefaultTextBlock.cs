/*
 * Shows ValueText, or DefaultValueText in italics when ValueText is null or empty. A change to
 * ValueText recomputes IsDefaultValue, whose callback sets the font style. Both text callbacks
 * then forward to Text either the binding of whichever source is active or, when that source has
 * no binding, its current value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Controls
{
    public class DefaultTextBlock : TextBlock
    {
        #region properies
        public static readonly DependencyProperty DefaultValueTextProperty =
            DependencyProperty.Register
            (
                "DefaultValueText",
                typeof(string),
                typeof(DefaultTextBlock),
                new PropertyMetadata(string.Empty, DefaultValueTextChanged)
            );

        /// <summary>
        /// Only TextChanged sets it. It keeps its false default until ValueText first changes, even
        /// though ValueText starts empty.
        /// </summary>
        public static readonly DependencyProperty IsDefaultValueProperty =
            DependencyProperty.Register
            (
                "IsDefaultValue",
                typeof(bool),
                typeof(DefaultTextBlock),
                new PropertyMetadata(false, OnIsDefaultValueChanged)
            );

        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register
            (
                "ValueText",
                typeof(string),
                typeof(DefaultTextBlock),
                new FrameworkPropertyMetadata(string.Empty, TextChanged)
             );
        public string DefaultValueText
        {
            get
            {
                return (string)GetValue(DefaultValueTextProperty);
            }
            set
            {
                SetValue(DefaultValueTextProperty, value);
            }
        }

        public bool IsDefaultValue
        {
            get
            {
                return (bool)GetValue(IsDefaultValueProperty);
            }
            private set
            {
                SetValue(IsDefaultValueProperty, value);
            }
        }

        public string ValueText
        {
            get
            {
                return (string)GetValue(ValueTextProperty);
            }
            set
            {
                SetValue(ValueTextProperty, value);
            }
        }
        #endregion
        #region handlers
        /// <summary>
        /// Example: IsDefaultValue true gives Italic, false gives Normal.
        /// </summary>
        private static void OnIsDefaultValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var defaultTextBlock = (DefaultTextBlock)d;
            if (defaultTextBlock != null)
            {
                defaultTextBlock.FontStyle = defaultTextBlock.IsDefaultValue ? FontStyles.Italic : FontStyles.Normal;
            }
        }
        /// <summary>
        /// Re-forwards so that a new fallback shows at once in the default state.
        /// </summary>
        private static void DefaultValueTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DefaultTextBlock)d)?.ForwardBinding();
        }

        /// <summary>
        /// Example: ValueText "" or null sets IsDefaultValue true and Text follows
        /// DefaultValueText; "42" sets it false and Text follows ValueText.
        /// </summary>
        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var defaultTextBlock = (DefaultTextBlock)d;
            if (defaultTextBlock != null)
            {

                var text = (string)e.NewValue;

                // Set before forwarding, because ForwardBinding picks the source from this flag.
                defaultTextBlock.IsDefaultValue = string.IsNullOrEmpty(text);

                defaultTextBlock.ForwardBinding();
            }
        }

        private void ForwardBinding()
        {
            BindingBase binding;
            // A source property set without a binding clears any binding on Text and copies
            // the value.
            if (IsDefaultValue)
            {
                binding = GetBinding(DefaultValueTextProperty);
                SetTextBinding(binding);
            }
            else
            {
                binding = GetBinding(ValueTextProperty);
                SetTextBinding(binding);
            }
        }

        private BindingBase GetBinding(DependencyProperty dependencyProperty)
        {
            return BindingOperations.GetBinding(this, dependencyProperty);
        }

        private void SetTextBinding(BindingBase binding)
        {
            if (binding != null)
            {
                // Bindings are compared by reference, so the same binding object is not set on
                // Text again.
                if (GetBinding(TextProperty) != binding)
                {
                    BindingOperations.SetBinding(this, TextProperty, binding);
                }
            }
            else
            {
                BindingOperations.ClearBinding(this, TextProperty);
                // The value is copied once; later changes reach Text only through the change
                // callbacks, which run this again.
                Text = IsDefaultValue ? DefaultValueText : ValueText;
            }
        }
        #endregion
    }
}
