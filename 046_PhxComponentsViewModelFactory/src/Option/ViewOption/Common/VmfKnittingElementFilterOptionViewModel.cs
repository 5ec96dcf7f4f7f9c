using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Common;

/// <summary>
/// Class with the filter options for <see cref="IVmfKnittingElementViewModel"/> to be set by the <see cref="IVmfKnittingElementFilterViewModel"/>.
/// </summary>
public class VmfKnittingElementFilterOptionViewModel : BindingBase, IVmfKnittingElementFilterOptionViewModel
{
    /// <summary>
    /// The design initial value of the corresponding property.
    /// </summary>
    private bool isFilterActive;

    /// <summary>
    /// The design initial value of the corresponding property.
    /// </summary>
    private bool isRegionFilterActive;

    /// <summary>
    /// The design initial value of the corresponding property.
    /// </summary>
    private bool isRowRangeMarkFilterActive;

    /// <summary>
    /// The design initial value of the corresponding property.
    /// </summary>
    private ModuleRegionKind[] supportedKnittingElementRegionKinds;

    /// <summary>
    /// The design initial value of the corresponding property.
    /// </summary>
    private Key16[] rowRangeMarks;

    /// <summary>
    /// The design initial value of the corresponding property.
    /// </summary>
    private bool showDesignRows;

    /// <summary>
    /// The design initial value of the corresponding property.
    /// </summary>
    private bool showTechnicRows;

    /// <summary>
    /// The design change event.
    /// </summary>
    private readonly UiWeakEvent changedEvent = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="VmfKnittingElementFilterOptionViewModel"/> class.
    /// </summary>
    public VmfKnittingElementFilterOptionViewModel()
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether filter is active.
    /// </summary>
    /// <value>
    /// A value indicating whether filter is active.
    /// </value>
    public bool IsFilterActive
    {
        get => this.isFilterActive;
        set
        {
            // The equality guard keeps repeated assignments of the same value from raising Changed
            // or PropertyChanged.
            if (this.IsFilterActive != value)
            {
                this.isFilterActive = value;
                this.FireChangedEvent(KnittingElementFilterOptionProperties.IsFilterActive);
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the region filter is active.
    /// </summary>
    /// <value>
    /// A value indicating whether the region filter or not is active.
    /// </value>
    public bool IsRegionFilterActive
    {
        get => this.isRegionFilterActive;
        set
        {
            if (this.IsRegionFilterActive != value)
            {
                this.isRegionFilterActive = value;
                this.FireChangedEvent(KnittingElementFilterOptionProperties.IsRegionFilterActive);
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the row range mark filter is active.
    /// </summary>
    /// <value>
    /// A value indicating whether the filter is active or not.
    /// </value>
    public bool IsRowRangeMarkFilterActive
    {
        get => this.isRowRangeMarkFilterActive;
        set
        {
            if (this.IsRowRangeMarkFilterActive != value)
            {
                this.isRowRangeMarkFilterActive = value;
                this.FireChangedEvent(KnittingElementFilterOptionProperties.IsRowRangeMarkFilterActive);
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets the supported ModuleRegionKinds for the KnittingElements.
    /// </summary>
    /// <value>
    /// The kinds of regions that are supported for the KnittingElements.
    /// </value>
    public ModuleRegionKind[] SupportedKnittingElementRegionKinds
    {
        get => this.supportedKnittingElementRegionKinds;
        private set
        {
            // This compares array references, so assigning a new array with the same contents
            // still counts as a change.
            if (this.SupportedKnittingElementRegionKinds != value)
            {
                this.supportedKnittingElementRegionKinds = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the RowRangeMarks.
    /// </summary>
    /// <value>
    /// The RowRangeMarks.
    /// </value>
    /// <summary>
    /// The region kinds that the filter offers are those of the regions the module state has, each
    /// once, in the order of the regions.
    /// </summary>
    public void InitSupportedKnittingElementTypes(IModuleStateData moduleState)
    {
        this.SupportedKnittingElementRegionKinds = moduleState.Regions.Select(region => region.RegionKind).Distinct().ToArray();
    }

    public Key16[] RowRangeMarks
    {
        get => this.rowRangeMarks;
        set
        {
            // This compares references, so a new array with equal keys still raises Changed, and
            // changing an element inside the current array raises nothing.
            if (this.RowRangeMarks != value)
            {
                this.rowRangeMarks = value;
                this.FireChangedEvent(KnittingElementFilterOptionProperties.RowRangeMarks);
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether design rows shall be shown.
    /// </summary>
    /// <value>
    /// A value indicating whether design rows shall be shown.
    /// </value>
    public bool ShowDesignRows
    {
        get => this.showDesignRows;
        set
        {
            if (this.ShowDesignRows != value)
            {
                this.showDesignRows = value;

                if (value)
                {
                    // Turning on design rows forces the overall filter on, and that raises its own
                    // Changed event before this property's event; turning it off leaves the filter
                    // as it is.
                    this.IsFilterActive = true;
                }

                this.FireChangedEvent(KnittingElementFilterOptionProperties.ShowDesignRows);
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether technic rows shall be shown.
    /// </summary>
    /// <value>
    /// A value indicating whether technic rows shall be shown.
    /// </value>
    public bool ShowTechnicRows
    {
        get => this.showTechnicRows;
        set
        {
            if (this.ShowTechnicRows != value)
            {
                this.showTechnicRows = value;

                if (value)
                {
                    // Turning on technic rows forces the overall filter on, which raises its own
                    // Changed event first; turning it off leaves the filter active.
                    this.IsFilterActive = true;
                }

                this.FireChangedEvent(KnittingElementFilterOptionProperties.ShowTechnicRows);
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <inheritdoc />
    public XElement Save(XElement targetElement)
    {
        // Load accepts only the attribute value "1", so this number must change together with the
        // check there.
        targetElement.SetAttributeValue("Version", 1);

        targetElement.SetAttributeValue(nameof(this.ShowDesignRows), this.ShowDesignRows);
        targetElement.SetAttributeValue(nameof(this.ShowTechnicRows), this.ShowTechnicRows);
        targetElement.SetAttributeValue(nameof(this.IsRowRangeMarkFilterActive), this.IsRowRangeMarkFilterActive);
        targetElement.SetAttributeValue(nameof(this.IsRegionFilterActive), this.IsRegionFilterActive);
        targetElement.SetAttributeValue(nameof(this.IsFilterActive), this.IsFilterActive);

        // A null array writes no child elements, so after a round trip it stays null and is never
        // turned into an empty array.
        if (this.RowRangeMarks is not null)
        {
            for (var i = 0; i < this.RowRangeMarks.Length; i++)
            {
                // Each mark is written as its own child named with its index, for example
                // RowRangeMarks0 and RowRangeMarks1, so Load can restore the order from the name
                // suffix.
                var xmlRangeMarkStr = new XElement($"RowRangeMarks{i}");

                xmlRangeMarkStr.SetAttributeValue(nameof(this.RowRangeMarks), this.RowRangeMarks[i].Key);

                targetElement.Add(xmlRangeMarkStr);
            }
        }

        return targetElement;
    }

    /// <inheritdoc />
    public bool Load(XElement node)
    {
        // Without a Version attribute, or with any value other than "1", false is returned and no
        // field is changed.
        var versionAttribute = node.Attribute("Version");
        if (versionAttribute != null)
        {
            if (versionAttribute.Value == "1")
            {
                // Marks are collected by index first, because XML child order is not relied on;
                // sorting by key rebuilds the saved order.
                var loadedRowRangeMarks = new Dictionary<int, ushort>();

                foreach (var attribute in node.Attributes())
                {
                    // Empty values and attribute names that are not filter properties, such as
                    // Version, are skipped; Convert.ToBoolean still throws on any other
                    // non-boolean text.
                    if (!string.IsNullOrEmpty(attribute.Value) &&
                        Enum.TryParse<KnittingElementFilterOptionProperties>(attribute.Name.LocalName, out var property))
                    {
                        switch (property)
                        {
                            case KnittingElementFilterOptionProperties.ShowDesignRows:
                                // Load writes the fields directly, so setters are bypassed: no
                                // Changed or PropertyChanged fires, and the filter is not forced
                                // on.
                                this.showDesignRows = Convert.ToBoolean(attribute.Value);
                                break;

                            case KnittingElementFilterOptionProperties.ShowTechnicRows:
                                this.showTechnicRows = Convert.ToBoolean(attribute.Value);
                                break;

                            case KnittingElementFilterOptionProperties.IsRowRangeMarkFilterActive:
                                this.isRowRangeMarkFilterActive = Convert.ToBoolean(attribute.Value);
                                break;

                            case KnittingElementFilterOptionProperties.IsRegionFilterActive:
                                this.isRegionFilterActive = Convert.ToBoolean(attribute.Value);
                                break;

                            case KnittingElementFilterOptionProperties.IsFilterActive:
                                this.isFilterActive = Convert.ToBoolean(attribute.Value);
                                break;
                        }
                    }
                }

                foreach (var rowRangeElement in node.Elements())
                {
                    var name = rowRangeElement.Name.LocalName;
                    if (name.StartsWith("RowRangeMarks"))
                    {
                        // The suffix must be an integer, or int.Parse throws; two elements with
                        // the same index make Dictionary.Add throw.
                        var num = int.Parse(name["RowRangeMarks".Length..]);

                        var rowRangeMark = rowRangeElement.Attribute("RowRangeMarks");
                        if (rowRangeMark != null)
                        {
                            var parsed = ushort.Parse(rowRangeMark.Value);

                            loadedRowRangeMarks.Add(num, parsed);
                        }
                    }
                }

                // If there are no mark elements, the existing marks are kept rather than cleared.
                if (loadedRowRangeMarks.Any())
                {
                    this.rowRangeMarks = loadedRowRangeMarks.OrderBy(itm => itm.Key).Select(itm => new Key16(itm.Value)).ToArray();
                }
            }
            else
            {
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
    /// The design event of this design viewmodel.
    /// </summary>
    public event EventHandler<EventArgs<KnittingElementFilterOptionProperties>> Changed
    {
        add
        {
            this.changedEvent.Add(value);
        }

        remove
        {
            this.changedEvent.Remove(value);
        }
    }

    /// <summary>
    /// Use all values of the given <see cref="IVmfKnittingElementFilterOptionViewModel" /> in this viewmodel
    /// </summary>
    /// <param name="source">The source.</param>
    internal void UseValues(IVmfKnittingElementFilterOptionViewModel source)
    {
        // IsFilterActive is copied last because the two Show setters above may switch it on; the
        // final assignment restores the source's value.
        this.ShowDesignRows = source.ShowDesignRows;
        this.ShowTechnicRows = source.ShowTechnicRows;
        this.IsRowRangeMarkFilterActive = source.IsRowRangeMarkFilterActive;
        this.IsRegionFilterActive = source.IsRegionFilterActive;
        this.RowRangeMarks = source.RowRangeMarks;
        this.IsFilterActive = source.IsFilterActive;
    }

    /// <summary>
    /// Fires the change event.
    /// </summary>
    /// <param name="property">The changed design property.</param>
    private void FireChangedEvent(KnittingElementFilterOptionProperties property)
    {
        // Handlers are held through UiWeakEvent, so subscribing does not keep subscribers alive.
        this.changedEvent.FireEvent(this, new EventArgs<KnittingElementFilterOptionProperties>(property));
    }
}
