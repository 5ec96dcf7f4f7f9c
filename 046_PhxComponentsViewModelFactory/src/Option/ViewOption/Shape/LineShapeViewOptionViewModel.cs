/*
 * Holds the line-shape view options, two on/off flags and an Actipro dock site layout, on top of
 * the shape options it inherits, and moves them to and from XML. Setters store a changed value,
 * raise the typed Changed notification, mark the instance modified and raise property change,
 * while Load writes the fields directly. Save writes the flags as attributes and the layout as a
 * child element named Layout, then lets the base class add its options; SaveWithoutLayout does the
 * same without the child. Load reads attributes first and child elements second, then delegates to
 * the base.
 */
using ActiproSoftware.Windows.Controls.Docking.Serialization;

using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Option.Layout;


using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Shape;

public class LineShapeViewOptionViewModel : ShapeViewOptionViewModel, ILineShapeViewOptionViewModel
{
    private readonly UiWeakEvent changedEvent = new();
    /// <summary>
    /// Null until a layout is set or loaded. While it is null, Save writes no Layout element.
    /// </summary>
    private XmlDockSiteLayout layout = null!;
    /// <summary>
    /// Protected, so derived classes can read or set these directly, bypassing the setters and
    /// their notifications.
    /// </summary>
    protected bool showDiagramAxis;
    protected bool isMoveShapeLinePointsViaCursorKeys;

    public bool ShowDiagramAxis
    {
        get => showDiagramAxis;
        set
        {
            if (ShowDiagramAxis != value)
            {
                showDiagramAxis = value;
                FireChangedEvent(LineShapeViewOptionProperties.ShowDiagramAxis);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsMoveShapeLinePointsViaCursorKeys
    {
        get => isMoveShapeLinePointsViaCursorKeys;
        set
        {
            if (IsMoveShapeLinePointsViaCursorKeys != value)
            {
                isMoveShapeLinePointsViaCursorKeys = value;
                FireChangedEvent(LineShapeViewOptionProperties.IsMoveShapeLinePointsViaCursorKeys);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the dock site layout for the palette.
    /// </summary>
    /// <value>
    /// The layout for the palette.
    /// </value>
    public XmlDockSiteLayout Layout
    {
        get => layout;
        set
        {
            // A new layout is reported under LineShapeViewOptionProperties.Layout, like the flags.
            if (layout != value)
            {
                layout = value;
                FireChangedEvent(LineShapeViewOptionProperties.Layout);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Occurs when a pattern viewoption has been changed.
    /// </summary>
    public new event EventHandler<EventArgs<LineShapeViewOptionProperties>> Changed
    {
        // Handlers go to changedEvent. This declaration hides the base class's Changed event.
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
    /// Only the two flags are copied here, through their setters, so differences raise Changed. The
    /// layout stays as it is, and the base class then copies the inherited options.
    /// </summary>
    internal void UseValues(LineShapeViewOptionViewModel source)
    {
        ShowDiagramAxis = source.ShowDiagramAxis;
        IsMoveShapeLinePointsViaCursorKeys = source.IsMoveShapeLinePointsViaCursorKeys;

        base.UseValues(source);
    }

    /// <summary>
    /// Maps the base member to the line enum member of the same name. Enum.Parse throws if
    /// LineShapeViewOptionProperties lacks that name.
    /// </summary>
    protected override void FireChangedEvent(ShapeViewOptionProperties property)
    {
        FireChangedEvent((LineShapeViewOptionProperties)Enum.Parse(typeof(LineShapeViewOptionProperties), property.ToString()));
    }

    private void FireChangedEvent(LineShapeViewOptionProperties property)
    {
        this.changedEvent.FireEvent(this, new EventArgs<LineShapeViewOptionProperties>(property));
        SetModified(true);
    }

    /// <summary>
    /// Loads the Viewoptions of a pattern.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <returns>true if Viewoptions could be loaded otherwise false if version is not supportet.</returns>
    public override bool Load(XElement node)
    {
        var versionAttribute = node.Attribute("Version");

        // Without a version, nothing is read and the base options are not loaded.
        if (versionAttribute is null)
        {
            return false;
        }

        if (versionAttribute.Value == "1")
        {
            foreach (var attribute in node.Attributes())
            {
                // Attributes are ignored when their value is empty or their name matches no
                // LineShapeViewOptionProperties member.
                if (!string.IsNullOrEmpty(attribute.Value) && Enum.TryParse(attribute.Name.LocalName, out LineShapeViewOptionProperties optionProperty))
                {
                    switch (optionProperty)
                    {
                        case LineShapeViewOptionProperties.ShowDiagramAxis:
                            showDiagramAxis = Convert.ToBoolean(attribute.Value);
                            break;
                        case LineShapeViewOptionProperties.IsMoveShapeLinePointsViaCursorKeys:
                            isMoveShapeLinePointsViaCursorKeys = Convert.ToBoolean(attribute.Value);
                            break;
                        // Accepts a layout stored as a string attribute, converted by the helper.
                        // Save never writes this attribute; it is only read.
                        case LineShapeViewOptionProperties.LayoutString:
                            {
                                var blobAsString = Convert.ToString(attribute.Value);
                                layout = DockSiteLayoutHelper.ConvertLayoutStringToXmlLayout(blobAsString);
                            }
                            break;
                    }
                }
            }

            // Elements are read after attributes. If an element has both a LayoutString attribute
            // and a Layout child, the child's layout replaces the one from the attribute.
            foreach (var element in node.Elements())
            {
                if (Enum.TryParse(element.Name.LocalName, out LineShapeViewOptionProperties optionProperty))
                {
                    switch (optionProperty)
                    {
                        case LineShapeViewOptionProperties.Layout:
                            // The helper receives the Layout wrapper element itself, the same kind
                            // Save creates around the converted layout.
                            layout = DockSiteLayoutHelper.XElementToXmlDockSiteLayout(element);
                            break;
                    }
                }
            }
        }
        else
        {
            // Other versions return false before the base load.
            return false;
        }

        return base.Load(node);
    }

    internal override ViewOptionType ViewOptionType
    {
        get => ViewOptionType.LineShapeView;
    }

    /// <summary>
    /// Save the pattern Viewoptions to the XElement for the file
    /// </summary>
    /// <param name="targetElement">The target element.</param>
    /// <returns>the pattern element</returns>
    public override XElement Save(XElement targetElement)
    {
        targetElement.SetAttributeValue("Version", 1);
        targetElement.SetAttributeValue("ShowDiagramAxis", ShowDiagramAxis);
        targetElement.SetAttributeValue("IsMoveShapeLinePointsViaCursorKeys", IsMoveShapeLinePointsViaCursorKeys);

        // The layout is stored as a child: a new Layout element wrapping the helper's XML form of
        // the layout.
        if (this.layout is not null)
        {
            XElement layoutElement = new("Layout");
            layoutElement.Add(DockSiteLayoutHelper.XmlDockSiteLayoutToXElement(this.Layout));

            targetElement.Add(layoutElement);
        }

        return base.Save(targetElement);
    }

    /// <summary>
    /// Save the pattern Viewoptions to the XElement for the file
    /// </summary>
    /// <param name="targetElement">The target element.</param>
    /// <returns>the pattern element</returns>
    public XElement SaveWithoutLayout(XElement targetElement)
    {
        targetElement.SetAttributeValue("Version", 1);
        targetElement.SetAttributeValue("ShowDiagramAxis", ShowDiagramAxis);
        targetElement.SetAttributeValue("IsMoveShapeLinePointsViaCursorKeys", IsMoveShapeLinePointsViaCursorKeys);
       
        return base.Save(targetElement);
    }
}
