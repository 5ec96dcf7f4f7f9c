using System;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Represents the knitting layer per column.
/// </summary>
internal class ControlDataColumnKwLayer: ControlDataBase, IControlDataColumnKwLayerRw
{
    private KwLayer knittingLayer;

    /// <summary>
    /// Initializes a new instance of the <see cref="ControlDataColumnKwLayer"/> class.
    /// </summary>
    public ControlDataColumnKwLayer():
        base(true)
    {
        // A default instance starts with the middle-of-needle-bed layer.
        Reset();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ControlDataColumnKwLayer"/> class.
    /// </summary>
    /// <param name="knittingLayer">The knitting layer.</param>
    public ControlDataColumnKwLayer(KwLayer knittingLayer):
        base(false)
    {
        this.knittingLayer = knittingLayer;
    }

    /// <summary>
    /// Gets a copy of itself to read and write the values.
    /// </summary>
    /// <returns>IControlDataColumnKwLayerRw.</returns>
    public IControlDataColumnKwLayerRw GetWriteable()
    {
        // With undo enabled, edits go to a clone so the original stays available for undo, and
        // otherwise the instance is edited in place.
        if (IsUndoAbility)
        {
            return (IControlDataColumnKwLayerRw)PhxClone();
        }

        return this;
    }

    /// <summary>
    /// Gets the type of this value controlData.
    /// </summary>
    /// <value>The kind.</value>
    public override ControlDataKind Kind => ControlDataKind.ColumnKwLayer;

    /// <summary>
    /// Resets this instance.
    /// </summary>
    public override void Reset()
    {
        // knittingLayer = KwLayer.MiddleOfNeedlebed; (other version: KwLayer holds no MiddleOfNeedlebed)
    }

    /// <summary>
    /// Gets the knitting layer.
    /// </summary>
    /// <value>The knitting layer.</value>
    public KwLayer? KnittingLayer =>
        isAuto || isTransparent
        ? null // Nullable<KwLayer>(null)
        : knittingLayer; // implicitly converted to Nullable<KwLayer>

    /// <summary>
    /// Sets the knitting layer.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetKnittingLayer(KwLayer value)
    {
        // The flags are part of the check, so an automatic or transparent column still accepts a
        // layer equal to the stored one and drops its flags.
        if (knittingLayer != value || isAuto || isTransparent)
        {
            knittingLayer = value;
            // Setting a concrete layer clears both flags, so KnittingLayer stops returning null.
            isAuto = isTransparent = false;
        }
    }

    /// <summary>
    /// Save data into an XElement.
    /// </summary>
    /// <param name="schema">Schema to decides what to save.</param>
    /// <param name="targetNode">Node into which to save.</param>
    /// <returns>XElement or null if schema shows it isn't requested.</returns>
    public override YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        // A version of -1 means this dataset is neither saved nor read.
        int version = schema[StorageDataIdentifier.dataset112];
        switch (version)
        {
            case -1:
                return null; // not saving or reading
            case 1:
                {
                    Save(version, targetNode); // adds version attribute
                    if (!isAuto && !isTransparent)
                    {
                        // Automatic or transparent columns write no c0, and on reload the field
                        // keeps whatever it held before loading.
                        targetNode.SetAttributeValue("c0", knittingLayer);
                    }
                }
                break;
            default:
                throw new VersionNotFoundException($"{this.GetType().FullName}: {version}");
        }

        // Returns null when only the version attribute was written, for example for an automatic
        // or transparent column, so callers can leave out an element with no content.
        return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
    }

    /// <summary>
    /// Load data from an XElement.
    /// </summary>
    /// <param name="node">Node to load from.</param>
    public override bool Load(YElement node)
    {
        switch (node.VersionAttribute())
        {
            case -1:
                // Returning false marks this node as the wrong kind, as opposed to a known node
                // holding a bad value.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                break;
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
                // An unknown version is reported, yet true is returned and no attributes are read,
                // so the instance keeps its current values.
                return true;
        }

        // Each attribute kind is handled separately, so one bad value is reported and the
        // remaining attributes still load.
        for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
        {
            switch (kind)
            {
                // These kinds are accepted and skipped without a warning, and any other kind is
                // reported as ignored.
                case XmlKind.la: // VersionAttribute
                case XmlKind.d8:
                case XmlKind.d9:
                case XmlKind.da:
                case XmlKind.db:
                case XmlKind.dc:
                case XmlKind.dd:
                case XmlKind.de:
                case XmlKind.df:
                case XmlKind.lb:
                    continue;
                case XmlKind.c0: // knittingLayer
                    string layer;
                    // If parsing fails, TryParse leaves the field at the default value, not its
                    // previous value.
                    if (node.AttribIteratorValue(out layer) && Enum.TryParse(layer, out knittingLayer))
                    {
                        continue;
                    }

                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                    continue;
                case XmlKind.ta: // isAuto
                    if (!node.AttribIteratorValue(out isAuto))
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                    }

                    continue;
                case XmlKind.d7: // isTransparent
                    if (!node.AttribIteratorValue(out isTransparent))
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                    }

                    continue;
                default:
                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                    continue;
            }
        }

        return true;
    }

    /// <summary>
    /// Parses the specified text.
    /// </summary>
    /// <param name="text">The text.</param>
    public override bool Parse(string text)
    {
        // This sets only the layer and leaves the automatic and transparent flags as they are.
        return Enum.TryParse(text, out knittingLayer);
    }

    /// <summary>
    /// Determines whether two instances of <see cref="ControlDataBase"/> are equal.
    /// </summary>
    /// <param name="other">The other.</param>
    /// <returns><c>true</c> if equal, <c>false</c> otherwise.</returns>
    internal override bool IsEqual(ControlDataBase other)
    {
        switch (BaseIsEqual(this, other))
        {
            case CompareResult.Unequal:
                return false; // base says the two are different
            case CompareResult.Equal:
                return true; // base says these reference the same instance
        }

        var other0 = (ControlDataColumnKwLayer)other;

        // Only the stored layer is compared here, so any other differences, such as the flags,
        // must be caught by BaseIsEqual.
        return knittingLayer == other0.knittingLayer;
    }
}
