using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Phx.Components.ViewModelFactory.Option.ViewOption;
/// <summary>
/// ViewOptionBaseViewModel
/// </summary>
public abstract class ViewOptionBaseViewModel : BindingBase, IViewOptionBaseViewModel
{
    /// <summary>
    /// Gets the type of the view option.
    /// </summary>
    /// <value>
    /// The type of the view option.
    /// </value>
    internal abstract ViewOptionType ViewOptionType { get; }

    /// <summary>
    /// Gets or sets the offset of ScrollViewerOrNeedlePosition.
    /// </summary>
    /// <value>
    /// The scroll viewer or needle position offset.
    /// </value>
    public abstract Position<double> ScrollViewerOrNeedlePositionOffset { get; set; }

    /// <summary>
    /// Zoom, floating size, floating state and last container are the values every view option
    /// carries; UseValues copies exactly these five, together with the scroll offset.
    /// </summary>
    public abstract double Zoom { get; set; }
    public abstract System.Windows.Size InitialFloatingSize { get; set; }
    public abstract bool OpenFloating { get; set; }
    public abstract string LastDisplayContainer { get; set; }

    /// <summary>
    /// Save a pattern Viewoptions in the XElement for the file.
    /// </summary>
    /// <param name="targetElement">The target element.</param>
    /// <returns>the pattern element.</returns>
    public abstract XElement Save(XElement targetElement);

    /// <summary>
    /// Loads the Viewoptions of a pattern.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <returns>true if Viewoptions could be loaded otherwise false.</returns>
    public abstract bool Load(XElement node);

    /// <summary>
    /// Initializes a new instance of the <see cref="ViewOptionBaseViewModel"/> class.
    /// </summary>
    protected ViewOptionBaseViewModel()
    {
        // Id and SerializationId start out as fresh, distinct values; a derived Load may overwrite
        // either from the file.
        Id = Guid.NewGuid();
        SerializationId = Guid.NewGuid();
    }

    /// <summary>
    /// Gets a value indicating whether this instance is modified.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is modified; otherwise, <c>false</c>.
    /// </value>
    public bool IsModified { get; private set; }

    /// <summary>
    /// Gets or sets the id.
    /// </summary>
    /// <value>
    /// The id.
    /// </value>
    [XmlIgnore]
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the id
    /// </summary>
    /// <value>
    /// The serialization id
    /// </value>
    [XmlIgnore]
    public Guid SerializationId { get; set; }

    /// <summary>
    /// Sets a value indicating whether this instance is modified.
    /// </summary>
    /// <param name="value">if set to <c>true</c> [value].</param>
    internal void SetModified(bool value)
    {
        // Nothing here clears the flag on its own; the change handlers of derived classes set it
        // to true, and only a caller can reset it.
        IsModified = value;
    }

    /// <summary>
    /// Copies through the property setters, so each value that differs raises its own change event
    /// and marks the instance modified.
    /// </summary>
    internal void UseValues(IViewOptionBaseViewModel source)
    {
        InitialFloatingSize = source.InitialFloatingSize;
        ScrollViewerOrNeedlePositionOffset = source.ScrollViewerOrNeedlePositionOffset;
        Zoom = source.Zoom;
        LastDisplayContainer = source.LastDisplayContainer;
        OpenFloating = source.OpenFloating;
    }
}
