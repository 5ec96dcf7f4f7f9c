/*
 * Code-behind for a Grid-based OK button control that exposes its text, command, slim flag and two
 * layout sizes as dependency properties, so they can be set from XAML or bindings. Changing
 * OkButtonCommand or IsSlim goes through one static callback into UpdateButtonWidth. That method
 * rewrites OkCommandButtonWidth to 0 without a command, 88 when slim and 158 otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI.BasicControls.Controls;

/// <summary>Interaction logic for OkButton.xaml</summary>
public partial class OkButton : Grid
{
    #region DP

    /// <summary>
    /// Button text, null by default; it has no change callback, so setting it never touches the
    /// width logic.
    /// </summary>
    public static readonly DependencyProperty OkButtonTextProperty =
        DependencyProperty.Register("OkButtonText", typeof(string), typeof(OkButton), new PropertyMetadata(null));

    /// <summary>
    /// Its change callback, shared with IsSlim, recomputes the button width; assigning null
    /// collapses the width to 0.
    /// </summary>
    public static readonly DependencyProperty OkButtonCommandProperty =
        DependencyProperty.Register("OkButtonCommand", typeof(ICommand), typeof(OkButton),
            new PropertyMetadata(null, (dependencyObject, e) => OnWidthDependencyPropertyChanged(dependencyObject, e)));

    /// <summary>
    /// The callback runs only on an actual change, so setting false while the value is already
    /// false recomputes nothing.
    /// </summary>
    public static readonly DependencyProperty IsSlimProperty =
        DependencyProperty.Register("IsSlim", typeof(bool), typeof(OkButton),
            new PropertyMetadata(false, (dependencyObject, e) => OnWidthDependencyPropertyChanged(dependencyObject, e)));

    /// <summary>
    /// Defaults to 158, the same as the non-slim width. A value set directly is replaced the next
    /// time the command or IsSlim changes, and until one of them changes the default stays even
    /// while no command is set.
    /// </summary>
    public static readonly DependencyProperty OkCommandButtonWidthProperty =
        DependencyProperty.Register("OkCommandButtonWidth", typeof(GridLength), typeof(OkButton), new PropertyMetadata(new GridLength(158)));

    /// <summary>
    /// Fixed at 10 by default; no method here changes it.
    /// </summary>
    public static readonly DependencyProperty CommandButtonRightMarginProperty =
        DependencyProperty.Register("CommandButtonRightMargin", typeof(GridLength), typeof(OkButton), new PropertyMetadata(new GridLength(10)));
    #endregion

    #region ctor ...

    public OkButton()
    {
        // Set before InitializeComponent, so a VerticalAlignment given on the root in the
        // control's XAML is applied later and takes precedence.
        VerticalAlignment = VerticalAlignment.Bottom;
        InitializeComponent();
    }
    #endregion

    #region properties

    public bool IsSlim
    {
        get => (bool)GetValue(IsSlimProperty);
        set => SetValue(IsSlimProperty, value);
    }

    public ICommand OkButtonCommand
    {
        get => (ICommand)GetValue(OkButtonCommandProperty);
        set => SetValue(OkButtonCommandProperty, value);
    }

    public string OkButtonText
    {
        get => (string)GetValue(OkButtonTextProperty);
        set => SetValue(OkButtonTextProperty, value);
    }

    public GridLength OkCommandButtonWidth
    {
        get => (GridLength)GetValue(OkCommandButtonWidthProperty);
        set => SetValue(OkCommandButtonWidthProperty, value);
    }

    public GridLength CommandButtonRightMargin
    {
        get => (GridLength)GetValue(CommandButtonRightMarginProperty);
        set => SetValue(CommandButtonRightMarginProperty, value);
    }
    #endregion

    #region fields ...
    #endregion

    #region methods ...
    #endregion

    #region internal methods ...

    /// <summary>
    /// Must be static because property change callbacks are registered once per type; the sender is
    /// cast back to this control, and any other type is ignored.
    /// </summary>
    private static void OnWidthDependencyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is OkButton okButtonControl)
            okButtonControl.UpdateButtonWidth();
    }

    /// <summary>
    /// Example: with a command bound and IsSlim true the width becomes 88, switching IsSlim to
    /// false gives 158, and clearing the command gives 0 whatever IsSlim is.
    /// </summary>
    private void UpdateButtonWidth()
    {
        if (OkButtonCommand != null)
            OkCommandButtonWidth = IsSlim ? new GridLength(88) : new GridLength(158);
        else
            OkCommandButtonWidth = new GridLength(0);
    }
    #endregion

    #region event handlers

    #endregion
}
