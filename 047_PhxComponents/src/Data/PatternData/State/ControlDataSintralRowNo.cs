/*
 * Holds one integer row number and saves it as the c0 attribute of a dataset136 node. The number
 * counts as unset while isAuto or isTransparent is true: the Number property returns null and Save
 * leaves c0 out. SetNumber makes the value explicit again by clearing both flags. Parse writes the
 * field directly and leaves the flags as they are. GetWriteable returns a clone for undo-capable
 * instances.
 */
namespace Phx.Components.Data.PatternData.State
{
    #region Usings

    using System;
    using System.Data;

    using Phx.Components.Data.PatternData;

    #endregion

    #region ControlDataSintralRowNo

    internal class ControlDataSintralRowNo : ControlDataBase, IControlDataSintralRowNo, IControlDataSintralRowNoRw
    {
        #region Fields

        #endregion

        #region Ctor

        public ControlDataSintralRowNo()
        {
        }

        /// <summary>
        /// Passes false to the base constructor and stores number as given.
        /// </summary>
        public ControlDataSintralRowNo(int number) : base(false)
        {
            this.number = number;
        }

        #region ControlDataBase implementation

        #region IControlDataSintralRowNoRw implementation

        /// <summary>
        /// With IsUndoAbility set, edits go to a PhxClone copy and this instance stays as it was.
        /// Otherwise this object is returned for direct editing.
        /// </summary>
        public new IControlDataSintralRowNoRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (IControlDataSintralRowNoRw)this.PhxClone();
            }

            return this;
        }
        #endregion

        #endregion

        #endregion

        #region Members

        #region ControlDataBase implementation

        public override ControlDataKind Kind
        {
            get { return ControlDataKind.SintralRowNo; }
        }

        /// <summary>
        /// Sets the number to 0 and leaves isAuto and isTransparent as they are.
        /// </summary>
        public override void Reset()
        {
            this.number = 0;
        }
        #endregion
        /// <summary>
        /// Raw row number. It is kept even while a flag hides it, so clearing the flags through
        /// SetNumber exposes the new value, and IsEqual compares it whatever the flags say.
        /// </summary>
        private int number;

        #region IControlDataSintralRowNo implementation

        /// <summary>
        /// Null whenever either flag is set, even if number holds a value.
        /// </summary>
        public int? Number 
		{
			get 
			{
				if (!this.isAuto && !this.isTransparent)
				{
					return this.number;
				}
				
				return null; 
			}
		}

		public void SetNumber(int value) 
		{
			// The update is skipped only when the value is equal and both flags are already false.
			// Example: with number 5 and isAuto true, SetNumber(5) still runs and clears isAuto,
			// so Number turns from null to 5.
			if (this.number != value || this.isAuto || this.isTransparent)
			{
                this.number = value;
                this.isAuto = false;
                this.isTransparent = false;
			}
		}
        
        #endregion

        #endregion

        #region Save/Load members

        /// <summary>
        /// The schema entry for dataset136 picks the format. -1 writes nothing and returns null, 1
        /// writes, and any other version throws VersionNotFoundException.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int version = schema[StorageDataIdentifier.dataset136];
            switch (version)
            {
                case -1:
                    return null;

                case 1:
                    {
                        this.Save(version, targetNode);

                        // c0 is written only for an explicit number; in auto or transparent state
                        // the node holds no c0.
                        if(!this.isAuto && !this.isTransparent)
                        {
                            targetNode.SetAttributeValue("c0", this.number);
                        }

                        break;
                    }

                default:
                    {
                        throw new VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
                    }
            }

            // Null replaces the node when it holds nothing but its v attribute.
            if (targetNode.HasElementsOrAttributesExceptV == false)
            {
                return null;
            }

            return targetNode;
        }

        /// <summary>
        /// Only a missing version returns false. Unknown versions and unreadable attributes are
        /// reported, and the method returns true.
        /// </summary>
        public override bool Load(YElement node)
        {
            int version = node.VersionAttribute();
            switch (version)
            {
                case -1:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                        return false;
                    }
                case 1:
                    {
                        for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Nothing; xmlKind = node.AttribIteratorXmlKindNext())
                        {
                            switch (xmlKind)
                            {
                                case XmlKind.t0:
                                case XmlKind.b2:
                                case XmlKind.b3:
                                case XmlKind.b4:
                                case XmlKind.b5:
                                case XmlKind.b6:
                                case XmlKind.b7:
                                case XmlKind.b8:
                                case XmlKind.b9:
                                case XmlKind.v:
                                    break;

                                
                                case XmlKind.c0:
                                    // Reads straight into the field. As an out argument it is
                                    // assigned even when the read fails, so a bad c0 can still
                                    // overwrite the previous number.
                                    if (!node.AttribIteratorValue(out this.number))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.b0:
                                    if (!node.AttribIteratorValue(out this.isAuto))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.b1:
                                    if (!node.AttribIteratorValue(out this.isTransparent))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                // Names outside the skipped set and c0, b0 and b1 produce a
                                // ValueIgnored warning and are otherwise ignored.
                                default:
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                        break;
                                    }
                            }
                        }

                        break;
                    }
                default:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
                        break;
                    }
            }
            return true;
        }
        #endregion

        #region IControlDataSintralRowNo implementation

        #region IControlDataSintralRowNoRw implementation
        /// <summary>
        /// Int32.TryParse sets number to 0 when text is not a valid integer, so a failed parse
        /// returns false and also clears the old value. Unlike SetNumber, this leaves the flags
        /// untouched.
        /// </summary>
        public override bool Parse(string text)
        {
            return Int32.TryParse(text, out this.number);
        }
        #endregion

        #endregion

        #region Equality

        internal override bool IsEqual(ControlDataBase other)
        {
            CompareResult cr = BaseIsEqual(this, other);
            if (cr != CompareResult.CheckForDetails)
            {
                return cr == CompareResult.Equal;
            }

            var lo = (ControlDataSintralRowNo)other;

            // Once BaseIsEqual returns CheckForDetails, only the raw number is compared.
            return this.number == lo.number;
        }
        #endregion
    }

    #endregion
}
