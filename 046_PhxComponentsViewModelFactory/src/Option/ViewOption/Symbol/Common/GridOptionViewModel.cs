using System;
using System.Windows.Media;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;


using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Symbol.Common;
/// <summary>
/// The view model of <see cref="IGridOptionViewModel"/>.
/// </summary>
public class GridOptionViewModel : BindingBase, IGridOptionViewModel
{
    /// <summary>
    /// Stores if the helplines should be drawn or not.
    /// </summary>
    private bool isVisible;

    /// <summary>
    /// Stores what should be changed if the event is fired.
    /// </summary>
    private readonly UiWeakEvent changedEvent = new();

    /// <summary>
    /// Sets the <paramref name="colorsAndSettingsForRasterViewsData"/> color and grid settings.
    /// </summary>
    /// <param name="colorsAndSettingsForRasterViewsData">Contains color and settings for grid.</param>
    public void Init(IColorsAndSettingsForRasterViewsData colorsAndSettingsForRasterViewsData)
    {
        // Must be called before any colour or main line property is read, because those getters
        // dereference this object without a null check.
        ColorsAndSettingsForRasterViewsData = colorsAndSettingsForRasterViewsData;
    }

    /// <summary>
    /// Gets color and grid settings.
    /// </summary>
    public IColorsAndSettingsForRasterViewsData? ColorsAndSettingsForRasterViewsData { get; private set; }

    /// <summary>
    /// Gets or sets the helpline color.
    /// </summary>
    public Color HelpLine
    {
        // The grid colours live in the shared settings object rather than in this view model, so
        // changes here are visible to everyone holding that object.
        get => ColorsAndSettingsForRasterViewsData!.GridHelpColor.Color;
        set
        {
            // The equality check keeps repeated assignments of the same colour from raising
            // events.
            if (HelpLine != value)
            {
                ColorsAndSettingsForRasterViewsData!.GridHelpColor = new DataColor(value);
                FireChangedEvent(GridOptionProperties.HelpLine);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the helplines of the range of needles should be drawn or not.
    /// </summary>
    public bool IsVisible
    {
        // Only this flag is stored in the view model itself; it is also the only value that Save
        // and Load handle.
        get => isVisible;
        set
        {
            if (IsVisible != value)
            {
                isVisible = value;
                FireChangedEvent(GridOptionProperties.IsVisible);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating the main lines should be drawn or not.
    /// </summary>
    public bool IsMainLineVisible
    {
        get => ColorsAndSettingsForRasterViewsData!.IsGridMainVisible;
        set
        {
            if (IsMainLineVisible != value)
            {
                ColorsAndSettingsForRasterViewsData!.IsGridMainVisible = value;
                FireChangedEvent(GridOptionProperties.IsMainLineVisible);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the main line color.
    /// </summary>
    public Color MainLine
    {
        get => ColorsAndSettingsForRasterViewsData!.GridMainColor.Color;
        set
        {
            if (MainLine != value)
            {
                ColorsAndSettingsForRasterViewsData!.GridMainColor = new DataColor(value);
                FireChangedEvent(GridOptionProperties.MainLine);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the main line offset Y.
    /// </summary>
    public int MainLineOffsetY
    {
        get => ColorsAndSettingsForRasterViewsData!.GridMainOffsetY;
        set
        {
            if (MainLineOffsetY != value)
            {
                ColorsAndSettingsForRasterViewsData!.GridMainOffsetY = value;
                FireChangedEvent(GridOptionProperties.MainLineOffsetY);

                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the main line offset X.
    /// </summary>
    public int MainLineOffsetX
    {
        get => ColorsAndSettingsForRasterViewsData!.GridMainOffsetX;
        set
        {
            if (MainLineOffsetX != value)
            {
                ColorsAndSettingsForRasterViewsData!.GridMainOffsetX = value;
                FireChangedEvent(GridOptionProperties.MainLineOffsetX);

                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the distance between the main lines.
    /// </summary>
    public int MainLineDistance
    {
        get => ColorsAndSettingsForRasterViewsData!.GridMainDistance;
        set
        {
            if (MainLineDistance != value)
            {
                ColorsAndSettingsForRasterViewsData!.GridMainDistance = value;
                FireChangedEvent(GridOptionProperties.MainLineDistance);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Occurs when a grid option has been changed.
    /// </summary>
    public event EventHandler<EventArgs<GridOptionProperties>> Changed
    {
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
    /// Save the visibility of the heplines in an XElement.
    /// </summary>
    /// <param name="targetElement">The target element.</param>
    /// <returns>An XElement which contains the information about IsVisble property.</returns>
    public XElement Save(XElement targetElement)
    {
        // Only the version and the visibility go to the file; colours, offsets and distance are
        // kept in the settings object.
        targetElement.SetAttributeValue("Version", 1);
        targetElement.SetAttributeValue("IsVisible", isVisible);

        return targetElement;
    }

    /// <summary>
    /// Loads the visibility of the helplines from an XElement.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <returns>true if Viewoptions could be loaded otherwise false if version is not supportet.</returns>
    public bool Load(XElement node)
    {
        var versionAttribute = node.Attribute("Version");
        if (versionAttribute != null)
        {
            if (versionAttribute.Value == "1")
            {
                foreach (var attribute in node.Attributes())
                {
                    // Attributes are matched by name against GridOptionProperties, and empty
                    // values are skipped so the current setting stays.
                    if (!string.IsNullOrEmpty(attribute.Value) && System.Enum.TryParse(attribute.Name.LocalName, out GridOptionProperties optionProperty))
                    {
                        if (optionProperty == GridOptionProperties.IsVisible)
                        {
                            // Writes the field directly, so loading neither raises Changed nor
                            // notifies bindings; Convert.ToBoolean throws on text other than true
                            // or false.
                            isVisible = Convert.ToBoolean(attribute.Value);
                        }
                    }
                }
            }
            else
            {
                // A version other than "1" is rejected before any value is read.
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
    /// Uses the values of the passed settings.
    /// </summary>
    /// <param name="source">The source.</param>
    internal void UseValues(IGridOptionViewModel source)
    {
        // Grid settings are copied only when both sides have been initialised, since the setters
        // and getters would otherwise dereference null.
        if (source.ColorsAndSettingsForRasterViewsData is not null
            && ColorsAndSettingsForRasterViewsData is not null)
        {
            HelpLine = source.HelpLine;
            IsMainLineVisible = source.IsMainLineVisible;
            MainLine = source.MainLine;
            MainLineOffsetY = source.MainLineOffsetY;
            MainLineOffsetX = source.MainLineOffsetX;
            MainLineDistance = source.MainLineDistance;
        }
        // Visibility does not depend on the settings object, so it is always copied.
        IsVisible = source.IsVisible;
    }

    /// <summary>
    /// Fires the changed event.
    /// </summary>
    private void FireChangedEvent(GridOptionProperties property)
    {
        // Unlike the view option classes, this does not set any modified flag.
        changedEvent.FireEvent(this, new EventArgs<GridOptionProperties>(property));
    }
}
