/*
 * Code-behind for a second user control that declares the same two bindable properties as the
 * non-ribbon density selector: a double width that defaults to 0.0 and a bool flag that defaults
 * to false. Both are registered with this control type as owner, so the two controls keep separate
 * metadata. The constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.StitchDensitySelector;

public partial class StitchDensitySelectorControl4Ribbon : UserControl
{
    /// <summary>
    /// The owner type passed here is this control. Registering with the other selector's type would
    /// clash with that control's own registration of the same name.
    /// </summary>
    public static readonly DependencyProperty CoDependentStitchDensityWidthProperty = DependencyProperty.Register(
                    nameof(CoDependentStitchDensityWidth), typeof(double), typeof(StitchDensitySelectorControl4Ribbon), new PropertyMetadata(0.0));

    public static readonly DependencyProperty IsStitchDensityWidthCoDependentProperty = DependencyProperty.Register(
                    nameof(IsStitchDensityWidthCoDependent), typeof(bool), typeof(StitchDensitySelectorControl4Ribbon), new PropertyMetadata(false));

    public StitchDensitySelectorControl4Ribbon()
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
