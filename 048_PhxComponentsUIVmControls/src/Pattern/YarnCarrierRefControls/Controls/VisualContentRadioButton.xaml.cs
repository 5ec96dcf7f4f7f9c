/*
 * Defines a RadioButton that adds five bindable dependency properties: a brush, an identifier
 * string, a modified flag, and a text with a flag for showing it. The code-behind adds no
 * behaviour beyond registering those properties and loading its XAML half outside the designer.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;


namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls
{
    public partial class VisualContentRadioButton : RadioButton
    {
        public VisualContentRadioButton()
        {
            // In a design-time host the constructor returns before InitializeComponent. The
            // designer then shows the button without the content defined in the XAML half, while
            // the dependency properties keep working.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            InitializeComponent();
        }

        /// <summary>
        /// Brush defaults to null, because default(Brush) is null for a reference type.
        /// </summary>
        public static readonly DependencyProperty BrushProperty
            = DependencyProperty.Register("Brush",
                                           typeof(Brush),
                                           typeof(VisualContentRadioButton),
                                           new PropertyMetadata(default(Brush)));

        /// <summary>
        /// Identifier is a free string with no uniqueness check here, so several buttons may share
        /// the same value.
        /// </summary>
        public static readonly DependencyProperty IdentifierProperty
                    = DependencyProperty.Register("Identifier",
                                       typeof(string),
                                       typeof(VisualContentRadioButton),
                                       new PropertyMetadata(null));

        /// <summary>
        /// ShowModified and ShowText both default to false, so a fresh button has them off until
        /// they are set or bound.
        /// </summary>
        public static readonly DependencyProperty ShowModifiedProperty
            = DependencyProperty.Register("ShowModified",
                                           typeof(bool),
                                           typeof(VisualContentRadioButton),
                                           new PropertyMetadata(false));


        public static readonly DependencyProperty TextProperty
                                                  = DependencyProperty.Register("Text",
                                                      typeof(string),
                                                      typeof(VisualContentRadioButton),
                                                      new PropertyMetadata(null));

        public static readonly DependencyProperty ShowTextProperty
                                                  = DependencyProperty.Register("ShowText",
                                                      typeof(bool),
                                                      typeof(VisualContentRadioButton),
                                                      new PropertyMetadata(false));

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue. Bound values bypass them, so logic
        /// placed here would not run for bindings.
        /// </summary>
        public Brush Brush { get => (Brush)GetValue(BrushProperty); set => SetValue(BrushProperty, value); }
        public string Identifier { get => (string)GetValue(IdentifierProperty); set => SetValue(IdentifierProperty, value); }
        public bool ShowModified { get => (bool)GetValue(ShowModifiedProperty); set => SetValue(ShowModifiedProperty, value); }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public bool ShowText { get => (bool)GetValue(ShowTextProperty); set => SetValue(ShowTextProperty, value); }
    }
}
