/*
 * Holds one Key16 for the rear stitch length and saves its numeric Key in the c0 attribute of a
 * dataset138 node. While isAuto or isTransparent is set, the value reads as null and is not saved.
 * SetKey makes a value explicit by clearing both flags, while Reset, Load and Parse write the key
 * field without clearing them. Load reads c0 straight into the field as a Key16 rather than
 * through a local ushort. Change detection and equality look only at the Key member.
 */
namespace Phx.Components.Data.PatternData.State
{
    #region Usings

    using System.Data;

    using Phx.Components.Data.PatternData;

    #endregion

    #region ControlDataStitchLengthRear

    internal class ControlDataStitchLengthRear : ControlDataBase, IControlDataStitchLengthRear, IControlDataStitchLengthRearRw
    {
        #region Fields

        #endregion

        #region Ctor 

        public ControlDataStitchLengthRear()
        {
        }

        /// <summary>
        /// Passes false to the base constructor and stores value unchanged.
        /// </summary>
        public ControlDataStitchLengthRear(Key16 value) : base(false)
        {
            this.key = value;
        }

        #region ControlDataBase implementation

        #region IControlDataStitchLengthRearRw implementation

        /// <summary>
        /// With IsUndoAbility set, the caller gets a PhxClone copy to edit and this instance is
        /// left alone; otherwise this object is returned.
        /// </summary>
        public new IControlDataStitchLengthRearRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (IControlDataStitchLengthRearRw)this.PhxClone();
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
            get { return ControlDataKind.StitchLengthRear; }
        }

        /// <summary>
        /// Sets the key to Key16.Empty without touching isAuto or isTransparent.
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

        #region IControlDataStitchLengthRear implementation

        /// <summary>
        /// Returns null whenever either flag is set, even though key still holds a value.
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
			// Example: a stored Key equal to newKey.Key with isTransparent true still enters the
			// block, replaces the key and clears isTransparent, so Key stops returning null. With
			// both flags false and equal Key members, nothing changes.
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
            // The schema entry for dataset138 picks the format. -1 returns null without writing, 1
            // writes, and any other version throws VersionNotFoundException.
            int version = schema[StorageDataIdentifier.dataset138];
            switch (version)
            {
                case -1:
                    return null;

                case 1:
                    {
                        this.Save(version, targetNode);

                        if(!this.isAuto && !this.isTransparent)
                        {
                            // Only an explicit key is written, as its Key member converted to int.
                            targetNode.SetAttributeValue("c0", (int)this.key.Key);
                        }

                        break;
                    }
                default:
                    {
                        throw new VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
                    }
            }

            // When the node holds nothing but v, null is returned instead of it.
            if (targetNode.HasElementsOrAttributesExceptV == false)
            {
                return null;
            }

            return targetNode;
        }

        /// <summary>
        /// Only a missing version makes this return false. Other problems are reported to
        /// FileReportWriter, and true is returned.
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
                                    // The field is an out argument, so it is assigned even when
                                    // reading fails. A rejected c0 can replace the previous key as
                                    // well as being reported.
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

                                // Any name not handled above produces a ValueIgnored warning.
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

        #region IControlDataStitchLengthRear implementation

        #region IControlDataStitchLengthRearRw implementation
        public override bool Parse(string text)
        {
            // Key16.TryParse assigns key through out whether or not parsing succeeds. Neither flag
            // is cleared, so a value parsed while auto or transparent stays hidden.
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

            var otherStitchLength = (ControlDataStitchLengthRear)other;

            // Only the Key members are compared, and only when BaseIsEqual asks for details.
            return this.key.Key == otherStitchLength.key.Key;
        }
        #endregion
    }

    #endregion
}
