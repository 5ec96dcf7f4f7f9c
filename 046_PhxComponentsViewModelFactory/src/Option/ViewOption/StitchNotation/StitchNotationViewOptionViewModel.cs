/*
 * Holds the view options of a stitch notation view: zoom, scroll or needle offset, floating window
 * size and state, last display container and three on/off flags. It moves them to and from XML
 * attributes. It derives straight from ViewOptionBaseViewModel, implements the abstract members
 * itself, and handles every attribute in Load and Save without a base call. Setters store a
 * changed value, raise Changed with the property name, mark the instance modified and raise
 * property change; Load writes the fields directly and raises nothing. UseValues copies another
 * instance through the setters, so each value that differs is reported.
 */
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.StitchNotation;

public class StitchNotationViewOptionViewModel : ViewOptionBaseViewModel, IStitchNotationViewOptionViewModel
{
    private readonly UiWeakEvent changedEvent = new();
    private Position<double> scrollViewerOrNeedlePositionOffset;
    /// <summary>
    /// Starts as Size.Empty. Save writes this as "Empty", and ParseToSize reads it back as
    /// Size.Empty.
    /// </summary>
    private System.Windows.Size initialFloatingSize = System.Windows.Size.Empty;

    /// <summary>
    /// Gets or sets the offset of ScrollViewerOrNeedlePosition.
    /// </summary>
    /// <value>
    /// The scroll viewer or needle position offset.
    /// </value>
    public override Position<double> ScrollViewerOrNeedlePositionOffset
    {
        get => scrollViewerOrNeedlePositionOffset;
        set
        {
            if (ScrollViewerOrNeedlePositionOffset != value)
            {
                scrollViewerOrNeedlePositionOffset = value;
                FireChangedEvent(StitchNotationViewOptionProperties.ScrollViewerOrNeedlePositionOffset);
                OnAutoPropertyChanged();
            }
        }
    }

    internal override ViewOptionType ViewOptionType
    {
        get => ViewOptionType.StitchNotationView;
    }
    private bool showNeedleAllocation;
    private bool showYarnCarrier;
    private bool showYarnCarrierColor;
    public bool ShowNeedleAllocation
    {
        get => showNeedleAllocation;
        set
        {
            if (ShowNeedleAllocation != value)
            {
                showNeedleAllocation = value;
                FireChangedEvent(StitchNotationViewOptionProperties.ShowNeedleAllocation);
                OnAutoPropertyChanged();
            }
        }
    }
    public bool ShowYarnCarrier
    {
        get => showYarnCarrier;
        set
        {
            if (ShowYarnCarrier != value)
            {
                showYarnCarrier = value;
                FireChangedEvent(StitchNotationViewOptionProperties.ShowYarnCarrier);
                OnAutoPropertyChanged();
            }
        }
    }
    public bool ShowYarnCarrierColor
    {
        get => showYarnCarrierColor;
        set
        {
            if (ShowYarnCarrierColor != value)
            {
                showYarnCarrierColor = value;
                FireChangedEvent(StitchNotationViewOptionProperties.ShowYarnCarrierColor);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Zoom starts at 0 until it is set or loaded.
    /// </summary>
    private double zoom;
    private bool openFloating;
    /// <summary>
    /// Null until set or loaded.
    /// </summary>
    private string lastDisplayContainer = null!;

    public override double Zoom
    {
        get => zoom;
        set
        {
            // Equals is used instead of !=, so setting NaN when Zoom already is NaN counts as no
            // change; with != a NaN would always compare as different and fire.
            if (!Zoom.Equals(value))
            {
                zoom = value;
                FireChangedEvent(StitchNotationViewOptionProperties.Zoom);
                OnAutoPropertyChanged();
            }
        }
    }

    public override System.Windows.Size InitialFloatingSize
    {
        get => initialFloatingSize;
        set
        {
            if (InitialFloatingSize != value)
            {
                initialFloatingSize = value;
                FireChangedEvent(StitchNotationViewOptionProperties.InitialFloatingSize);
                OnAutoPropertyChanged();
            }
        }
    }

    public override bool OpenFloating
    {
        get => openFloating;
        set
        {
            if (OpenFloating != value)
            {
                openFloating = value;
                FireChangedEvent(StitchNotationViewOptionProperties.OpenFloating);
                OnAutoPropertyChanged();
            }
        }
    }

    public override string LastDisplayContainer
    {
        // Returns null when nothing was set or loaded.
        get => lastDisplayContainer ?? null!;
        set
        {
            if (LastDisplayContainer != value)
            {
                lastDisplayContainer = value;
                FireChangedEvent(StitchNotationViewOptionProperties.LastDisplayContainer);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Occurs when a pattern viewoption has been changed.
    /// </summary>
    public event EventHandler<EventArgs<StitchNotationViewOptionProperties>> Changed
    {
        // No base event is hidden here; handlers go to changedEvent.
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
        var versionAttribute = node.Attribute("Version");
        var idAttribute = node.Attribute("Id");
        // Both Version and Id are required. If either is missing, no field is touched and false is
        // returned.
        if (versionAttribute is null || idAttribute is null)
        {
            return false;
        }

        // Id is taken before the version check, so an element with an unsupported version still
        // changes Id before false is returned. A malformed Id throws a FormatException out of
        // Load.
        Id = Guid.Parse(idAttribute.Value);
        if (versionAttribute.Value != "1")
        {
            return false;
        }

        foreach (var attribute in node.Attributes())
        {
            if (!string.IsNullOrEmpty(attribute.Value) && Enum.TryParse(attribute.Name.LocalName, out StitchNotationViewOptionProperties optionProperty))
            {
                switch (optionProperty)
                {
                    case StitchNotationViewOptionProperties.Zoom:
                        // Parsed with the invariant culture, matching the invariant text XElement
                        // writes, such as "1.5" or "1E-05". The TryParse result is ignored, so
                        // text that fails, such as "1,5", sets zoom to 0.
                        double.TryParse(attribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out zoom);
                        break;
                    case StitchNotationViewOptionProperties.ScrollViewerOrNeedlePositionOffset:
                        scrollViewerOrNeedlePositionOffset = Position<double>.Parse(attribute.Value);
                        break;
                    case StitchNotationViewOptionProperties.InitialFloatingSize:
                        // Reads back Save's culture-formatted size through ParseToSize; unparsable
                        // text gives Size.Empty.
                        initialFloatingSize = attribute.Value.ParseToSize();
                        break;
                    case StitchNotationViewOptionProperties.ShowNeedleAllocation:
                        showNeedleAllocation = Convert.ToBoolean(attribute.Value);
                        break;
                    case StitchNotationViewOptionProperties.ShowYarnCarrier:
                        showYarnCarrier = Convert.ToBoolean(attribute.Value);
                        break;
                    case StitchNotationViewOptionProperties.ShowYarnCarrierColor:
                        showYarnCarrierColor = Convert.ToBoolean(attribute.Value);
                        break;
                    case StitchNotationViewOptionProperties.SerializationId:
                        // An unparsable id moves on to the next attribute and keeps the
                        // SerializationId from the constructor or an earlier set.
                        if (!Guid.TryParse(attribute.Value, out Guid guid))
                        {
                            continue;
                        }
                        SerializationId = guid;
                        break;
                    case StitchNotationViewOptionProperties.OpenFloating:
                        openFloating = Convert.ToBoolean(attribute.Value);
                        break;
                    case StitchNotationViewOptionProperties.LastDisplayContainer:
                        // Taken as text without conversion.
                        lastDisplayContainer = attribute.Value;
                        break;
                }
            }
        }

        // Returns true once version and id are accepted, whatever the individual attributes
        // contained; there is no base load to call.
        return true;
    }

    /// <summary>
    /// Save the pattern Viewoptions to the XElement for the file
    /// </summary>
    /// <param name="targetElement">The target element.</param>
    /// <returns>the pattern element</returns>
    public override XElement Save(XElement targetElement)
    {
        targetElement.SetAttributeValue("Version", 1);
        // Id and SerializationId are written as Guid text, which Guid.Parse and Guid.TryParse in
        // Load read back.
        targetElement.SetAttributeValue("Id", Id);
        targetElement.SetAttributeValue("SerializationId", SerializationId);
        targetElement.SetAttributeValue("Zoom", Zoom);
        targetElement.SetAttributeValue("ScrollViewerOrNeedlePositionOffset", ScrollViewerOrNeedlePositionOffset.ToString());
        // Size.ToString uses the current culture's separators, for example "1,5;2,5" under a
        // decimal comma, which ParseToSize handles with its ';' fallback.
        targetElement.SetAttributeValue("InitialFloatingSize", InitialFloatingSize.ToString());
        targetElement.SetAttributeValue("OpenFloating", OpenFloating);
        // XElement removes the attribute when the value is null, so a null container is not saved
        // and Load leaves the field as it was.
        targetElement.SetAttributeValue("LastDisplayContainer", LastDisplayContainer);
        targetElement.SetAttributeValue("ShowNeedleAllocation", ShowNeedleAllocation);
        targetElement.SetAttributeValue("ShowYarnCarrier", ShowYarnCarrier);
        targetElement.SetAttributeValue("ShowYarnCarrierColor", ShowYarnCarrierColor);

        // Returns the same element; no base Save adds anything.
        return targetElement;
    }

    /// <summary>
    /// The three flags are set here. The base then copies size, offset, zoom, container and
    /// floating state through this class's overriding setters, so every differing value raises
    /// Changed and marks the instance modified.
    /// </summary>
    internal void UseValues(StitchNotationViewOptionViewModel source)
    {
        ShowNeedleAllocation = source.ShowNeedleAllocation;
        ShowYarnCarrier = source.ShowYarnCarrier;
        ShowYarnCarrierColor = source.ShowYarnCarrierColor;

        base.UseValues(source);
    }

    /// <summary>
    /// Handlers run before the modified flag is set; nothing here clears it.
    /// </summary>
    private void FireChangedEvent(StitchNotationViewOptionProperties property)
    {
        this.changedEvent.FireEvent(this, new EventArgs<StitchNotationViewOptionProperties>(property));
        SetModified(true);
    }
}
