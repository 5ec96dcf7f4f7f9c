/*
 * Holds one Key16 for the front stitch length and saves its numeric Key as the c0 attribute of a
 * dataset137 node. The value counts as unset while isAuto or isTransparent is true: Key returns
 * null and Save writes no c0. SetKey makes the value explicit by clearing both flags, while Load
 * and Parse set the field directly. SetKey and IsEqual compare the Key member rather than the
 * whole Key16 value. GetWriteable hands out a clone for undo-capable instances.
 */
namespace Phx.Components.Data.PatternData.State
{
    #region Usings

    using System.Data;

    using Phx.Components.Data.PatternData;

    #endregion

    #region ControlDataStitchLengthFront

    internal class ControlDataStitchLengthFront : ControlDataBase, IControlDataStitchLengthFront, IControlDataStitchLengthFrontRw
    {
        #region Fields
        #endregion
        #region Ctor 

        public ControlDataStitchLengthFront()
        {
        }

        /// <summary>
        /// Passes false to the base constructor and stores value as given.
        /// </summary>
        public ControlDataStitchLengthFront(Key16 value) : base(false)
        {
            this.key = value;
        }

        #region ControlDataBase implementation

        #region IControlDataStitchLengthFrontRw implementation

        /// <summary>
        /// Edits go to a PhxClone copy when IsUndoAbility is set, otherwise to this instance.
        /// </summary>
        public new IControlDataStitchLengthFrontRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (IControlDataStitchLengthFrontRw)this.PhxClone();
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
            get { return ControlDataKind.StitchLengthFront; }
        }

        /// <summary>
        /// Goes back to Key16.Empty; isAuto and isTransparent are left as they are.
        /// </summary>
        public override void Reset()
        {
            this.key = Key16.Empty;
        }
        #endregion

        /// <summary>
        /// Raw value. It is kept while a flag hides it, and it is what Save writes and IsEqual
        /// compares.
        /// </summary>
        private Key16 key;

        #region IControlDataStitchLengthFront implementation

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
			// Only the Key member is compared, so a newKey with the same Key in explicit state
			// leaves the stored Key16 as it was. When a flag is set the block always runs, so
			// passing the current key still makes the value visible again.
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
            // -1 from the schema means no output, 1 writes c0, and other versions throw
            // VersionNotFoundException.
            int version = schema[StorageDataIdentifier.dataset137];
            switch (version)
            {
                case -1:
                    return null;

                case 1:
                    {
                        this.Save(version, targetNode);

                        if(!this.isAuto && !this.isTransparent)
                        {
                            // The Key member is written as an int; Load reads it back as a ushort
                            // and rebuilds the Key16 from it.
                            targetNode.SetAttributeValue("c0", (int)this.key.Key);
                        }

                        break;
                    }
                default:
                    {
                        throw new VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
                    }
            }

            // Null instead of the node when only v remains.
            if (targetNode.HasElementsOrAttributesExceptV == false)
            {
                return null;
            }

            return targetNode;
        }

        /// <summary>
        /// Only a missing version returns false. Unknown versions and bad values are reported, and
        /// true is still returned.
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
                                    ushort storedKey;
                                    // Read into a local first, so a failed read leaves the current
                                    // key untouched and is only reported.
                                    if (node.AttribIteratorValue(out storedKey))
                                    {
                                        this.key = new Key16(storedKey);
                                    }
                                    else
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

                                // Names outside the handled set produce a ValueIgnored warning.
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
           // TryParse writes key through out, so the field is assigned even when parsing fails and
           // false is returned. The flags are left as they are.
           return Key16.TryParse(text, out this.key);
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

            var otherStitchLength = (ControlDataStitchLengthFront)other;

            // Once BaseIsEqual has returned CheckForDetails, only the Key members are compared.
            return this.key.Key == otherStitchLength.key.Key;
        }
        #endregion
    }

    #endregion
}
