/*
 * Code-behind for a pan pad user control that stores four directional commands, one inner command,
 * a tooltip string for each and an inner-button visibility flag, all as dependency properties.
 * None has a change callback and no method here reads them, so the code-behind only holds values
 * for XAML and bindings to use.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI.BasicControls.Controls;

/// <summary>Interaction logic for PanPadInnerUserControl.xaml</summary>
public partial class PanPadInnerUserControl : UserControl
{
    #region DP

    /// <summary>
    /// Command for the left direction; it is null by default, as are the other four commands.
    /// </summary>
    public static readonly DependencyProperty LeftCommandProperty =
        DependencyProperty.Register("LeftCommand", typeof(ICommand), typeof(PanPadInnerUserControl), new PropertyMetadata(null));

    public static readonly DependencyProperty UpCommandProperty =
        DependencyProperty.Register("UpCommand", typeof(ICommand), typeof(PanPadInnerUserControl), new PropertyMetadata(null));

    public static readonly DependencyProperty RightCommandProperty =
        DependencyProperty.Register("RightCommand", typeof(ICommand), typeof(PanPadInnerUserControl), new PropertyMetadata(null));

    public static readonly DependencyProperty DownCommandProperty =
        DependencyProperty.Register("DownCommand", typeof(ICommand), typeof(PanPadInnerUserControl), new PropertyMetadata(null));

    /// <summary>
    /// Command for the inner button; it shares a name with IsInnerButtonVisible, but nothing in
    /// this class links the two.
    /// </summary>
    public static readonly DependencyProperty InnerCommandProperty =
        DependencyProperty.Register("InnerCommand", typeof(ICommand), typeof(PanPadInnerUserControl), new PropertyMetadata(null));

    /// <summary>
    /// Defaults to true, so the flag is on unless a caller turns it off; the default must stay a
    /// bool, since the wrapper unboxes it with a direct cast.
    /// </summary>
    public static readonly DependencyProperty IsInnerButtonVisibleProperty =
        DependencyProperty.Register("IsInnerButtonVisible", typeof(bool), typeof(PanPadInnerUserControl), new PropertyMetadata(true));

    /// <summary>
    /// Tooltip text for the left command; all five tooltip properties default to null.
    /// </summary>
    public static readonly DependencyProperty LeftCommandToolTipProperty =
        DependencyProperty.Register("LeftCommandToolTip", typeof(string), typeof(PanPadInnerUserControl), new PropertyMetadata(null));

    public static readonly DependencyProperty UpCommandToolTipProperty =
        DependencyProperty.Register("UpCommandToolTip", typeof(string), typeof(PanPadInnerUserControl), new PropertyMetadata(null));

    public static readonly DependencyProperty RightCommandToolTipProperty =
        DependencyProperty.Register("RightCommandToolTip", typeof(string), typeof(PanPadInnerUserControl), new PropertyMetadata(null));

    public static readonly DependencyProperty DownCommandToolTipProperty =
        DependencyProperty.Register("DownCommandToolTip", typeof(string), typeof(PanPadInnerUserControl), new PropertyMetadata(null));

    /// <summary>
    /// Tooltip for the inner command; like the others it has no callback, so changing it triggers
    /// nothing in this class.
    /// </summary>
    public static readonly DependencyProperty InnerCommandToolTipProperty =
        DependencyProperty.Register("InnerCommandToolTip", typeof(string), typeof(PanPadInnerUserControl), new PropertyMetadata(null));
    #endregion

    #region ctor ...

    /// <summary>
    /// InitializeComponent loads the XAML part of this partial class; the dependency properties
    /// already carry their registered defaults before it runs.
    /// </summary>
    public PanPadInnerUserControl()
    {
        InitializeComponent();
    }
    #endregion

    #region properties

    /// <summary>
    /// The wrappers only forward to GetValue and SetValue, because XAML and bindings set dependency
    /// properties without calling them, so any logic added to a setter would be skipped.
    /// </summary>
    public ICommand DownCommand
    {
        get => (ICommand)GetValue(DownCommandProperty);
        set => SetValue(DownCommandProperty, value);
    }

    public string DownCommandToolTip
    {
        get => (string)GetValue(DownCommandToolTipProperty);
        set => SetValue(DownCommandToolTipProperty, value);
    }

    public ICommand InnerCommand
    {
        get => (ICommand)GetValue(InnerCommandProperty);
        set => SetValue(InnerCommandProperty, value);
    }

    public string InnerCommandToolTip
    {
        get => (string)GetValue(InnerCommandToolTipProperty);
        set => SetValue(InnerCommandToolTipProperty, value);
    }

    public bool IsInnerButtonVisible
    {
        get => (bool)GetValue(IsInnerButtonVisibleProperty);
        set => SetValue(IsInnerButtonVisibleProperty, value);
    }

    public ICommand LeftCommand
    {
        get => (ICommand)GetValue(LeftCommandProperty);
        set => SetValue(LeftCommandProperty, value);
    }

    public string LeftCommandToolTip
    {
        get => (string)GetValue(LeftCommandToolTipProperty);
        set => SetValue(LeftCommandToolTipProperty, value);
    }

    public ICommand RightCommand
    {
        get => (ICommand)GetValue(RightCommandProperty);
        set => SetValue(RightCommandProperty, value);
    }

    public string RightCommandToolTip
    {
        get => (string)GetValue(RightCommandToolTipProperty);
        set => SetValue(RightCommandToolTipProperty, value);
    }

    public ICommand UpCommand
    {
        get => (ICommand)GetValue(UpCommandProperty);
        set => SetValue(UpCommandProperty, value);
    }

    public string UpCommandToolTip
    {
        get => (string)GetValue(UpCommandToolTipProperty);
        set => SetValue(UpCommandToolTipProperty, value);
    }
    #endregion

    #region fields ...

    #endregion

    #region methods ...

    #endregion

    #region internal methods ...

    #endregion

    #region event handlers

    #endregion
}
