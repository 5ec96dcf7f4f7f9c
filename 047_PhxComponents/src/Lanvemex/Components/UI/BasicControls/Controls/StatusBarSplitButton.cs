using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.BasicControls.Controls
{
    /// <summary>
    /// A button for use within a status bar item that has a secondary area that toggles something and can have a different command assigned.
    /// </summary>
    /// <seealso cref="StatusBarButton" />
    public class StatusBarSplitButton : StatusBarButton
    {
        /// <summary>
        /// Identifies the <see cref="IsSecondAreaChecked"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSecondAreaCheckedProperty = DependencyProperty.Register("IsSecondAreaChecked",
                                                                                                            typeof (bool), 
                                                                                                            typeof (StatusBarSplitButton), 
                                                                                                            new FrameworkPropertyMetadata(false,
                                                                                                                                          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Identifies the <see cref="SecondAreaCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SecondAreaCommandProperty = DependencyProperty.Register("SecondAreaCommand",
                                                                                                          typeof (ICommand), 
                                                                                                          typeof (StatusBarSplitButton), 
                                                                                                          new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="SecondAreaCommandParameter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SecondAreaCommandParameterProperty = DependencyProperty.Register("SecondAreaCommandParameter",
                                                                                                                    typeof (object), 
                                                                                                                    typeof (StatusBarSplitButton), 
                                                                                                                    new PropertyMetadata(null));

        #region Properties

        /// <summary>
        /// Gets or sets if the separate section is checked.
        /// </summary>
        /// <value><c>true</c> if the separate section is checked; otherwise, <c>false</c>.</value>
        public bool IsSecondAreaChecked
        {
            get
            {
                // IsSecondAreaChecked is registered with BindsTwoWayByDefault, so a binding on it
                // writes the toggle state back to its source without Mode=TwoWay. The default is
                // false.
                return (bool)GetValue(IsSecondAreaCheckedProperty);
            }
            set
            {
                // XAML and bindings call SetValue directly and skip this wrapper. Any logic tied
                // to a change must go in property metadata callbacks, not here.
                SetValue(IsSecondAreaCheckedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the command to execute when the separate section is clicked.
        /// </summary>
        /// <value>The command to execute when the separate section is clicked.</value>
        public ICommand SecondAreaCommand
        {
            get
            {
                // Defaults to null, so the second area has no command until one is assigned.
                return (ICommand)GetValue(SecondAreaCommandProperty);
            }
            set
            {
                // Same wrapper rule as above: code added to this setter does not run for bindings.
                SetValue(SecondAreaCommandProperty, value);
            }
        }

        /// <summary>
        /// The parameter that will be passed to the <see cref="SecondAreaCommand"/> property.
        /// </summary>
        /// <value>The parameter to be passed to the <see cref="SecondAreaCommand"/>.</value>
        public object SecondAreaCommandParameter
        {
            get
            {
                // Defaults to null. This property only stores the value and does not validate it.
                return GetValue(SecondAreaCommandParameterProperty);
            }
            set
            {
                SetValue(SecondAreaCommandParameterProperty, value);
            }
        }

        #endregion
    }
}
