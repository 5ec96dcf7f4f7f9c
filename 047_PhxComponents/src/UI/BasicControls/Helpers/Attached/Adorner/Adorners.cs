namespace Phx.Components.UI.BasicControls.Helpers.Attached.Adorner;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

/// <summary>
/// Adorners.
/// </summary>
public class Adorners
{
    /// <summary>
    /// The template property.
    /// </summary>
    public static readonly DependencyProperty TemplateProperty = DependencyProperty.RegisterAttached(
        "Template",
        typeof(ControlTemplate),
        typeof(Adorners),
        new PropertyMetadata(OnTemplateChanged));

    /// <summary>
    /// The is visible property.
    /// </summary>
    public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached(
        "IsVisible",
        typeof(bool),
        typeof(Adorners),
        new PropertyMetadata(OnIsVisibleChanged));

    /// <summary>
    /// Identifies the <see cref="TemplateParameterProperty" />.
    /// </summary>
    public static readonly DependencyProperty TemplateParameterProperty = DependencyProperty.RegisterAttached(
        "TemplateParameter",
        typeof(object),
        typeof(Adorners),
        new UIPropertyMetadata(null, OnTemplateParameterChanged));

    /// <summary>
    /// A dependency property for the Adorner's DataContext.
    /// </summary>
    public static readonly DependencyProperty ParameterProperty = DependencyProperty.RegisterAttached(
        "Parameter",
        typeof(object),
        typeof(Adorners),
        new UIPropertyMetadata(null));

    /// <summary>
    /// The internal adorner property.
    /// </summary>
    public static readonly DependencyProperty InternalAdornerProperty = DependencyProperty.RegisterAttached("InternalAdorner", typeof(ControlAdorner), typeof(Adorners));

    /// <summary>
    /// Gets the template parameter.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <returns>Object.</returns>
    public static object? GetTemplateParameter(DependencyObject obj) => obj.GetValue(TemplateParameterProperty);

    /// <summary>
    /// Sets the template parameter.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="value">The value.</param>
    public static void SetTemplateParameter(DependencyObject obj, object? value) => obj.SetValue(TemplateParameterProperty, value);

    /// <summary>
    /// Gets the parameter.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <returns>Object.</returns>
    public static object? GetParameter(DependencyObject obj) => obj.GetValue(ParameterProperty);

    /// <summary>
    /// Sets the parameter.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="value">The value.</param>
    public static void SetParameter(DependencyObject obj, object? value) => obj.SetValue(ParameterProperty, value);

    /// <summary>
    /// Sets the template.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="value">The value.</param>
    public static void SetTemplate(UIElement target, ControlTemplate value) => target.SetValue(TemplateProperty, value);

    /// <summary>
    /// Gets the template.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <returns>
    /// Control template.
    /// </returns>
    public static ControlTemplate? GetTemplate(UIElement target) => (ControlTemplate?)target.GetValue(TemplateProperty);

    /// <summary>
    /// Sets the is visible.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="value">The value.</param>
    public static void SetIsVisible(UIElement target, bool value) => target.SetValue(IsVisibleProperty, value);

    /// <summary>
    /// Gets the is visible.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <returns>
    /// The is visible.
    /// </returns>
    public static bool GetIsVisible(UIElement target) => (bool)target.GetValue(IsVisibleProperty);

    /// <summary>
    /// Sets the internal adorner.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="value">The value.</param>
    public static void SetInternalAdorner(DependencyObject target, ControlAdorner? value) => target.SetValue(InternalAdornerProperty, value);

    /// <summary>
    /// Gets the interanl adorner.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <returns>
    /// Control adorner.
    /// </returns>
    public static ControlAdorner? GetInteranlAdorner(DependencyObject target) => (ControlAdorner?)target.GetValue(InternalAdornerProperty);

    /// <summary>
    /// Called when the template is changed.
    /// </summary>
    /// <param name="d">The <see cref="DependencyObject"></see> that the property is attached to.</param>
    /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"></see> that contains the event data.</param>
    private static void OnTemplateChanged(DependencyObject? d, DependencyPropertyChangedEventArgs e)
    {
        // All three change handlers pass the current value of the other two properties, so the
        // adorner always reflects the full state.
        if (d is null)
        {
            return;
        }

        UpdateAdroner((UIElement)d, GetIsVisible((UIElement)d), (ControlTemplate?)e.NewValue, GetTemplateParameter(d));
    }

    /// <summary>
    /// Called when the is visible is changed.
    /// </summary>
    /// <param name="d">The <see cref="DependencyObject"></see> that the property is attached to.</param>
    /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"></see> that contains the event data.</param>
    private static void OnIsVisibleChanged(DependencyObject? d, DependencyPropertyChangedEventArgs e)
    {
        if (d is null)
        {
            return;
        }

        // ReSharper disable once SwitchStatementHandlesSomeKnownEnumValuesWithDefault
        switch (e.NewValue)
        {
            // Only a boolean value triggers an update; any other value, including null, is
            // ignored.
            case bool tempIsVisible:
                UpdateAdroner((UIElement)d, tempIsVisible, GetTemplate((UIElement)d), GetTemplateParameter(d));
                break;
        }
    }

    /// <summary>
    /// Called when the template parameter is changed.
    /// </summary>
    /// <param name="d">The <see cref="DependencyObject"></see> that the property is attached to.</param>
    /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"></see> that contains the event data.</param>
    private static void OnTemplateParameterChanged(DependencyObject? d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not null)
        {
            UpdateAdroner((UIElement)d, GetIsVisible((UIElement)d), GetTemplate((UIElement)d), e.NewValue);
        }
    }

    /// <summary>
    /// Updates the adroner.
    /// </summary>
    /// <param name="adorned">The adorned.</param>
    /// <param name="isVisible">The is visible.</param>
    /// <param name="controlTemplate">The control template.</param>
    /// <param name="parameter">The parameter for an adorner.</param>
    private static void UpdateAdroner(UIElement? adorned, bool isVisible, ControlTemplate? controlTemplate, object? parameter)
    {
        if (adorned is null)
        {
            return;
        }

        // There is no adorner layer until the element sits under an AdornerDecorator, for example
        // a window. A change made before then does nothing and is not retried.
        AdornerLayer? tempAdornerLayer = AdornerLayer.GetAdornerLayer(adorned);
        if (tempAdornerLayer is null)
        {
            return;
        }

        // The adorner created for an element is stored on it through InternalAdornerProperty, so
        // later changes reuse that adorner instead of stacking new ones.
        ControlAdorner? adorner = GetInteranlAdorner(adorned);
        if (adorner is null)
        {
            // An adorner is created only when a template is set and IsVisible is true. Otherwise
            // nothing is created, because there is nothing to show.
            if (controlTemplate is not null && isVisible)
            {
                // The child is made non-focusable so that keyboard focus stays on the adorned
                // element.
                ControlAdorner tempAdorner = new(adorned) { Child = new Control { Template = controlTemplate, Focusable = false } };
                tempAdornerLayer.Add(tempAdorner);
                // The parameter is set on the adorner itself, so the templated child can bind to
                // it through the visual tree.
                tempAdorner.SetValue(ParameterProperty, parameter);
                SetInternalAdorner(adorned, tempAdorner);
            }
        }
        else
        {
            adorner.SetValue(ParameterProperty, parameter);
            if (controlTemplate is not null && isVisible)
            {
                // Child is never null here, because this branch removes the adorner and clears the
                // stored reference whenever the child is cleared.
                adorner.Child!.Template = controlTemplate;
            }
            else
            {
                // The child is cleared first so that it is detached from the visual tree before
                // the adorner leaves the layer. Clearing the stored reference lets a later update
                // build a fresh adorner.
                adorner.Child = null;
                tempAdornerLayer.Remove(adorner);
                SetInternalAdorner(adorned, null);
            }
        }
    }
}
