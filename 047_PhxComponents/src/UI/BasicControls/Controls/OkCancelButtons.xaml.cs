/*
 * Code-behind for a Grid-based OK/Cancel button pair that exposes texts, commands, a slim flag and
 * three GridLength layout values as dependency properties. Changes to OkButtonCommand or IsSlim
 * run one static callback into UpdateButtonWidth. That method sets the OK width from both the
 * command and the slim state, and sets the shared button width and the outer spacing from IsSlim
 * alone. CancelButtonCommand and both texts have no callback, so they never change the layout
 * values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI.BasicControls.Controls;

/// <summary>Interaction logic for OkCancelButtons.xaml</summary>
public partial class OkCancelButtons : Grid
{
    #region DP
    public static readonly DependencyProperty OkButtonTextProperty =
    DependencyProperty.Register("OkButtonText", typeof(string), typeof(OkCancelButtons), new PropertyMetadata(null));

    public static readonly DependencyProperty CancelButtonTextProperty =
        DependencyProperty.Register("CancelButtonText", typeof(string), typeof(OkCancelButtons), new PropertyMetadata(null));

    public static readonly DependencyProperty OkButtonCommandProperty =
        DependencyProperty.Register("OkButtonCommand", typeof(ICommand), typeof(OkCancelButtons),
            new PropertyMetadata(null, (dependencyObject, e) => OnWidthDependencyPropertyChanged(dependencyObject, e)));

    /// <summary>
    /// No change callback: a null cancel command leaves every width unchanged, unlike a null OK
    /// command.
    /// </summary>
    public static readonly DependencyProperty CancelButtonCommandProperty =
        DependencyProperty.Register("CancelButtonCommand", typeof(ICommand), typeof(OkCancelButtons), new PropertyMetadata(null));

    public static readonly DependencyProperty IsSlimProperty =
       DependencyProperty.Register("IsSlim", typeof(bool), typeof(OkCancelButtons),
           new PropertyMetadata(false, (dependencyObject, e) => OnWidthDependencyPropertyChanged(dependencyObject, e)));

    /// <summary>
    /// Set from IsSlim alone, 88 when slim and 158 otherwise, whether or not any command is
    /// present.
    /// </summary>
    public static readonly DependencyProperty CommandButtonWidthProperty =
        DependencyProperty.Register("CommandButtonWidth", typeof(GridLength), typeof(OkCancelButtons), new PropertyMetadata(new GridLength(158)));

    /// <summary>
    /// Drops to 0 when OkButtonCommand is null, so this is the only width that reflects whether the
    /// OK command is present.
    /// </summary>
    public static readonly DependencyProperty OkCommandButtonWidthProperty =
        DependencyProperty.Register("OkCommandButtonWidth", typeof(GridLength), typeof(OkCancelButtons), new PropertyMetadata(new GridLength(158)));

    /// <summary>
    /// Outer spacing, 60 by default and 20 when slim.
    /// </summary>
    public static readonly DependencyProperty CommandButtonOuterDistanceProperty =
        DependencyProperty.Register("CommandButtonOuterDistance", typeof(GridLength), typeof(OkCancelButtons), new PropertyMetadata(new GridLength(60)));
    #endregion

    #region ctor ...
    public OkCancelButtons()
    {
        // Assigned before InitializeComponent, so a VerticalAlignment set on the root in the XAML
        // overrides it.
        VerticalAlignment = VerticalAlignment.Bottom;
        InitializeComponent();
    }
    #endregion

    #region properties

    public ICommand CancelButtonCommand
    {
        get => (ICommand)GetValue(CancelButtonCommandProperty);
        set => SetValue(CancelButtonCommandProperty, value);
    }

    public string CancelButtonText
    {
        get => (string)GetValue(CancelButtonTextProperty);
        set => SetValue(CancelButtonTextProperty, value);
    }

    public GridLength CommandButtonOuterDistance
    {
        get => (GridLength)GetValue(CommandButtonOuterDistanceProperty);
        set => SetValue(CommandButtonOuterDistanceProperty, value);
    }

    public GridLength CommandButtonWidth
    {
        get => (GridLength)GetValue(CommandButtonWidthProperty);
        set => SetValue(CommandButtonWidthProperty, value);
    }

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
    #endregion

    #region fields ...
    #endregion

    #region methods ...
    #endregion

    #region internal methods ...

    /// <summary>
    /// Static because it is passed in the property metadata at registration; the sender is cast
    /// back to this control before updating, and other types are ignored.
    /// </summary>
    private static void OnWidthDependencyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is OkCancelButtons okCancelButtons)
            okCancelButtons.UpdateButtonWidth();
    }

    /// <summary>
    /// Every run rewrites all three layout values, so a value set directly on any of them lasts
    /// only until the next OkButtonCommand or IsSlim change.
    /// </summary>
    private void UpdateButtonWidth()
    {
        if (OkButtonCommand != null)
            OkCommandButtonWidth = IsSlim ? new GridLength(88) : new GridLength(158);
        else
            OkCommandButtonWidth = new GridLength(0);

        // Example: with IsSlim true and a command set, the OK width is 88, the shared width 88 and
        // the outer distance 20. With IsSlim false and no command, the OK width is 0, the shared
        // width 158 and the outer distance 60.
        if (IsSlim)
        {
            CommandButtonOuterDistance = new GridLength(20);
            CommandButtonWidth = new GridLength(88);
        }
        else
        {
            CommandButtonOuterDistance = new GridLength(60);
            CommandButtonWidth = new GridLength(158);
        }
    }
    #endregion

    #region event handlers

    #endregion
}
