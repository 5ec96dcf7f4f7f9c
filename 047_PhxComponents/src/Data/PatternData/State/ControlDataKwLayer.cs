/*
 * Keeps a KwLayer enum value as a control-data entry that can also be auto or transparent through
 * the flags shared with ControlDataBase. KnittingLayer exposes the layer only when neither flag is
 * set, and SetKnittingLayer stores a layer and clears both flags. Save writes c0 for concrete
 * entries under the dataset112 schema version. Load reads c0, b0 and b1 from a version-1 node, and
 * Parse reads the layer from its name. Before editing, callers obtain the target through
 * GetWriteable, which returns the PhxClone result when IsUndoAbility is set.
 */
using Phx;
using Phx.Components.Data.PatternData;
using System;
using System.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State {
    class ControlDataKwLayer : ControlDataBase, IControlDataKwLayerRw {

        #region Fields

        /// <summary>
        /// Stays as it is while isAuto or isTransparent hides it from KnittingLayer.
        /// </summary>
        private KwLayer knittingLayer;

        #endregion

        #region Construction

        /// <summary>
        /// Unlike the value constructor, this one passes true to the base.
        /// </summary>
        public ControlDataKwLayer() : base(true) {
            Reset();
        }

        /// <summary>
        /// Passes false to the base and takes the given layer as the stored value.
        /// </summary>
        public ControlDataKwLayer(KwLayer knittingLayer) : base(false) {
            this.knittingLayer = knittingLayer;
        }

        /// <summary>
        /// When IsUndoAbility is set, edits are meant to go through the returned PhxClone result;
        /// otherwise they go to this instance.
        /// </summary>
        public IControlDataKwLayerRw GetWriteable() {
            if (IsUndoAbility)
                return (IControlDataKwLayerRw)PhxClone();
            return this;
        }

        #endregion

        #region Properties

        public override ControlDataKind Kind => ControlDataKind.KwLayer;

        #endregion

        #region Access methods

        public override void Reset() {
            // knittingLayer = KwLayer.Normal; (other version: KwLayer holds no "nothing" value)
        }

        /// <summary>
        /// Auto or transparent entries give null here even though knittingLayer still holds a
        /// layer.
        /// </summary>
        public KwLayer? KnittingLayer
            => isAuto || isTransparent ? null : (KwLayer?)knittingLayer;

        public void SetKnittingLayer(KwLayer value) {
            // Equal layers still pass while a flag is set, so setting the current layer on an auto
            // entry turns it concrete; a concrete entry given its own layer again is left
            // unchanged.
            if (knittingLayer != value || isAuto || isTransparent) {
                knittingLayer = value;
                isAuto = false;
                isTransparent = false;
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// dataset112 selects the version: -1 skips saving and returns null, 1 saves the base part
        /// and then c0, and other numbers throw VersionNotFoundException.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode) {
            int version = schema[StorageDataIdentifier.dataset112];
            switch (version) {
            case -1:
                return null;
            case 1:
                Save(version, targetNode);
                if (!isAuto && !isTransparent)
                    targetNode.SetAttributeValue("c0", knittingLayer);
                break;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            // If HasElementsOrAttributesExceptV is false the node is not returned and the caller
            // receives null.
            if (!targetNode.HasElementsOrAttributesExceptV)
                return null;
            return targetNode;
        }

        #endregion

        #region Load, Parse

        /// <summary>
        /// Returns false only for a missing version, after logging WrongNode; an unsupported
        /// version logs InvalidValue and returns true without reading any attribute.
        /// </summary>
        public override bool Load(YElement node) {
            int version = node.VersionAttribute();
            switch (version) {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                // Absent attributes leave their fields as they were before Load; unknown ones only
                // add a ValueIgnored warning.
                for (XmlKind attrKind = node.AttribIteratorXmlKindFirst(); attrKind != XmlKind.EndOfList; attrKind = node.AttribIteratorXmlKindNext())
                    switch (attrKind) {
                    default: FileReportWriter.AddWarning(node.Name.LocalName, attrKind, FileReport.WarningType.ValueIgnored); break;
                    case XmlKind.Comment: break;
                    case XmlKind.ExportVersionAttribute: break;
                    case XmlKind.RuleNameAttribute: break;
                    case XmlKind.UnitAttribute: break;
                    case XmlKind.RepeatOriginXAttribute: break;
                    case XmlKind.RepeatOriginYAttribute: break;
                    case XmlKind.RepeatOffsetXAttribute: break;
                    case XmlKind.RepeatOffsetYAttribute: break;
                    case XmlKind.VersionAttribute: break;
                    case XmlKind.UserMemoAttribute: break;
                    case XmlKind.c0: {
                        string value;
                        // A value that cannot be read or that Enum.TryParse rejects logs
                        // InvalidValue and loading moves on to the next attribute.
                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out knittingLayer))
                            FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue, false);
                    }
                    break;
                    case XmlKind.b0: {
                        if (!node.AttribIteratorValue(out isAuto))
                            FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                    }
                    break;
                    case XmlKind.b1: {
                        if (!node.AttribIteratorValue(out isTransparent))
                            FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                    }
                    break;
                    }
                break;
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
                break;
            }

            return true;
        }

        public override bool Parse(string text) {
            // Enum.TryParse is case-sensitive and also takes numeric strings; on failure the layer
            // becomes the enum's default value and false is returned.
            return Enum.TryParse(text, out knittingLayer);
        }

        #endregion

        #region IsEqual

        /// <summary>
        /// Only a CheckForDetails result from BaseIsEqual leads to comparing the layers.
        /// </summary>
        internal override bool IsEqual(ControlDataBase other) {
            var test = ControlDataBase.BaseIsEqual(this, other);
            if (test != CompareResult.CheckForDetails)
                return test == CompareResult.Equal;

            // other must be a ControlDataKwLayer here; any other class makes the cast throw
            // InvalidCastException.
            ControlDataKwLayer o = (ControlDataKwLayer)other;
            return (knittingLayer == o.knittingLayer);
        }

        #endregion

    }

}
