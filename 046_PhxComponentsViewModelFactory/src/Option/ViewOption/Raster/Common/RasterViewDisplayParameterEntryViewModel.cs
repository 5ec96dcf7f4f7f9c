/*
 * Holds one raster view display entry, with XML save and load: a background mode, a foreground
 * mode, an optional middle-horizontal data kind, a user-defined flag and a Guid. Each setter
 * compares, stores, raises Changed with the property's enum member and then the auto property
 * notification; unlike the fabric option, nothing is marked modified. A new instance gets a fresh
 * Guid, which Load replaces when the element carries an Id. Load assigns the enum fields directly
 * but sets IsUserDefined through its property, so only that value can raise Changed while loading.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;

public class RasterViewDisplayParameterEntryViewModel : BindingBase, IRasterViewDisplayParameterEntryViewModel
{
    private readonly UiWeakEvent changedEvent = new UiWeakEvent();
    private RasterImageBackgroundMode background;
    private RasterViewImageForegroundMode foreground;
    private bool isUserDefined;
    private RasterImageControlDataKind? middleHorizontal;

    public RasterViewDisplayParameterEntryViewModel()
    {
        // Each instance starts with its own Guid, so new entries differ by Id unless Load or an
        // object initializer replaces it.
        Id = Guid.NewGuid();
    }

    public RasterImageBackgroundMode Background
    {
        get => background;
        set
        {
            if (Background != value)
            {
                background = value;
                FireChangedEvent(RasterViewDisplayParameterEntryProperties.Background);
                OnAutoPropertyChanged();
            }
        }
    }

    public RasterViewImageForegroundMode Foreground
    {
        get => foreground;
        set
        {
            if (Foreground != value)
            {
                foreground = value;
                FireChangedEvent(RasterViewDisplayParameterEntryProperties.Foreground);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Settable only inside the assembly; changing it raises no Changed event.
    /// </summary>
    public Guid Id { get; internal set; }

    public bool IsUserDefined
    {
        get => isUserDefined;
        set
        {
            if (IsUserDefined != value)
            {
                isUserDefined = value;
                FireChangedEvent(RasterViewDisplayParameterEntryProperties.IsUserDefined);
                OnAutoPropertyChanged();
            }
        }
    }

    public RasterImageControlDataKind? MiddleHorizontal
    {
        get => middleHorizontal;
        set
        {
            // Uses lifted nullable comparison, so switching between null and a value counts as a
            // change.
            if (MiddleHorizontal != value)
            {
                middleHorizontal = value;
                FireChangedEvent(RasterViewDisplayParameterEntryProperties.MiddleHorizontal);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Writes version 1 with one attribute per property and returns targetElement. Enum values are
    /// written by name. A null MiddleHorizontal removes that attribute, since SetAttributeValue
    /// deletes on null.
    /// </summary>
    public XElement Save(XElement targetElement)
    {
        targetElement.SetAttributeValue("Version", 1);
        targetElement.SetAttributeValue(nameof(Id), Id);
        targetElement.SetAttributeValue(nameof(IsUserDefined), IsUserDefined);
        targetElement.SetAttributeValue(nameof(Foreground), Foreground);
        targetElement.SetAttributeValue(nameof(MiddleHorizontal), MiddleHorizontal);
        targetElement.SetAttributeValue(nameof(Background), Background);

        return targetElement;
    }

    /// <summary>
    /// Returns false and changes nothing when Version is missing or not "1". Unlike the fabric
    /// option, the Id attribute is optional here; when it is present, Guid.Parse throws on text
    /// that is not a Guid.
    /// </summary>
    public bool Load(XElement node)
    {
        var versionAttribute = node.Attribute("Version");
        var idAttribute = node.Attribute(nameof(Id));

        if (versionAttribute != null)
        {
            switch (versionAttribute.Value)
            {
                case "1":
                    if (idAttribute != null)
                    {
                        Id = Guid.Parse(idAttribute.Value);
                    }

                    foreach (var attribute in node.Attributes())
                    {
                        if (string.IsNullOrEmpty(attribute.Value))
                        {
                            continue;
                        }

                        // Attribute names that are not RasterViewDisplayParameterEntryProperties
                        // members are skipped.
                        if (!Enum.TryParse(attribute.Name.LocalName, out RasterViewDisplayParameterEntryProperties parameter))
                        {
                            continue;
                        }

                        switch (parameter)
                        {
                            case RasterViewDisplayParameterEntryProperties.Foreground:
                                // Text that names no member and is not numeric is skipped, keeping
                                // the current value.
                                if (!Enum.TryParse(attribute.Value, out RasterViewImageForegroundMode fg))
                                {
                                    continue;
                                }

                                foreground = fg;
                                break;
                            // A null value is saved as no attribute, so it is restored only by
                            // leaving the field untouched; on a freshly created entry that means
                            // null.
                            case RasterViewDisplayParameterEntryProperties.MiddleHorizontal:
                                if (!Enum.TryParse(attribute.Value, out RasterImageControlDataKind mh))
                                {
                                    continue;
                                }

                                middleHorizontal = mh;
                                break;
                            case RasterViewDisplayParameterEntryProperties.Background:
                                if (!Enum.TryParse(attribute.Value, out RasterImageBackgroundMode bg))
                                {
                                    continue;
                                }

                                background = bg;
                                break;
                            case RasterViewDisplayParameterEntryProperties.IsUserDefined:
                                // Goes through the property, so a change raises Changed during
                                // Load, unlike the three enum fields.
                                IsUserDefined = Convert.ToBoolean(attribute.Value, CultureInfo.InvariantCulture);
                                break;
                        }
                    }

                    break;

                default:
                    return false;
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    public event EventHandler<EventArgs<RasterViewDisplayParameterEntryProperties>> Changed
    {
        add => changedEvent.Add(value);
        remove => changedEvent.Remove(value);
    }

    /// <summary>
    /// Raises Changed for one property; no modified flag is set.
    /// </summary>
    private void FireChangedEvent(RasterViewDisplayParameterEntryProperties property) => changedEvent.FireEvent(this, new
        EventArgs<RasterViewDisplayParameterEntryProperties>(property));
}
