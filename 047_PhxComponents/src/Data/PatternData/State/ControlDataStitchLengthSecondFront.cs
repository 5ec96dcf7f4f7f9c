/*
 * Holds one Key16 for the second front stitch length, stored as c0 of a dataset139 node. The value
 * is null while isAuto or isTransparent is set, as in the other stitch length data. Besides its
 * own typed GetWriteable, it implements IControlDataStitchLengthFront.GetWriteable explicitly, so
 * code holding it as a front stitch length gets a writeable instance the same way: a PhxClone copy
 * when IsUndoAbility is set, otherwise this object. SetKey clears both flags; Reset, Load and
 * Parse set the field only.
 */
namespace Phx.Components.Data.PatternData.State
{
    #region Usings
    using System.Data;

    using Phx.Components.Data.PatternData;

    #endregion

    #region ControlDataStitchLengthSecondFront

    internal class ControlDataStitchLengthSecondFront : ControlDataBase, IControlDataStitchLengthSecondFront, IControlDataStitchLengthSecondFrontRw
    {
        #region Fields

        #endregion

        #region Ctor 

        public ControlDataStitchLengthSecondFront()
        {
        }

        /// <summary>
        /// Passes false to the base constructor and stores value as given.
        /// </summary>
        public ControlDataStitchLengthSecondFront(Key16 value) : base(false)
        {
            this.key = value;
        }

        #region ControlDataBase implementation

        #region IControlDataStitchLengthSecondFrontRw implementation

        /// <summary>
        /// Typed GetWriteable: a PhxClone copy for undo-capable instances, this object otherwise.
        /// </summary>
        public new IControlDataStitchLengthSecondFrontRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (IControlDataStitchLengthSecondFrontRw)this.PhxClone();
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
            get { return ControlDataKind.StitchLengthSecondFront; }
        }

        /// <summary>
        /// Sets the key to Key16.Empty and keeps the flags.
        /// </summary>
        public override void Reset()
        {
            this.key = Key16.Empty;
        }
        #endregion
        #region IControlDataStitchLengthFront implementation

        /// <summary>
        /// Explicit implementation, reached only through an IControlDataStitchLengthFront
        /// reference. It follows the same clone-or-this rule as the typed GetWriteable above, so
        /// both paths give the same kind of instance.
        /// </summary>
        IControlDataStitchLengthFrontRw IControlDataStitchLengthFront.GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (IControlDataStitchLengthFrontRw)this.PhxClone();
            }

            return this;
        }

        /// <summary>
        /// Raw value, kept while a flag hides it. Save writes it and IsEqual compares it.
        /// </summary>
        private Key16 key;

        /// <summary>
        /// Null while either flag is set.
        /// </summary>
        public Key16? Key 
		{
			get 
			{
				if (!this.isAuto && !this.isTransparent)
				{
					return this.key;
				}
				
				return null; 
			}
		}

		public void SetKey(Key16 newKey) 
		{
			// The block runs when the Key members differ or a flag is set. Example: with isAuto
			// true, SetKey with the current key still clears isAuto, and Key then returns that
			// key.
			if (this.key.Key != newKey.Key || this.isAuto || this.isTransparent)
			{
                this.key = newKey;
                this.isAuto = false;
                this.isTransparent = false;
			}
		}
        #endregion
        #endregion

        #region Save/Load members

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // dataset139 in the schema selects the format. -1 means no output and null, 1 writes,
            // and any other version throws VersionNotFoundException.
            int version = schema[StorageDataIdentifier.dataset139];
            switch (version)
            {
                case -1:
                    return null;

                case 1:
                    {
                        this.Save(version, targetNode);

                        if (!this.isAuto && !this.isTransparent)
                        {
                            // c0 is written only for an explicit key, as its Key member converted
                            // to int.
                            targetNode.SetAttributeValue("c0", (int)this.key.Key);
                        }

                        break;
                    }
                default:
                    {
                        throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
                    }
            }

            // A node holding only v is replaced by null.
            if (targetNode.HasElementsOrAttributesExceptV == false)
            {
                return null;
            }

            return targetNode;
        }

        /// <summary>
        /// Returns false only for a missing version. Unknown versions and bad values are reported,
        /// and true is returned.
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
                                    // Reads directly into the out field, so the key is assigned
                                    // even when the read fails and the error is reported.
                                    if (!node.AttribIteratorValue(out this.key))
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

                                // Names not handled above produce a ValueIgnored warning.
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

        #region IControlDataStitchLengthFront implementation

        #region IControlDataStitchLengthFrontRw implementation
        public override bool Parse(string text)
        {
            // Key16.TryParse assigns key through out even on failure. The flags stay as they are.
            return Key16.TryParse(text, out this.key);
        }
        #endregion
        #endregion

        #region Equality

        internal override bool IsEqual(ControlDataBase other)
        {
            CompareResult baseResult = BaseIsEqual(this, other);
            if (baseResult != CompareResult.CheckForDetails)
            {
                return baseResult == CompareResult.Equal;
            }

            var otherStitchLength = (ControlDataStitchLengthSecondFront)other;

            // Compares only the Key members, after BaseIsEqual has returned CheckForDetails.
            return this.key.Key == otherStitchLength.key.Key;
        }
        #endregion
    }

    #endregion
}
