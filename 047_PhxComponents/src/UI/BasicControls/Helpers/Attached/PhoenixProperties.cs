namespace Phx.Components.UI.BasicControls.Helpers.Attached;

using System.Windows;
using System.Windows.Media;

/// <summary>
/// Attached dependency properties, mostly used in styles.
/// </summary>
public static class PhoenixProperties
{
    /// <summary>
    /// Identifies the <see cref="CheckedSmallImageSourceProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CheckedSmallImageSourceProperty =
        DependencyProperty.RegisterAttached("CheckedSmallImageSource", typeof(ImageSource), typeof(PhoenixProperties), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="DefaultTextProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty DefaultTextProperty = DependencyProperty.RegisterAttached(
        "DefaultText", typeof(string), typeof(PhoenixProperties), new UIPropertyMetadata(string.Empty));

    /// <summary>
    /// Identifies the <see cref="HelpTopicProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HelpTopicProperty =
        DependencyProperty.RegisterAttached("HelpTopic", typeof(HelpTopicId), typeof(PhoenixProperties), new PropertyMetadata(HelpTopicId.NoValue));

    /// <summary>
    /// Identifies the <see cref="IconAreaHeightProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IconAreaHeightProperty =
        DependencyProperty.RegisterAttached("IconAreaHeight", typeof(double), typeof(PhoenixProperties), new PropertyMetadata(double.NaN));

    /// <summary>
    /// Identifies the <see cref="IconAreaWidthProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IconAreaWidthProperty =
        DependencyProperty.RegisterAttached("IconAreaWidth", typeof(double), typeof(PhoenixProperties), new PropertyMetadata(double.NaN));

    /// <summary>
    /// Identifies the <see cref="IconResourceProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IconResourceProperty = DependencyProperty.RegisterAttached(
        "IconResource", typeof(string), typeof(PhoenixProperties), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="IsComboBoxInPopupProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsComboBoxInPopupProperty = DependencyProperty.RegisterAttached(
        "IsComboBoxInPopup", typeof(bool), typeof(PhoenixProperties), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// Identifies the <see cref="IsDialogScrollViewerProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsDialogScrollViewerProperty =
        DependencyProperty.RegisterAttached("IsDialogScrollViewer", typeof(bool?), typeof(PhoenixProperties), new UIPropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="IsHeadlineProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsHeadlineProperty =
        DependencyProperty.RegisterAttached("IsHeadline", typeof(bool), typeof(PhoenixProperties), new FrameworkPropertyMetadata(false));

    /// <summary>
    /// Identifies the <see cref="IsMultiLineProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsMultiLineProperty =
        DependencyProperty.RegisterAttached("IsMultiLine", typeof(bool), typeof(PhoenixProperties), new PropertyMetadata(false));

    /// <summary>
    /// Identifies the <see cref="IsRibbonProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsRibbonProperty =
        DependencyProperty.RegisterAttached("IsRibbon", typeof(bool), typeof(PhoenixProperties), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// Identifies the <see cref="SelectedIconResourceProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectedIconResourceProperty =
        DependencyProperty.RegisterAttached("SelectedIconResource", typeof(string), typeof(PhoenixProperties), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="ShowAsPopupConfigProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ShowAsPopupConfigProperty =
        DependencyProperty.RegisterAttached("ShowAsPopupConfig", typeof(bool), typeof(PhoenixProperties), new PropertyMetadata(false));

    /// <summary>
    /// Identifies the <see cref="SmallButtonProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SmallButtonProperty =
        DependencyProperty.RegisterAttached("SmallButton", typeof(bool), typeof(PhoenixProperties), new FrameworkPropertyMetadata(false));

    /// <summary>
    /// Gets the value of the <see cref="CheckedSmallImageSourceProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object from which to retrieve the value of the <see cref="CheckedSmallImageSourceProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="CheckedSmallImageSourceProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static ImageSource? GetCheckedSmallImageSource(DependencyObject obj) => (ImageSource)obj.GetValue(CheckedSmallImageSourceProperty);

    /// <summary>
    /// Gets the value of the <see cref="DefaultTextProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object from which to retrieve the value of the <see cref="DefaultTextProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="DefaultTextProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static string GetDefaultText(DependencyObject obj) => (string)obj.GetValue(DefaultTextProperty);

    /// <summary>
    /// Gets the value of the <see cref="HelpTopicProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object from which to retrieve the value of the <see cref="HelpTopicProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="HelpTopicProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static HelpTopicId GetHelpTopic(DependencyObject obj) => (HelpTopicId)obj.GetValue(HelpTopicProperty);

    /// <summary>
    /// Gets the value of the <see cref="IconAreaHeightProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object from which to retrieve the value of the <see cref="IconAreaHeightProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="IconAreaHeightProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static double GetIconAreaHeight(DependencyObject obj) => (double)obj.GetValue(IconAreaHeightProperty);

    /// <summary>
    /// Gets the value of the <see cref="IconAreaWidthProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object from which to retrieve the value of the <see cref="IconAreaWidthProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="IconAreaWidthProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static double GetIconAreaWidth(DependencyObject obj) => (double)obj.GetValue(IconAreaWidthProperty);

    /// <summary>
    /// Gets the value of the <see cref="IconResourceProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="dp">The dependency object from which to retrieve the value of the <see cref="IconResourceProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="IconResourceProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static string? GetIconResource(DependencyObject dp) => (string)dp.GetValue(IconResourceProperty);

    /// <summary>
    /// Gets the value of the <see cref="IsComboBoxInPopupProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object from which to retrieve the value of the <see cref="IsComboBoxInPopupProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="IsComboBoxInPopupProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static bool GetIsComboBoxInPopup(DependencyObject obj) => (bool)obj.GetValue(IsComboBoxInPopupProperty);

    /// <summary>
    /// Gets the value of the <see cref="IsDialogScrollViewerProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object from which to retrieve the value of the <see cref="IsDialogScrollViewerProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="IsDialogScrollViewerProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static bool? GetIsDialogScrollViewer(DependencyObject obj) => (bool?)obj.GetValue(IsDialogScrollViewerProperty);

    /// <summary>
    /// Gets the value of the <see cref="IsHeadlineProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="dp">The dependency object from which to retrieve the value of the <see cref="IsHeadlineProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="IsHeadlineProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static bool GetIsHeadline(DependencyObject dp) => (bool)dp.GetValue(IsHeadlineProperty);

    /// <summary>
    /// Gets the value of the <see cref="IsMultiLineProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object from which to retrieve the value of the <see cref="IsMultiLineProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="IsMultiLineProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static bool GetIsMultiLine(DependencyObject obj) => (bool)obj.GetValue(IsMultiLineProperty);

    /// <summary>
    /// Gets the value of the <see cref="IsRibbonProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object from which to retrieve the value of the <see cref="IsRibbonProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="IsRibbonProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static bool GetIsRibbon(DependencyObject obj) => (bool)obj.GetValue(IsRibbonProperty);

    /// <summary>
    /// Gets the value of the <see cref="SelectedIconResourceProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="dp">The dependency object from which to retrieve the value of the <see cref="SelectedIconResourceProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="SelectedIconResourceProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static string GetSelectedIconResource(DependencyObject dp) => (string)dp.GetValue(SelectedIconResourceProperty);

    /// <summary>
    /// Gets the value of the <see cref="ShowAsPopupConfigProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object from which to retrieve the value of the <see cref="ShowAsPopupConfigProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="ShowAsPopupConfigProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static bool GetShowAsPopupConfig(DependencyObject obj) => (bool)obj.GetValue(ShowAsPopupConfigProperty);

    /// <summary>
    /// Gets the value of the <see cref="SmallButtonProperty"/> attached property for the specified dependency object.
    /// </summary>
    /// <param name="dp">The dependency object from which to retrieve the value of the <see cref="SmallButtonProperty"/> attached property.</param>
    /// <returns>
    /// The value of the <see cref="SmallButtonProperty"/> attached property for the specified dependency object.
    /// </returns>
    public static bool GetSmallButton(DependencyObject dp) => (bool)dp.GetValue(SmallButtonProperty);

    /// <summary>
    /// Sets the value of the <see cref="CheckedSmallImageSourceProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object on which to set the value of the <see cref="CheckedSmallImageSourceProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="CheckedSmallImageSourceProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetCheckedSmallImageSource(DependencyObject obj, ImageSource value) => obj.SetValue(CheckedSmallImageSourceProperty, value);

    /// <summary>
    /// Sets the value of the <see cref="DefaultTextProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object on which to set the value of the <see cref="DefaultTextProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="DefaultTextProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetDefaultText(DependencyObject obj, string value) => obj.SetValue(DefaultTextProperty, value);

    /// <summary>
    /// Sets the value of the <see cref="HelpTopicProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object on which to set the value of the <see cref="HelpTopicProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="HelpTopicProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetHelpTopic(DependencyObject obj, HelpTopicId value) => obj.SetValue(HelpTopicProperty, value);

    /// <summary>
    /// Sets the value of the <see cref="IconAreaHeightProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object on which to set the value of the <see cref="IconAreaHeightProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="IconAreaHeightProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetIconAreaHeight(DependencyObject obj, double value) => obj.SetValue(IconAreaHeightProperty, value);

    /// <summary>
    /// Sets the value of the <see cref="IconAreaWidthProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object on which to set the value of the <see cref="IconAreaWidthProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="IconAreaWidthProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetIconAreaWidth(DependencyObject obj, double value) => obj.SetValue(IconAreaWidthProperty, value);

    /// <summary>
    /// Sets the value of the <see cref="IconResourceProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="dp">The dependency object on which to set the value of the <see cref="IconResourceProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="IconResourceProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetIconResource(DependencyObject dp, string value) => dp.SetValue(IconResourceProperty, value);

    /// <summary>
    /// Sets the value of the <see cref="IsComboBoxInPopupProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object on which to set the value of the <see cref="IsComboBoxInPopupProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="IsComboBoxInPopupProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetIsComboBoxInPopup(DependencyObject obj, bool value) => obj.SetValue(IsComboBoxInPopupProperty, value);

    /// <summary>
    /// Sets the value of the <see cref="IsDialogScrollViewerProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object on which to set the value of the <see cref="IsDialogScrollViewerProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="IsDialogScrollViewerProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetIsDialogScrollViewer(DependencyObject obj, bool? value) => obj.SetValue(IsDialogScrollViewerProperty, value);

    /// <summary>
    /// Sets the value of the <see cref="IsHeadlineProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="dp">The dependency object on which to set the value of the <see cref="IsHeadlineProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="IsHeadlineProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetIsHeadline(DependencyObject dp, bool value) => dp.SetValue(IsHeadlineProperty, value);

    /// <summary>
    /// Sets the value of the <see cref="IsMultiLineProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object on which to set the value of the <see cref="IsMultiLineProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="IsMultiLineProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetIsMultiLine(DependencyObject obj, bool value) => obj.SetValue(IsMultiLineProperty, value);

    /// <summary>
    /// Sets the value of the <see cref="IsRibbonProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object on which to set the value of the <see cref="IsRibbonProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="IsRibbonProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetIsRibbon(DependencyObject obj, bool value) => obj.SetValue(IsRibbonProperty, value);

    /// <summary>
    /// Sets the value of the <see cref="SelectedIconResourceProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="dp">The dependency object on which to set the value of the <see cref="SelectedIconResourceProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="SelectedIconResourceProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetSelectedIconResource(DependencyObject dp, string value) => dp.SetValue(SelectedIconResourceProperty, value);

    /// <summary>
    /// Sets the value of the <see cref="ShowAsPopupConfigProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="obj">The dependency object on which to set the value of the <see cref="ShowAsPopupConfigProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="ShowAsPopupConfigProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetShowAsPopupConfig(DependencyObject obj, bool value) => obj.SetValue(ShowAsPopupConfigProperty, value);

    /// <summary>
    /// Sets the value of the <see cref="SmallButtonProperty"/> attached property on the specified dependency object.
    /// </summary>
    /// <param name="dp">The dependency object on which to set the value of the <see cref="SmallButtonProperty"/> attached property.</param>
    /// <param name="value">The value that is to be set on the <see cref="SmallButtonProperty"/> attached property for the specified dependency object.</param>
    /// <returns>
    /// No value is returned.
    /// </returns>
    public static void SetSmallButton(DependencyObject dp, bool value) => dp.SetValue(SmallButtonProperty, value);
}
