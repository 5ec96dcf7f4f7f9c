/*
 * Holds one transfer casting-off combine instruction as a pattern state entry and converts it to
 * and from a versioned attribute node and plain text. The nullable getter hides the stored value
 * while the inherited auto or transparent flag is set. The setter makes the entry explicit by
 * clearing both flags. Save writes the instruction as c0 only for explicit entries. Load restores
 * it along with the flags and sends bad or unknown attributes to the file report.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.State
{
    internal class ControlDataTransferCastingOffCombine : ControlDataBase, IControlDataTransferCastingOffCombine, IControlDataTransferCastingOffCombineRw
    {
        #region Fields

        /// <summary>
        /// The stored instruction is kept while a flag hides it, and IsEqual still compares it.
        /// </summary>
        private IControlDataEnums.TransferCastingOffCombine transferCastingOffCombineInstruction;
        #endregion

        #region Constructors

        public ControlDataTransferCastingOffCombine()
            : base()
        {
        }

        /// <summary>
        /// Sets the instruction and passes false to the base constructor, unlike the parameterless
        /// form.
        /// </summary>
        public ControlDataTransferCastingOffCombine(IControlDataEnums.TransferCastingOffCombine value)
            : base(false)
        {
            this.transferCastingOffCombineInstruction = value;
        }

        #endregion

        #region Methods
        public IControlDataTransferCastingOffCombineRw GetWriteable()
        {
            // With IsUndoAbility set the caller gets the object PhxClone returns; without it,
            // writes through the result change this instance.
            return IsUndoAbility ? (IControlDataTransferCastingOffCombineRw)PhxClone() : this;
        }

        #endregion

        #region Overrides

        public override ControlDataKind Kind
        {
            get
            {
                return ControlDataKind.TransferCastingOffCombine;
            }
        }

        public override void Reset()
        {
            // Resets only the instruction, to the enum default; the flags stay as they are.
            this.transferCastingOffCombineInstruction = default(IControlDataEnums.TransferCastingOffCombine);
        }

        public IControlDataEnums.TransferCastingOffCombine? TransferCastingOffCombineInstruction
        {
            get
            {
                // Null whenever either flag is set, whatever instruction is stored.
                return this.isAuto || this.isTransparent ? null : new IControlDataEnums.TransferCastingOffCombine?(this.transferCastingOffCombineInstruction);
            }
        }
        public void SetTransferCastingOffCombineInstruction(IControlDataEnums.TransferCastingOffCombine value)
        {
            // A flag being set forces the write even for an unchanged value, so setting the stored
            // instruction on an auto entry turns it into an explicit one.
            if (this.transferCastingOffCombineInstruction != value || this.isAuto || this.isTransparent)
            {
                this.transferCastingOffCombineInstruction = value;
                this.isAuto = false;
                this.isTransparent = false;
            }
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Version -1 means this kind is not saved and returns null; 1 is the only version
            // written, and anything else throws.
            int version = schema[StorageDataIdentifier.dataset148];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    this.Save(version, targetNode);
                    // Auto or transparent entries keep only what the base Save wrote, so no c0
                    // appears for them.
                    if (!this.isAuto && !this.isTransparent)
                        targetNode.SetAttributeValue("c0", this.transferCastingOffCombineInstruction);
                    break;
                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
            }

            // The node is returned only when HasElementsOrAttributesExceptV reports content;
            // otherwise the result is null.
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        public override bool Load(YElement node)
        {
            // -1 is reported as a wrong node and is the only case returning false; an unknown
            // version is logged and returns true with nothing read.
            int version = node.VersionAttribute();
            switch (version)
            {
                case -1:
                    PatternData.FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), PatternData.FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    // Attributes are read in node order until the iterator yields -1; a field with
                    // no attribute keeps its previous value.
                    for (XmlKind key = node.AttribIteratorXmlKindFirst(); (int)key != -1; key = node.AttribIteratorXmlKindNext())
                    {
                        switch (key)
                        {
                            case XmlKind.Versioned_version:
                            case XmlKind.Versioned_attribute2:
                            case XmlKind.Versioned_attribute3:
                            case XmlKind.Versioned_attribute4:
                            case XmlKind.Versioned_attribute5:
                            case XmlKind.Versioned_attribute6:
                            case XmlKind.Versioned_attribute7:
                            case XmlKind.Versioned_attribute8:
                            case XmlKind.Versioned_attribute9:
                            case XmlKind.Versioned_extension:
                                break;
                            case XmlKind.TransferCastingOffCombine_transferCastingOffCombineInstruction:
                                // When the text is read but does not parse, Enum.TryParse leaves
                                // the field at the enum default; either failure is reported as an
                                // invalid value.
                                if (node.AttribIteratorValue(out string text) && Enum.TryParse<IControlDataEnums.TransferCastingOffCombine>(text, out this.transferCastingOffCombineInstruction))
                                    break;
                                PatternData.FileReportWriter.AddError(node.Name.LocalName, key, PatternData.FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.Versioned_isAuto:
                                // A flag that does not read as a bool is reported under the node
                                // name.
                                if (!node.AttribIteratorValue(out this.isAuto))
                                    PatternData.FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, PatternData.FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.Versioned_isTransparent:
                                if (!node.AttribIteratorValue(out this.isTransparent))
                                    PatternData.FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, PatternData.FileReport.ErrorType.InvalidValue);
                                break;
                            default:
                                // Unknown attribute kinds only raise an ignored-value warning.
                                PatternData.FileReportWriter.AddWarning(node.Name.LocalName, key, PatternData.FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                default:
                    PatternData.FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", PatternData.FileReport.ErrorType.InvalidValue);
                    break;
            }

            return true;
        }

        public override bool Parse(string text)
        {
            // Takes the whole text as the instruction; on failure the field is left at the enum
            // default and false is returned, and the flags are untouched.
            return Enum.TryParse<IControlDataEnums.TransferCastingOffCombine>(text, out this.transferCastingOffCombineInstruction);
        }

        #endregion

        #region Internal Methods

        internal override bool IsEqual(ControlDataBase other)
        {
            CompareResult baseResult = ControlDataBase.BaseIsEqual(this, other);
            if (baseResult != CompareResult.CheckForDetails)
                return baseResult == CompareResult.Equal;

            // Reached only when the base comparison returns CheckForDetails; the stored
            // instructions then decide, even when a flag hides them.
            return this.transferCastingOffCombineInstruction == ((ControlDataTransferCastingOffCombine)other).transferCastingOffCombineInstruction;
        }

        #endregion
    }
}
