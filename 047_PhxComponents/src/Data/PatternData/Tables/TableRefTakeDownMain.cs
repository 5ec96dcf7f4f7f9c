/*
 * Keeps the take-down main items, hands out free WMF indexes, and holds two display flags that
 * default to true and raise TablePropertyChanged when they change. Save writes the base table
 * first and then the flags, storing a flag only when it is false. Load reads the flags back from
 * the same child element after the base load. Saving writes nothing for knitting element and color
 * arrangement projects whose first module or arrangement is marked as firmware.
 */
using System.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
///   Collection of <see cref="TableItemRefTakeDownMain"/>.
/// </summary>
internal class TableRefTakeDownMain(
    // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (declaration)
    [NotNull] PatternProjectData patternProject)
    : TableRefParameterBase<ITableItemRefTakeDownMain>(patternProject), ITableRefTakeDownMain
{
    /// <summary>
    /// Backs TablePropertyChanged: the add and remove accessors forward to it, and the flag setters
    /// fire it.
    /// </summary>
    private readonly WeakEvent tablePropertyChangedEvent = new();
    /// <summary>
    /// Both flags start true and Save writes one only when it is false, so an attribute missing on
    /// load leaves the flag at its current value.
    /// </summary>
    private bool isShowWMFData = true;
    private bool isShowWBFData = true;

    /// <inheritdoc />
    public event EventHandler<EventArgs<TableRefTakeDownMainProperties>>? TablePropertyChanged
    {
        add => tablePropertyChangedEvent.Add(value!);
        remove => tablePropertyChangedEvent.Remove(value!);
    }

    /// <inheritdoc />
    public override ITableItemRefTakeDownMain CreateItem()
        // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (create)
        => new TableItemRefTakeDownMain(null);

    /// <inheritdoc />
    public override TableKind Kind => TableKind.TakeDownMain;

    /// <summary>
    /// Returns the lowest of 1 to 50 not used as WMFIndex, for example 2 when 1 and 3 are used;
    /// null means all 50 are taken.
    /// </summary>
    public ushort? GetNextFreeWMFIndex()
    {
        if (items.Count == 0)
        {
            return 1;
        }

        for (ushort index = 1; index <= 50; index++)
        {
            if (Items.All(a => a.WMFIndex != index))
            {
                return index;
            }
        }
        return null;
    }

    public bool IsShowWMFData
    {
        get => isShowWMFData;
        set
        {
            // The event fires only on a real change and names the flag that changed, so setting
            // the same value twice notifies once.
            if (isShowWMFData != value)
            {
                isShowWMFData = value;
                tablePropertyChangedEvent.FireEvent(this, new EventArgs<TableRefTakeDownMainProperties>(TableRefTakeDownMainProperties.IsShowWMFData));
            }
        }
    }

    public bool IsShowWBFData
    {
        get => isShowWBFData;
        set
        {
            if (isShowWBFData != value)
            {
                isShowWBFData = value;
                tablePropertyChangedEvent.FireEvent(this, new EventArgs<TableRefTakeDownMainProperties>(TableRefTakeDownMainProperties.IsShowWBFData));
            }
        }
    }

    #region Load, Save

    /// <inheritdoc />
    public override System.Xml.Linq.YElement? Save(IStorageSchema schema, System.Xml.Linq.YElement targetNode)
    {
        // With version -1 for dataset011 only the base save runs, and its result is returned as it
        // is.
        int version = schema[StorageDataIdentifier.dataset011];
        if (version == -1)
        {
            return base.Save(schema, targetNode);
        }

        if (version == 1)
        {
            // Don't save Wirdfands data for modules and patterns, the firmware doesn't know anything about it
            switch (PatternProject.ProjectKind)
            {
                // Returning null here writes nothing for this table, not even the base items.
                case PatternProjectKind.KnittingElement:
                    if (PatternProject.ModuleCollection.ModuleRegionHosts[0].Module.MetaData.IsFirmware)
                    {
                        return null;
                    }
                    break;

                case PatternProjectKind.ColorArrangement:
                    if (PatternProject.ColorArrangementCollection.ColorArrangements[0].MetaData.IsFirmware)
                    {
                        return null;
                    }
                    break;

                // case PatternProjectKind.Machine: (other version: PatternProjectKind holds no Machine, FitStylesheet)
                    // if (PatternProject.ModuleArrangementCollection.ModuleArrangements[0].MetaData.IsFirmware)
                    // {
                        // return null;
                    // }
                    // break;

                // case PatternProjectKind.FitStylesheet:
                    // if (PatternProject.PatternElementCollection.PatternElements[0].MetaData.IsFirmware)
                    // {
                        // return null;
                    // }
                    // break;
            }

            // The base writes the items into targetNode; its return value is not needed because
            // targetNode is checked directly below.
            _ = base.Save(schema, targetNode);

            var tbNode = new System.Xml.Linq.YElement("tb");
            // Only false flags are stored, as t0 for WMF and t1 for WBF. For example, WMF hidden
            // and WBF shown gives a tb node with only t0 set to false, and two shown flags add no
            // tb node.
            if (!isShowWMFData)
            {
                tbNode.SetAttributeValue("t0", isShowWMFData);
            }
            if (!isShowWBFData)
            {
                tbNode.SetAttributeValue("t1", isShowWBFData);
            }
            if (tbNode.HasAttributes)
            {
                targetNode.Add(tbNode);
            }

            // v is set whenever there are attributes or child elements, so the HasAttributes check
            // on return is true for any node with content, and an empty table gives null.
            if (targetNode.HasAttributes || targetNode.HasElements)
            {
                targetNode.SetAttributeValue("v", version);
            }
        }
        else
        {
            // Any other version is an error here, whereas Load only reports an unknown version.
            throw new VersionNotFoundException(GetType().FullName + ": " + version);
        }

        return targetNode.HasAttributes ? targetNode : null;
    }

    /// <inheritdoc />
    public override bool Load(System.Xml.Linq.YElement node)
    {
        int version = node.VersionAttribute();
        if (version == -1)
        {
            FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
            return false;
        }

        if (version == 1)
        {
            if (!base.Load(node))
            {
                return false;
            }

            // Walks every child element; only the take-down element holds the flags, and other
            // kinds are passed over.
            System.Xml.Linq.XmlKind elementKind = node.ElementIteratorXmlKindFirst(out System.Xml.Linq.YElement elementNode);
            while (elementKind != System.Xml.Linq.XmlKind.None)
            {
                if (elementKind is System.Xml.Linq.XmlKind.TableItemTableTakedown)
                {
                    // The flag attributes are read from elementNode through its attribute iterator.
                    for (System.Xml.Linq.XmlKind kind = elementNode.AttribIteratorXmlKindFirst(); kind != System.Xml.Linq.XmlKind.None; kind = elementNode.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case System.Xml.Linq.XmlKind.AttributeTableTakedownTable0:
                                // A value that cannot be read is reported without stopping, so the
                                // remaining attributes and elements are still read.
                                if (!elementNode.AttribIteratorValue(out isShowWMFData))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            case System.Xml.Linq.XmlKind.AttributeTableTakedownTable1:
                                if (!elementNode.AttribIteratorValue(out isShowWBFData))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;
                        }
                    }
                }

                elementKind = node.ElementIteratorXmlKindNext(elementNode);
            }
        }
        else
        {
            // An unknown version is reported but still returns true, with nothing loaded.
            FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
        }

        return true;
    }
    #endregion
}
