/*
 * Holds seven on/off display flags for a grading shape view, on top of the shape options it
 * inherits, and moves them to and from XML attributes. Each setter that gets a new value stores
 * it, raises the typed Changed notification, marks the instance modified and raises property
 * change. Load writes the fields directly, so reading a file raises nothing and leaves the
 * modified flag alone. Load and Save first handle this class's attributes and then hand the same
 * element to the base class. The base's own change notifications are rerouted into this class's
 * Changed event by matching enum member names.
 */
using Phx.Components.Data;
using Phx.Components.Infrastructure;


using System;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Shape;

public class GradingShapeViewOptionViewModel : ShapeViewOptionViewModel, IGradingShapeViewOptionViewModel
{
    /// <summary>
    /// Holds the handlers registered through Changed; FireChangedEvent invokes them.
    /// </summary>
    private readonly UiWeakEvent changedEvent = new();

    /// <summary>
    /// Backing fields for the flags. They start false and Load writes them directly.
    /// </summary>
    private bool showAllSizes;
    private bool showGradingDimension;
    private bool showGradingDimensionCorrectionValue;
    private bool showGradingDimensionMasters;
    private bool showMixedItemBorderAlways;
    private bool showMixedItemHeaderAlways;
    private bool showSteppingInfo;

    /// <summary>
    /// Every flag setter follows this pattern: an unchanged value does nothing; otherwise the field
    /// is stored before the event fires, so handlers read the new value.
    /// </summary>
    public bool ShowAllSizes
    {
        get => showAllSizes;
        set
        {
            if (ShowAllSizes != value)
            {
                showAllSizes = value;
                FireChangedEvent(GradingShapeViewOptionProperties.ShowAllSizes);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool ShowGradingDimension
    {
        get => showGradingDimension;
        set
        {
            if (ShowGradingDimension != value)
            {
                showGradingDimension = value;
                FireChangedEvent(GradingShapeViewOptionProperties.ShowGradingDimension);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool ShowGradingDimensionCorrectionValue
    {
        get => showGradingDimensionCorrectionValue;
        set
        {
            if (ShowGradingDimensionCorrectionValue != value)
            {
                showGradingDimensionCorrectionValue = value;
                FireChangedEvent(GradingShapeViewOptionProperties.ShowGradingDimensionCorrectionValue);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool ShowGradingDimensionMasters
    {
        get => showGradingDimensionMasters;
        set
        {
            if (ShowGradingDimensionMasters != value)
            {
                showGradingDimensionMasters = value;
                FireChangedEvent(GradingShapeViewOptionProperties.ShowGradingDimensionMasters);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool ShowMixedItemBorderAlways
    {
        get => showMixedItemBorderAlways;
        set
        {
            if (ShowMixedItemBorderAlways != value)
            {
                showMixedItemBorderAlways = value;
                FireChangedEvent(GradingShapeViewOptionProperties.ShowMixedItemBorderAlways);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool ShowMixedItemHeaderAlways
    {
        get => showMixedItemHeaderAlways;
        set
        {
            if (ShowMixedItemHeaderAlways != value)
            {
                showMixedItemHeaderAlways = value;
                FireChangedEvent(GradingShapeViewOptionProperties.ShowMixedItemHeaderAlways);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool ShowSteppingInfo
    {
        get => showSteppingInfo;
        set
        {
            if (ShowSteppingInfo != value)
            {
                showSteppingInfo = value;
                FireChangedEvent(GradingShapeViewOptionProperties.ShowSteppingInfo);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Occurs when a pattern viewoption has been changed.
    /// </summary>
    public new event EventHandler<EventArgs<GradingShapeViewOptionProperties>> Changed
    {
        // Handlers are kept in changedEvent. This declaration hides the base class's Changed
        // event, and its handlers receive the grading-specific property names.
        add
        {
            changedEvent.Add(value);
        }
        remove
        {
            changedEvent.Remove(value);
        }
    }

    /// <summary>
    /// Loads the Viewoptions of a pattern.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <returns>true if Viewoptions could be loaded otherwise false if version is not supportet.</returns>
    public override bool Load(XElement node)
    {
        // Version is checked first. Without it, nothing is read and the base options are not
        // loaded either.
        var versionAttribute = node.Attribute("Version");
        if (versionAttribute is not null)
        {
            // Version is compared as text, so only the exact value "1", as Save writes it, is
            // accepted.
            if (versionAttribute.Value == "1")
            {
                foreach (var attribute in node.Attributes())
                {
                    // Attributes are skipped when their value is empty or their name is not a
                    // GradingShapeViewOptionProperties member, so the base class's attributes pass
                    // through untouched here.
                    if (!string.IsNullOrEmpty(attribute.Value) && Enum.TryParse(attribute.Name.LocalName, out GradingShapeViewOptionProperties optionProperty))
                    {
                        switch (optionProperty)
                        {
                            case GradingShapeViewOptionProperties.ShowAllSizes:
                                // Convert.ToBoolean accepts "true" and "false" in any letter case,
                                // which matches what Save writes; any other text throws a
                                // FormatException out of Load.
                                showAllSizes = Convert.ToBoolean(attribute.Value);
                                break;
                            case GradingShapeViewOptionProperties.ShowGradingDimension:
                                showGradingDimension = Convert.ToBoolean(attribute.Value);
                                break;
                            case GradingShapeViewOptionProperties.ShowGradingDimensionCorrectionValue:
                                showGradingDimensionCorrectionValue = Convert.ToBoolean(attribute.Value);
                                break;
                            case GradingShapeViewOptionProperties.ShowGradingDimensionMasters:
                                showGradingDimensionMasters = Convert.ToBoolean(attribute.Value);
                                break;
                            case GradingShapeViewOptionProperties.ShowMixedItemBorderAlways:
                                showMixedItemBorderAlways = Convert.ToBoolean(attribute.Value);
                                break;
                            case GradingShapeViewOptionProperties.ShowMixedItemHeaderAlways:
                                showMixedItemHeaderAlways = Convert.ToBoolean(attribute.Value);
                                break;
                            case GradingShapeViewOptionProperties.ShowSteppingInfo:
                                showSteppingInfo = Convert.ToBoolean(attribute.Value);
                                break;
                        }
                    }
                }

            }
            else
            {
                // An unsupported version returns false without reading the base options.
                return false;
            }

            // The base load's result becomes the result for the whole element.
            return base.Load(node);
        }

        return false;
    }

    internal override ViewOptionType ViewOptionType
    {
        get => ViewOptionType.GradingShapeView;
    }

    /// <summary>
    /// Looks up the base member's name in the grading enum. Enum.Parse throws when there is no
    /// exact match, so every ShapeViewOptionProperties member the base fires must also exist in
    /// GradingShapeViewOptionProperties.
    /// </summary>
    protected override void FireChangedEvent(ShapeViewOptionProperties property)
    {
        FireChangedEvent((GradingShapeViewOptionProperties)Enum.Parse(typeof(GradingShapeViewOptionProperties), property.ToString()));
    }

    private void FireChangedEvent(GradingShapeViewOptionProperties property)
    {
        // Handlers run before the modified flag is set.
        this.changedEvent.FireEvent(this, new EventArgs<GradingShapeViewOptionProperties>(property));
        SetModified(true);
    }

    /// <summary>
    /// Save the pattern Viewoptions to the XElement for the file
    /// </summary>
    /// <param name="targetElement">The target element.</param>
    /// <returns>the pattern element</returns>
    public override XElement Save(XElement targetElement)
    {
        // XElement writes the booleans as "true" or "false" and the version as "1", which is
        // exactly what Load expects.
        targetElement.SetAttributeValue("Version", 1);
        targetElement.SetAttributeValue("ShowAllSizes", ShowAllSizes);
        targetElement.SetAttributeValue("ShowGradingDimension", ShowGradingDimension);
        targetElement.SetAttributeValue("ShowGradingDimensionCorrectionValue", ShowGradingDimensionCorrectionValue);
        targetElement.SetAttributeValue("ShowGradingDimensionMasters", ShowGradingDimensionMasters);
        targetElement.SetAttributeValue("ShowMixedItemBorderAlways", ShowMixedItemBorderAlways);
        targetElement.SetAttributeValue("ShowMixedItemHeaderAlways", ShowMixedItemHeaderAlways);
        targetElement.SetAttributeValue("ShowSteppingInfo", ShowSteppingInfo);

        // The base class adds its own attributes to the same element, and its return value is
        // passed on.
        return base.Save(targetElement);
    }

    internal void UseValues(GradingShapeViewOptionViewModel source)
    {
        // Copies go through the setters. Each flag that actually differs raises Changed and marks
        // this instance modified; equal values raise nothing.
        ShowAllSizes = source.ShowAllSizes;
        ShowGradingDimension = source.ShowGradingDimension;
        ShowGradingDimensionCorrectionValue = source.ShowGradingDimensionCorrectionValue;
        ShowGradingDimensionMasters = source.ShowGradingDimensionMasters;
        ShowMixedItemBorderAlways = source.ShowMixedItemBorderAlways;
        ShowMixedItemHeaderAlways = source.ShowMixedItemHeaderAlways;
        ShowSteppingInfo = source.ShowSteppingInfo;

        // The inherited shape options are copied last.
        base.UseValues(source);
    }
}
