/*
 * Shows or collapses the element this behavior is attached to, based on two boolean dependency
 * properties: the element is Visible when either property is true and Collapsed when both are
 * false. Both properties use one shared change callback. Attaching the behavior also runs the
 * update, so the element matches the current values whether they were set before or after
 * attachment.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.YarnCarrierProperties
{
    public class TechnicColorVisibilityBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty ShowTechnicColorInToolTipProperty = DependencyProperty.Register(
            "ShowTechnicColorInToolTip", typeof(bool), typeof(TechnicColorVisibilityBehavior), new PropertyMetadata(false, PropertyChangedCallback));

        /// <summary>
        /// Defines whether the technic color is shown in the tool tips of the ComboBox items or not.
        /// </summary>
        public bool ShowTechnicColorInToolTip
        {
            get { return (bool)GetValue(ShowTechnicColorInToolTipProperty); }
            set { SetValue(ShowTechnicColorInToolTipProperty, value); }
        }

        public static readonly DependencyProperty ShowTechnicColorPresetProperty = DependencyProperty.Register(
            "ShowTechnicColorPreset", typeof(bool), typeof(TechnicColorVisibilityBehavior), new PropertyMetadata(false, PropertyChangedCallback));

        /// <summary>
        /// Defines the TechnicColorPreset is shown as SELECTABLE ITEM in the ComboBox, or not.
        /// </summary>
        public bool ShowTechnicColorPreset
        {
            get { return (bool)GetValue(ShowTechnicColorPresetProperty); }
            set { SetValue(ShowTechnicColorPresetProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Values set before attachment found no element in their change callbacks, so they are
            // applied here.
            UpdateVisibility();
        }

        /// <summary>
        ///     Updates the visibility when one of the properties changes.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The callback is static and shared by both properties, so it recovers the instance
            // from the sender; any other sender is skipped by the null-conditional call below.
            TechnicColorVisibilityBehavior behavior = dependencyObject as TechnicColorVisibilityBehavior;

            behavior?.UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            // Collapsed is the fallback. For example, preset false and tooltip true gives Visible,
            // while both false leaves Collapsed.
            var visibility = Visibility.Collapsed;

            if (ShowTechnicColorPreset)
            {
                visibility = Visibility.Visible;
            }
            else if (ShowTechnicColorInToolTip)
            {
                visibility = Visibility.Visible;
            }


            // Property changes can fire before OnAttached, when there is no element yet;
            // OnAttached then applies the stored values.
            if (AssociatedObject != null)
            {
                AssociatedObject.Visibility = visibility;
            }
        }
    }
}
