/*
 * Code-behind for a WPF user control that registers two dependency properties for markup to bind:
 * a double width that defaults to 0.0 and a bool flag that defaults to false. The constructor only
 * loads the control's XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.StitchDensitySelector
{
    public partial class StitchDensitySelectorControl : UserControl
    {
        /// <summary>
        /// The getter below casts with (double), so any value stored here must be a double; the
        /// default in PropertyMetadata is written 0.0 for the same reason.
        /// </summary>
        public static readonly DependencyProperty CoDependentStitchDensityWidthProperty = DependencyProperty.Register(
                        nameof(CoDependentStitchDensityWidth), typeof(double), typeof(StitchDensitySelectorControl), new PropertyMetadata(0.0));

        public static readonly DependencyProperty IsStitchDensityWidthCoDependentProperty = DependencyProperty.Register(
                        nameof(IsStitchDensityWidthCoDependent), typeof(bool), typeof(StitchDensitySelectorControl), new PropertyMetadata(false));

        public StitchDensitySelectorControl()
        {
            InitializeComponent();
        }

        public double CoDependentStitchDensityWidth
        {
            get { return (double)GetValue(CoDependentStitchDensityWidthProperty); }
            set { SetValue(CoDependentStitchDensityWidthProperty, value); }
        }

        public bool IsStitchDensityWidthCoDependent
        {
            get { return (bool)GetValue(IsStitchDensityWidthCoDependentProperty); }
            set { SetValue(IsStitchDensityWidthCoDependentProperty, value); }
        }
    }
}
