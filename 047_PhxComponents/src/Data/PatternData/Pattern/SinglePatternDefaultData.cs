/*
 * Holds the default settings of a single pattern (knitting technology, filling knitting and
 * pattern elements, color, width and height) together with owned comb-and-clamp, start and
 * state-control sub-objects, and reads and writes them as XML. Each public setter stores a value
 * and raises Changed, naming the property, only when the value actually differs. The sub-objects
 * are handed this instance, and the SetModified and Update…Used calls it receives are passed
 * straight on to the owning pattern collection. Save takes its storage version from the schema,
 * while Load takes it from the node's version attribute and fills the fields directly without
 * going through the setters.
 */
using System;
using System.Data;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Pattern;

internal class SinglePatternDefaultData : ISinglePatternDefaultData, IModifyEnqueue
{
    /// <summary>
    /// Owning collection that receives every SetModified and Update…Used call made on this
    /// instance.
    /// </summary>
    private readonly PatternCollection patternCollection;
    private readonly StartData startData;
    private readonly CombAndClampData combAndClampData;

    /// <summary>
    /// Only its Key takes part in change detection and in saving; Save writes the key as an int and
    /// leaves it out when it is 0.
    /// </summary>
    private Key16 color;
    private UnionKeKeyOrId fillingKnittingElement;
    /// <summary>
    /// Together with width this decides IsEmpty; a value of 0 is treated as unset and is not
    /// written by Save.
    /// </summary>
    private int height;
    private int width;
    /// <summary>
    /// Neither Save nor Load touches this field, and its setter raises no Changed event.
    /// </summary>
    private bool unevenNeedleCount;
    private KnittingTechnology knittingTechnology;
    private UnionKeKeyOrId fillingPatternElement;
    /// <summary>
    /// Stores the handlers registered through the Changed event.
    /// </summary>
    private readonly WeakEvent changedEvent = new();
    /// <summary>
    /// Written by Save only under version 2, and only once IsInitialized is true; read back from a
    /// D2 child in version 2.
    /// </summary>
    private readonly DefaultControlDataOfState defaultControlDataOfState = new();

    /// <summary>
    /// Both sub-objects receive this instance, so their modification and usage notifications can
    /// reach the forwarding methods below and from there the collection.
    /// </summary>
    public SinglePatternDefaultData([NotNull] PatternCollection patternCollection)
    {
        this.patternCollection = patternCollection;
        combAndClampData = new CombAndClampData(this);
        startData = new StartData(this);
    }

    /// <summary>
    /// Each raise carries the single SinglePatternDefaultProperties value whose setter actually
    /// changed the stored value.
    /// </summary>
    public event EventHandler<EventArgs<SinglePatternDefaultProperties>> Changed
    {
        add => changedEvent.Add(value);
        remove => changedEvent.Remove(value);
    }

    /// <summary>
    /// The explicit interface member exposes the collection through its interface, while the
    /// internal property gives code in this assembly the concrete type.
    /// </summary>
    IPatternCollection ISinglePatternDefaultData.PatternCollection => patternCollection;
    [NotNull]
    internal PatternCollection PatternCollection => patternCollection;

    public Key16 Color
    {
        get => color;
        set
        {
            // Only the keys are compared: assigning a Key16 with the same Key but other differing
            // members is ignored entirely, neither stored nor announced.
            if (color.Key != value.Key)
            {
                color = value;
                FireChangedEvent(SinglePatternDefaultProperties.Color);
            }
        }
    }

    public IDefaultControlDataOfState DefaultControlDataOfState => defaultControlDataOfState;

    public ICombAndClampData CombAndClampData => combAndClampData;

    public UnionKeKeyOrId FillingKnittingElement
    {
        get => fillingKnittingElement;
        set
        {
            // Assigning an equal value does nothing, so setting the same element twice raises
            // Changed only once.
            if (fillingKnittingElement != value)
            {
                fillingKnittingElement = value;
                FireChangedEvent(SinglePatternDefaultProperties.FillingKnittingElement);
            }
        }
    }

    public UnionKeKeyOrId FillingPatternElement
    {
        get => fillingPatternElement;
        set
        {
            if (fillingPatternElement != value)
            {
                fillingPatternElement = value;
                FireChangedEvent(SinglePatternDefaultProperties.FillingPatternElement);
            }
        }
    }

    public int Height
    {
        get => height;
        set
        {
            if (height != value)
            {
                // Height and Width are accepted without a range check; a 0 makes IsEmpty true
                // again.
                height = value;
                FireChangedEvent(SinglePatternDefaultProperties.Height);
            }
        }
    }

    public int Width
    {
        get => width;
        set
        {
            if (width != value)
            {
                width = value;
                FireChangedEvent(SinglePatternDefaultProperties.Width);
            }
        }
    }

    public bool UnevenNeedleCount
    {
        get => unevenNeedleCount;
        set
        {
            if (UnevenNeedleCount != value)
            {
                unevenNeedleCount = value;
            }
        }
    }

    /// <summary>
    /// Example: width 10 and height 0 gives true; width 10 and height -3 gives false, because only
    /// exact zeros count as empty.
    /// </summary>
    public bool IsEmpty => width == 0 || height == 0;

    public KnittingTechnology KnittingTechnology
    {
        get => knittingTechnology;
        set
        {
            if (knittingTechnology != value)
            {
                knittingTechnology = value;
                FireChangedEvent(SinglePatternDefaultProperties.KnittingTechnology);
            }
        }
    }

    IStartData ISinglePatternDefaultData.StartData => startData;

    [NotNull]
    internal StartData StartData => startData;

    /// <summary>
    /// Lets the sub-objects mark the whole collection as modified through this object.
    /// </summary>
    public void SetModified() => patternCollection.SetModified();

    /// <summary>
    /// This and the following Update…Used methods forward their arguments unchanged, source
    /// included, so usage tracking is done by the collection.
    /// </summary>
    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
        => patternCollection.UpdateModuleUsed(oldValue, newValue, source);

    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        => patternCollection.UpdateColorArrangementUsed(oldValue, newValue, source);

    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        => patternCollection.UpdateModuleArrangementUsed(oldValue, newValue, source);

    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        => patternCollection.UpdatePatternElementUsed(oldValue, newValue, source);

    public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
        => patternCollection.UpdateYarnElementUsed(oldValue, newValue, source);

    public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source) => patternCollection.UpdateTableUsed(oldKey, newKey, targetTableKind, source);

    /// <summary>
    /// Wraps the property in event args and raises it through changedEvent with this instance as
    /// sender.
    /// </summary>
    private void FireChangedEvent(SinglePatternDefaultProperties property) => changedEvent.FireEvent(this, new EventArgs<SinglePatternDefaultProperties>(property));

    /// <summary>
    /// The schema entry for dataset172 selects the format: -1 stores nothing and returns null, 1
    /// and 2 write the layouts below, and any other value throws.
    /// </summary>
    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        switch (schema[StorageDataIdentifier.dataset172])
        {
            case -1:
                return null;
            case 1:
                // s0 is written unconditionally in both versions, so in versions 1 and 2
                // targetNode always ends with at least one attribute and is returned.
                if (true /* knittingTechnology != KnittingTechnology.Default: other version, KnittingTechnology holds no Default */)
                {
                    targetNode.SetAttributeValue("s0", knittingTechnology);
                }
                // Empty filling elements, a zero color key and zero sizes are omitted; on Load the
                // matching fields then keep whatever value they already had.
                if (!fillingKnittingElement.IsEmpty)
                {
                    targetNode.SetAttributeValue("s1", fillingKnittingElement);
                }
                if (!fillingPatternElement.IsEmpty)
                {
                    targetNode.SetAttributeValue("t2", fillingPatternElement);
                }
                if (color.Key != 0)
                {
                    targetNode.SetAttributeValue("s2", (int)color.Key);
                }
                if (width != 0)
                {
                    targetNode.SetAttributeValue("s3", width);
                }
                if (height != 0)
                {
                    targetNode.SetAttributeValue("s4", height);
                }
                // combAndClampData is assigned in the constructor, so a t0 child is always added
                // here.
                if (combAndClampData != null)
                    targetNode.Add(combAndClampData.Save(schema, new YElement("t0")));
                // The start child is written only when a start element is set.
                if (!startData.StartElementKeyOrId.IsEmpty)
                    targetNode.Add(startData.Save(schema, new YElement("t1")));
                // The version marker v is stamped after the content, so Load can pick the matching
                // branch.
                if (targetNode.HasAttributes || targetNode.HasElements)
                    targetNode.SetAttributeValue("v", 1);
                break;
            case 2:
                // Version 2 writes the same attributes and children as version 1, adds the t3
                // child for state control data, and stamps v as 2.
                if (true /* knittingTechnology != KnittingTechnology.Default: other version, KnittingTechnology holds no Default */)
                {
                    targetNode.SetAttributeValue("s0", knittingTechnology);
                }
                if (!fillingKnittingElement.IsEmpty)
                {
                    targetNode.SetAttributeValue("s1", fillingKnittingElement);
                }
                if (color.Key != 0)
                {
                    targetNode.SetAttributeValue("s2", (int)color.Key);
                }
                if (width != 0)
                {
                    targetNode.SetAttributeValue("s3", width);
                }
                if (height != 0)
                {
                    targetNode.SetAttributeValue("s4", height);
                }
                if (combAndClampData != null)
                    targetNode.Add(combAndClampData.Save(schema, new YElement("t0")));
                if (!startData.StartElementKeyOrId.IsEmpty)
                    targetNode.Add(startData.Save(schema, new YElement("t1")));
                if (!fillingPatternElement.IsEmpty)
                {
                    targetNode.SetAttributeValue("t2", fillingPatternElement);
                }
                // Uninitialized state control data produces no t3 child, so Load finds no D2
                // element and leaves that object as it was.
                if (defaultControlDataOfState.IsInitialized)
                {
                    targetNode.Add(defaultControlDataOfState.Save(schema, new YElement("t3")));
                }
                if (targetNode.HasAttributes || targetNode.HasElements)
                    targetNode.SetAttributeValue("v", 2);
                break;
            default:
                // The message carries the type name and the unsupported version number.
                throw new VersionNotFoundException($"{GetType().FullName}: {schema[StorageDataIdentifier.dataset172]}");
        }
        // Returns null when nothing was written as an attribute, otherwise the filled node.
        return targetNode.HasAttributes ? targetNode : null;
    }

    /// <summary>
    /// Fields are assigned directly through out parameters, so loading raises no Changed events and
    /// skips the setters' comparisons. Returns false for a wrong node or a failing child Load; an
    /// unsupported version is reported but still yields true.
    /// </summary>
    public bool Load(YElement node)
    {
        switch (node.VersionAttribute())
        {
            case -1:
                // A node without a usable version attribute is reported as the wrong node, and
                // loading stops here.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                // Each attribute is dispatched by its XmlKind; a bad value is reported and the
                // loop moves on, so one invalid attribute does not stop the rest from loading.
                for (XmlKind i = node.AttribIteratorXmlKindFirst(); i != XmlKind.None; i = node.AttribIteratorXmlKindNext())
                {
                    switch (i)
                    {
                        // This kind is skipped silently, unlike unknown kinds, which draw a
                        // warning.
                        case XmlKind.XlinkStyle_Kta:
                            break;
                        case XmlKind.Kt:
                            // Enum.TryParse sets knittingTechnology to the enum's default value
                            // when parsing fails, so invalid text both reports an error and resets
                            // the field.
                            if (!node.AttribIteratorValue(out string textKt_) || !Enum.TryParse(textKt_, out knittingTechnology))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.Kea:
                            if (!node.AttribIteratorValue(out string textKea_) || !UnionKeKeyOrId.TryParse(textKea_, out fillingKnittingElement))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.Mee:
                            if (!node.AttribIteratorValue(out string textMee_) || !UnionKeKeyOrId.TryParse(textMee_, out fillingPatternElement))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.Mea:
                            if (!node.AttribIteratorValue(out string textMea_) || !Key16.TryParse(textMea_, out color))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.Wd:
                            // Width is read as-is with no range check, so a negative number is
                            // accepted.
                            if (!node.AttribIteratorValue(out width))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.Nrdl:
                            if (!node.AttribIteratorValue(out height))
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            break;
                        default:
                            // Unknown attributes are reported as ignored and otherwise left alone.
                            FileReportWriter.AddWarning(node.Name.LocalName, i, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                // Child elements are read after the attributes; a failing child Load ends the
                // whole Load with false, and fields already read stay assigned.
                for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement item); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(item))
                {
                    switch (kind)
                    {
                        // D0 feeds the comb-and-clamp data, D1 the start data.
                        case XmlKind.D0:
                            if (!combAndClampData.Load(item))
                                return false;
                            break;
                        case XmlKind.D1:
                            if (!startData.Load(item))
                            {
                                return false;
                            }
                            break;
                        default:
                            // Unknown child elements are reported by name as ignored.
                            FileReportWriter.AddWarning(node.Name.LocalName, item.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;
            case 2:
                // Version 2 reads the same attributes as version 1 and differs only in accepting
                // the D2 child below.
                for (XmlKind i = node.AttribIteratorXmlKindFirst(); i != XmlKind.None; i = node.AttribIteratorXmlKindNext())
                {
                    switch (i)
                    {
                        case XmlKind.XlinkStyle_Kta:
                            break;
                        case XmlKind.Kt:
                            if (!node.AttribIteratorValue(out string textKt_) || !Enum.TryParse(textKt_, out knittingTechnology))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.Kea:
                            if (!node.AttribIteratorValue(out string textKea_) || !UnionKeKeyOrId.TryParse(textKea_, out fillingKnittingElement))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.Mee:
                            if (!node.AttribIteratorValue(out string textMee_) || !UnionKeKeyOrId.TryParse(textMee_, out fillingPatternElement))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.Mea:
                            if (!node.AttribIteratorValue(out string textMea_) || !Key16.TryParse(textMea_, out color))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.Wd:
                            if (!node.AttribIteratorValue(out width))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.Nrdl:
                            if (!node.AttribIteratorValue(out height))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, i, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, i, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement item); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(item))
                {
                    switch (kind)
                    {
                        case XmlKind.D0:
                            if (!combAndClampData.Load(item))
                                return false;
                            break;
                        case XmlKind.D1:
                            if (!startData.Load(item))
                            {
                                return false;
                            }
                            break;
                        // Only version 2 recognises D2; in a version 1 node such a child falls to
                        // the default case and is ignored with a warning.
                        case XmlKind.D2:
                            if (!defaultControlDataOfState.Load(item))
                            {
                                return false;
                            }
                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, item.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;
            default:
                // An unsupported version is reported, nothing is read, and control still falls
                // through to return true.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                break;
        }
        return true;
    }
}
