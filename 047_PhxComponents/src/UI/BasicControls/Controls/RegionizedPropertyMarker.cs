using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI.BasicControls.Controls
{
    /// <summary>
    /// Represents an control which indicates that a artium is defined in any region.
    /// </summary>
    public class RegionizedPropertyMarker : ContentControl
    {
        /// <summary>
        /// Identifies the <see cref="IsRegionized" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsRegionizedProperty =
                DependencyProperty.Register(
                    "IsRegionized",
                    typeof(bool),
                    typeof(RegionizedPropertyMarker),
                    new PropertyMetadata(false));


        /// <summary>
        /// Identifies the <see cref="IsEqual" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEqualProperty =
                DependencyProperty.Register(
                    "IsEqual",
                    typeof(bool),
                    typeof(RegionizedPropertyMarker),
                    new PropertyMetadata(false));


        /// <summary>
        /// Identifies the <see cref="ResetCommand" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ResetCommandProperty =
              DependencyProperty.Register(
                  "ResetCommand",
                  typeof(ICommand),
                  typeof(RegionizedPropertyMarker),
                  new PropertyMetadata(default(ICommand)));

        /// <summary>
        /// Indicates the command parameter which defines what shall happen for this command.
        /// </summary>
        public static readonly DependencyProperty ResetCommandParameterProperty =
            DependencyProperty.Register(
                "ResetCommandParameter",
                typeof(object),
                typeof(RegionizedPropertyMarker),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the parameter for the reset command.
        /// </summary>
        /// <value>The parameter of the reset command.</value>
        public object ResetCommandParameter
        {
            // Passed to ResetCommand when it runs; null by default.
            get { return GetValue(ResetCommandParameterProperty); }
            set { SetValue(ResetCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current artium has a specific value in the current region
        /// or not.
        /// </summary>
        public bool IsRegionized
        {
            // Defaults to false.
            get { return (bool)GetValue(IsRegionizedProperty); }
            set { SetValue(IsRegionizedProperty, value); }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the current artium has the same value as its parent or not.
        /// </summary>
        public bool IsEqual
        {
            // Defaults to false; it is independent of IsRegionized and nothing here keeps the two
            // consistent.
            get { return (bool)GetValue(IsEqualProperty); }
            set { SetValue(IsEqualProperty, value); }
        }


        /// <summary>
        /// Gets or sets the command to delete the current regionized artium.
        /// </summary>
        public ICommand ResetCommand
        {
            // No command is set by default, so without a binding a reset control in the template
            // has nothing to run.
            get { return (ICommand)GetValue(ResetCommandProperty); }
            set { SetValue(ResetCommandProperty, value); }
        }
    }
}
