/*
 * An items control that lays out its items in a ColorWrapPanel unless another items panel is set.
 * It wraps each item that is not already a ColorItemControl in a new ColorItemControl container.
 * Each time a template is applied, it stores the ContentPresenter named PART_Details from the
 * template in DetailsPresenter.
 */
namespace Phx.Components.UI.VmControls.Common.NewColorSelection;

using System.Windows;
using System.Windows.Controls;

public class ColorItemsControl : ItemsControl
{
    public static readonly DependencyProperty DetailsTemplateProperty =
        DependencyProperty.Register(
            nameof(DetailsTemplate),
            typeof(DataTemplate),
            typeof(ColorItemsControl),
            new FrameworkPropertyMetadata(null));

    static ColorItemsControl()
    {
        // Override the default item panel template
        ItemsPanelTemplate newPanelTemplate = new ItemsPanelTemplate(
            new FrameworkElementFactory(typeof(ColorWrapPanel)));

        // Sealing makes the template read-only, so one instance can serve as the shared default
        // panel for every ColorItemsControl.
        newPanelTemplate.Seal();

        // This only changes the default for this type, and an ItemsPanel set on an instance still
        // takes precedence.
        ItemsPanelProperty.OverrideMetadata(
            typeof(ColorItemsControl),
            new FrameworkPropertyMetadata(newPanelTemplate));
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
        return new ColorItemControl();
    }

    /// <summary>
    /// An item that is already a ColorItemControl is used as its own container; any other item gets
    /// a container from GetContainerForItemOverride.
    /// </summary>
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        return item is ColorItemControl;
    }

    /// <summary>
    /// Values of the <see cref="DetailsTemplateProperty"/> dependency property.
    /// </summary>
    public DataTemplate DetailsTemplate
    {
        get { return (DataTemplate)this.GetValue(DetailsTemplateProperty); }
        set { this.SetValue(DetailsTemplateProperty, value); }
    }

    /// <summary>
    /// This runs again whenever the template is replaced, so DetailsPresenter always refers to the
    /// presenter in the current template.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Find the details presenter
        this.DetailsPresenter = Phx.Components.UI.BasicControls.Helpers.VisualHelperClass.FindChild<ContentPresenter>(this, "PART_Details", null);
    }

    /// <summary>
    /// Gets the details presenter.
    /// </summary>
    /// <value>The details presenter.</value>
    public ContentPresenter DetailsPresenter { get; set; }
}
