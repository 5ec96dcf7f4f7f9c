/*
 * Holds the display settings of the fabric view as bindable properties and stores them as
 * attributes of an XML element. Every setter follows one path: compare with the current value,
 * store it, raise Changed with the property's enum member through FireChangedEvent (which also
 * marks the option modified), then raise the auto property notification. Load writes the backing
 * fields directly, so reading an element raises no notification and leaves the modified flag
 * alone. Save always writes version 2, while Load accepts version 1, which carries only a subset
 * of the settings, and version 2. UseValues copies the display settings from another instance
 * through the setters.
 */
using System;
using System.Windows;
using System.Xml.Linq;

using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Option.ViewOption;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;

public class FabricViewOptionViewModel : ViewOptionBaseViewModel, IFabricViewOptionViewModel
{
    /// <summary>
    /// Holds the subscribers of Changed; FireChangedEvent raises it with the enum member of the
    /// property that changed.
    /// </summary>
    private readonly UiWeakEvent changedEvent = new UiWeakEvent();
    private Position<double> scrollViewerOffset;
    /// <summary>
    /// Starts as Size.Empty until a setter or Load replaces it; Save writes it with Size.ToString
    /// and Load reads it back with ParseToSize.
    /// </summary>
    private Size initialFloatingSize = Size.Empty;
    private bool showBackside;
    private StitchDisplayMode stitchDisplayMode /* = StitchDisplayMode.Symbol (other version: no symbol display mode here) */;
    /// <summary>
    /// The only flag that starts true; an element without a ShowYarnTexture attribute leaves it
    /// true after Load.
    /// </summary>
    private bool showYarnTexture = true;
    /// <summary>
    /// Starts at 0. Load also sets it to 0 when the stored Zoom text does not parse, because
    /// double.TryParse clears its out value on failure.
    /// </summary>
    private double zoom;
    private bool showDroppedStitches;
    private bool showStitchDistortion;
    /// <summary>
    /// Defaults to black; saved as hex text with ToHex and read back with ColorExtensions.FromHex.
    /// </summary>
    private System.Windows.Media.Color backgroundColor = System.Windows.Media.Colors.Black;
    private bool pullDrawThread;
    private bool showProtectionRows;

    private bool showYarnCarrierColors;
    private bool openFloating;
    /// <summary>
    /// May stay null. Save then removes the LastDisplayContainer attribute, because
    /// SetAttributeValue deletes an attribute when given null, and Load keeps the current value
    /// when the attribute is absent.
    /// </summary>
    private string lastDisplayContainer;

    /// <summary>
    /// Identifies this option to the base class as the fabric view kind.
    /// </summary>
    internal override ViewOptionType ViewOptionType => ViewOptionType.FabricView;

    public override Position<double> ScrollViewerOrNeedlePositionOffset
    {
        get => scrollViewerOffset;
        set
        {
            // Setters compare through the getter, so assigning an equal value raises no event and
            // does not mark the option modified.
            if (ScrollViewerOrNeedlePositionOffset != value)
            {
                scrollViewerOffset = value;
                // Changed and the modified flag come first, then the property notification for
                // bindings.
                FireChangedEvent(FabricViewOptionProperties.ScrollViewerOrNeedlePositionOffset);
                OnAutoPropertyChanged();
            }
        }
    }

    public override Size InitialFloatingSize
    {
        get => initialFloatingSize;
        set
        {
            if (InitialFloatingSize != value)
            {
                initialFloatingSize = value;
                FireChangedEvent(FabricViewOptionProperties.InitialFloatingSize);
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
                FireChangedEvent(FabricViewOptionProperties.OpenFloating);
                OnAutoPropertyChanged();
            }
        }
    }

    public override string LastDisplayContainer
    {
        get => lastDisplayContainer;
        set
        {
            if (LastDisplayContainer != value)
            {
                lastDisplayContainer = value;
                FireChangedEvent(FabricViewOptionProperties.LastDisplayContainer);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool ShowBackside
    {
        get => showBackside;
        set
        {
            if (ShowBackside != value)
            {
                showBackside = value;
                FireChangedEvent(FabricViewOptionProperties.ShowBackside);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool ShowDroppedStitches
    {
        get => showDroppedStitches;
        set
        {
            // From here on the setters compare with Equals rather than !=; for bool and enum
            // values both give the same result.
            if (!ShowDroppedStitches.Equals(value))
            {
                showDroppedStitches = value;
                FireChangedEvent(FabricViewOptionProperties.ShowDroppedStitches);
                OnAutoPropertyChanged();
            }
        }
    }

    public StitchDisplayMode StitchDisplayMode
    {
        get => stitchDisplayMode;
        set
        {
            if (!StitchDisplayMode.Equals(value))
            {
                stitchDisplayMode = value;
                FireChangedEvent(FabricViewOptionProperties.StitchDisplayMode);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool ShowStitchDistortion
    {
        get => showStitchDistortion;
        set
        {
            if (!ShowStitchDistortion.Equals(value))
            {
                showStitchDistortion = value;
                FireChangedEvent(FabricViewOptionProperties.ShowStitchDistortion);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool ShowYarnTexture
    {
        get => showYarnTexture;
        set
        {
            if (!ShowYarnTexture.Equals(value))
            {
                showYarnTexture = value;
                FireChangedEvent(FabricViewOptionProperties.ShowYarnTexture);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool PullDrawThread
    {
        get => pullDrawThread;
        set
        {
            if (!PullDrawThread.Equals(value))
            {
                pullDrawThread = value;
                FireChangedEvent(FabricViewOptionProperties.PullDrawThread);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool ShowProtectionRows
    {
        get => showProtectionRows;
        set
        {
            if (!ShowProtectionRows.Equals(value))
            {
                showProtectionRows = value;
                FireChangedEvent(FabricViewOptionProperties.ShowProtectionRows);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool ShowYarnCarrierColors
    {
        get => showYarnCarrierColors;
        set
        {
            if (!ShowYarnCarrierColors.Equals(value))
            {
                showYarnCarrierColors = value;
                FireChangedEvent(FabricViewOptionProperties.ShowYarnCarrierColors);
                OnAutoPropertyChanged();
            }
        }
    }

    public System.Windows.Media.Color BackgroundColor
    {
        get => backgroundColor;
        set
        {
            if (!BackgroundColor.Equals(value))
            {
                backgroundColor = value;
                FireChangedEvent(FabricViewOptionProperties.BackgroundColor);
                OnAutoPropertyChanged();
            }
        }
    }

    public override double Zoom
    {
        get => zoom;
        set
        {
            // double.Equals treats NaN as equal to NaN, unlike ==, so assigning NaN twice raises
            // Changed only once.
            if (!Zoom.Equals(value))
            {
                zoom = value;
                FireChangedEvent(FabricViewOptionProperties.Zoom);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Handlers receive the changed property as a FabricViewOptionProperties member; subscriptions
    /// are kept in changedEvent rather than in a delegate field.
    /// </summary>
    public event EventHandler<EventArgs<FabricViewOptionProperties>> Changed
    {
        add => changedEvent.Add(value);
        remove => changedEvent.Remove(value);
    }

    /// <summary>
    /// Writes every setting as an attribute named after its property and returns the same element,
    /// so calls can be chained. The Version value 2 must match a case in Load. Bool and double
    /// values go through the XML conversions of SetAttributeValue, which Load reads back with
    /// Convert.ToBoolean and an invariant-culture double parse; Position and Size use their own
    /// ToString.
    /// </summary>
    public override XElement Save(XElement targetElement)
    {
        targetElement.SetAttributeValue("Version", 2);
        targetElement.SetAttributeValue(nameof(Id), Id);
        targetElement.SetAttributeValue(nameof(SerializationId), SerializationId);
        targetElement.SetAttributeValue(nameof(Zoom), Zoom);
        targetElement.SetAttributeValue(nameof(ScrollViewerOrNeedlePositionOffset), ScrollViewerOrNeedlePositionOffset.ToString());
        targetElement.SetAttributeValue(nameof(InitialFloatingSize), InitialFloatingSize.ToString());
        targetElement.SetAttributeValue(nameof(OpenFloating), OpenFloating);
        // A null LastDisplayContainer removes the attribute instead of writing an empty one.
        targetElement.SetAttributeValue(nameof(LastDisplayContainer), LastDisplayContainer);
        targetElement.SetAttributeValue(nameof(ShowBackside), ShowBackside);
        targetElement.SetAttributeValue(nameof(ShowDroppedStitches), ShowDroppedStitches);
        targetElement.SetAttributeValue(nameof(PullDrawThread), PullDrawThread);
        targetElement.SetAttributeValue(nameof(ShowProtectionRows), ShowProtectionRows);
        targetElement.SetAttributeValue(nameof(StitchDisplayMode), StitchDisplayMode);
        targetElement.SetAttributeValue(nameof(ShowStitchDistortion), ShowStitchDistortion);
        targetElement.SetAttributeValue(nameof(ShowYarnTexture), ShowYarnTexture);
        targetElement.SetAttributeValue(nameof(ShowYarnCarrierColors), ShowYarnCarrierColors);
        targetElement.SetAttributeValue(nameof(BackgroundColor), BackgroundColor.ToHex());

        return targetElement;
    }

    /// <summary>
    /// Reads settings from an element made by Save and returns true when the version is known.
    /// Version and Id must both be present; otherwise nothing changes and false is returned. Fields
    /// are assigned directly, so no Changed event, property notification or modified flag results.
    /// Attributes that are empty, or whose names are not FabricViewOptionProperties members, are
    /// skipped. Settings with no attribute keep their current values.
    /// </summary>
    public override bool Load(XElement node)
    {
        var versionAttribute = node.Attribute("Version");
        var idAttribute = node.Attribute(nameof(Id));

        if (versionAttribute != null && idAttribute != null)
        {
            // Id is set before the version is checked, so an element with an unknown version still
            // changes Id while Load returns false. Guid.Parse throws FormatException on text that
            // is not a Guid.
            Id = Guid.Parse(idAttribute.Value);

            switch (versionAttribute.Value)
            {
                // Version 1 carries only zoom, scroll offset, floating size, backside and Id;
                // every other setting keeps its current value.
                case "1":
                    foreach (var attribute in node.Attributes())
                    {
                        if (string.IsNullOrEmpty(attribute.Value) ||
                            !Enum.TryParse(attribute.Name.LocalName, out FabricViewOptionProperties parameter))
                        {
                            continue;
                        }

                        switch (parameter)
                        {
                            case FabricViewOptionProperties.Zoom:
                                // Parses with invariant culture and allows only a sign, a decimal
                                // point and an exponent. For example, "1.5" and "2E-1" parse,
                                // while "1,5" fails and leaves zoom at 0.
                                double.TryParse(attribute.Value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.InvariantCulture, out zoom);
                                break;
                            case FabricViewOptionProperties.ScrollViewerOrNeedlePositionOffset:
                                scrollViewerOffset = Position<double>.Parse(attribute.Value);
                                break;
                            case FabricViewOptionProperties.InitialFloatingSize:
                                initialFloatingSize = attribute.Value.ParseToSize();
                                break;
                            case FabricViewOptionProperties.ShowBackside:
                                // Convert.ToBoolean accepts "true" or "false" in any letter case
                                // and throws FormatException for any other text, which ends Load
                                // with an exception.
                                showBackside = Convert.ToBoolean(attribute.Value);
                                break;
                            // The Id attribute, already parsed into Id above, is also stored as
                            // SerializationId when it parses as a Guid.
                            case FabricViewOptionProperties.Id:
                                if (Guid.TryParse(attribute.Value, out Guid guid))
                                {
                                    SerializationId = guid;
                                }

                                break;
                        }
                    }

                    break;
                // Version 2 reads every setting Save writes except SerializationId, which again
                // comes from the Id attribute.
                case "2":
                    foreach (var attribute in node.Attributes())
                    {
                        if (string.IsNullOrEmpty(attribute.Value) ||
                            !Enum.TryParse(attribute.Name.LocalName, out FabricViewOptionProperties parameter))
                        {
                            continue;
                        }

                        switch (parameter)
                        {
                            case FabricViewOptionProperties.Zoom:
                                double.TryParse(attribute.Value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.InvariantCulture, out zoom);
                                break;
                            case FabricViewOptionProperties.ScrollViewerOrNeedlePositionOffset:
                                scrollViewerOffset = Position<double>.Parse(attribute.Value);
                                break;
                            case FabricViewOptionProperties.InitialFloatingSize:
                                initialFloatingSize = attribute.Value.ParseToSize();
                                break;
                            case FabricViewOptionProperties.ShowBackside:
                                showBackside = Convert.ToBoolean(attribute.Value);
                                break;
                            case FabricViewOptionProperties.ShowDroppedStitches:
                                showDroppedStitches = Convert.ToBoolean(attribute.Value);
                                break;
                            case FabricViewOptionProperties.StitchDisplayMode:
                                // A mode name that does not parse is skipped and the current mode
                                // is kept; continue here moves to the next attribute, just as
                                // break would.
                                if (!Enum.TryParse(attribute.Value, out StitchDisplayMode updatedDisplayMode))
                                {
                                    continue;
                                }

                                stitchDisplayMode = updatedDisplayMode;
                                break;
                            case FabricViewOptionProperties.ShowStitchDistortion:
                                showStitchDistortion = Convert.ToBoolean(attribute.Value);
                                break;
                            case FabricViewOptionProperties.ShowYarnTexture:
                                showYarnTexture = Convert.ToBoolean(attribute.Value);
                                break;
                            case FabricViewOptionProperties.BackgroundColor:
                                // Reads the hex text that Save writes with ToHex.
                                backgroundColor = ColorExtensions.FromHex(attribute.Value);
                                break;
                            case FabricViewOptionProperties.Id:
                                if (!Guid.TryParse(attribute.Value, out Guid guid))
                                {
                                    continue;
                                }

                                SerializationId = guid;
                                break;
                            case FabricViewOptionProperties.PullDrawThread:
                                pullDrawThread = Convert.ToBoolean(attribute.Value);
                                break;
                            case FabricViewOptionProperties.ShowProtectionRows:
                                showProtectionRows = Convert.ToBoolean(attribute.Value);
                                break;
                            case FabricViewOptionProperties.ShowYarnCarrierColors:
                                showYarnCarrierColors = Convert.ToBoolean(attribute.Value);
                                break;
                            case FabricViewOptionProperties.OpenFloating:
                                openFloating = Convert.ToBoolean(attribute.Value);
                                break;
                            case FabricViewOptionProperties.LastDisplayContainer:
                                lastDisplayContainer = attribute.Value;
                                break;
                        }
                    }

                    break;

                // Unknown versions return false; every setting other than Id is left untouched.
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

    /// <summary>
    /// Copies the nine display settings (the flags, the stitch mode and the background color) from
    /// source through the setters, so each value that differs raises Changed and marks this option
    /// modified. Zoom, offsets, floating state and display container are not copied here.
    /// base.UseValues runs last with the same source.
    /// </summary>
    internal void UseValues(FabricViewOptionViewModel source)
    {
        ShowBackside = source.ShowBackside;
        ShowDroppedStitches = source.ShowDroppedStitches;
        PullDrawThread = source.PullDrawThread;
        ShowProtectionRows = source.ShowProtectionRows;
        StitchDisplayMode = source.StitchDisplayMode;
        ShowStitchDistortion = source.ShowStitchDistortion;
        ShowYarnTexture = source.ShowYarnTexture;
        ShowYarnCarrierColors = source.ShowYarnCarrierColors;
        BackgroundColor = source.BackgroundColor;

        base.UseValues(source);
    }

    /// <summary>
    /// Raises Changed for one property and then marks the option modified. Every setter calls it;
    /// the field initializers and Load bypass it.
    /// </summary>
    private void FireChangedEvent(FabricViewOptionProperties property)
    {
        changedEvent.FireEvent(this, new EventArgs<FabricViewOptionProperties>(property));
        SetModified(true);
    }
}
