/*
 * Holds a Key16 as a control-data value and exposes it through Key, which returns null while the
 * inherited isAuto or isTransparent flag is set. GetWriteable supplies the instance to edit,
 * SetKey and Parse change the key, and Save and Load move the key number and both flags to and
 * from an XML node. Save writes only version 2. Load also reads version 1 nodes, where c0 is a
 * plain number patched into the existing key.
 */
#pragma warning disable 1591
using System;

namespace Phx.Components.Data.PatternData.State
{
	class ControlDataYci : ControlDataBase, IControlDataYciRw
	{
		private Key16 key;

		public ControlDataYci()
		{
		}

		public ControlDataYci(Key16 value)
			: base(false)
		{
			this.key = value;
		}

		/// <summary>
		/// When IsUndoAbility is true a PhxClone copy is returned for editing, so this instance
		/// keeps its state.
		/// </summary>
		public IControlDataYciRw GetWriteable()
		{
			if (this.IsUndoAbility)
			{
				return (IControlDataYciRw)this.PhxClone();
			}
			else
			{
				return this;
			}
		}
		public override ControlDataKind Kind
		{
			get
			{
				return ControlDataKind.Yci;
			}
		}

		public override void Reset()
		{
			this.key = Key16.Empty;
		}
		public Key16? Key
		{
			get
			{
				if ((this.isAuto || this.isTransparent))
				{
					return default(Key16?);
				}
				else
				{
					return this.key;
				}
			}
		}
		/// <summary>
		/// Only the Key member is compared. A newKey that differs in other members but has the same
		/// Key number is therefore not stored unless a flag is set; storing clears both flags.
		/// </summary>
		public void SetKey(Key16 newKey)
		{
			if (this.key.Key != newKey.Key
			|| this.isAuto || this.isTransparent)
			{
				this.key = newKey;
				this.isAuto = false;
				this.isTransparent = false;
			}
		}

		public override YElement Save(IStorageSchema schema, YElement targetNode)
		{
			// -1 means dataset154 is not stored; only schema version 2 can be written and any
			// other version throws VersionNotFoundException.
			int dataVersion = schema[StorageDataIdentifier.dataset154];
			if (dataVersion == -1)
			{
				return null;
			}
			switch (dataVersion)
			{
				case 2:
				{
					this.Save(dataVersion, targetNode);
			
					if (!this.isAuto && !this.isTransparent)
					{
						// Writes just the Key number as an int, and only when neither flag is set.
						targetNode.SetAttributeValue("c0", (int)this.key.Key);
					}
			
					break;
				}
				default:
				{
					throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + dataVersion.ToString());
				}
			}
			if (!targetNode.HasElementsOrAttributesExceptV)
			{
				return null;
			}
			return targetNode;
		}
		public override bool Load(System.Xml.Linq.YElement node)
		{
			int version = node.VersionAttribute();
			switch (version)
			{
				case -1:
				{
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
					return false;
				}
				// Version 1 nodes hold c0 as a plain ushort, which is written into key.Key of the
				// current key rather than replacing the whole key.
				case 1:
				{
					for (XmlKind item = node.AttribIteratorXmlKindFirst(); (int)item != -1; item = node.AttribIteratorXmlKindNext())
					{
						switch (item)
						{
							case XmlKind.VersionAttribute: // Version
							case XmlKind.xmlns: // xmlns
							case XmlKind.xmlns_translate: // xmlns:translate
							case XmlKind.xmlns_manProd: // xmlns:manProd
							case XmlKind.xmlns_fmt: // xmlns:fmt
							case XmlKind.xmlns_xdt: // xmlns:xdt
							case XmlKind.xmlns_xsd: // xmlns:xsd
							case XmlKind.xmlns_xsi: // xmlns:xsi
							case XmlKind.xmlns_manSpec: // xmlns:manSpec
							case XmlKind.xmlns_port: // xmlns:port
							{
					
								break;
							}
							case XmlKind.c0: // c0
							{
								ushort value;
								if (node.AttribIteratorValue(out value))
								{
									// 0 is raised to 1, so c0="0" loads as key 1 while c0="7"
									// loads as 7.
									if (value == 0)
									{
										value = 1;
									}
									this.key.Key = value;
								}
								else
								{
									FileReportWriter.AddError(node.Name.LocalName, item, FileReport.ErrorType.InvalidValue);
								}
								break;
							}
							case XmlKind.isAuto: // isAuto
							{
								if (!node.AttribIteratorValue(out this.isAuto))
								{
									FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
								}
								break;
							}
							case XmlKind.isTransparent: // isTransparent
							{
								if (!node.AttribIteratorValue(out this.isTransparent))
								{
									FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
								}
								break;
							}
							default:
							{
								FileReportWriter.AddWarning(node.Name.LocalName, item, FileReport.WarningType.ValueIgnored);
								break;
							}
						}
					}
	
					break;
				}
				// Version 2 reads c0 through the Key16 overload of AttribIteratorValue, replacing
				// the whole key.
				case 2:
				{
					for (XmlKind item = node.AttribIteratorXmlKindFirst(); (int)item != -1; item = node.AttribIteratorXmlKindNext())
					{
						switch (item)
						{
							case XmlKind.VersionAttribute: // Version
							case XmlKind.xmlns: // xmlns
							case XmlKind.xmlns_translate: // xmlns:translate
							case XmlKind.xmlns_manProd: // xmlns:manProd
							case XmlKind.xmlns_fmt: // xmlns:fmt
							case XmlKind.xmlns_xdt: // xmlns:xdt
							case XmlKind.xmlns_xsd: // xmlns:xsd
							case XmlKind.xmlns_xsi: // xmlns:xsi
							case XmlKind.xmlns_manSpec: // xmlns:manSpec
							case XmlKind.xmlns_port: // xmlns:port
							{
					
								break;
							}
							case XmlKind.c0: // c0
							{
								if (!node.AttribIteratorValue(out this.key))
								{
									FileReportWriter.AddError(node.Name.LocalName, item, FileReport.ErrorType.InvalidValue);
								}
								break;
							}
							case XmlKind.isAuto: // isAuto
							{
								if (!node.AttribIteratorValue(out this.isAuto))
								{
									FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
								}
								break;
							}
							case XmlKind.isTransparent: // isTransparent
							{
								if (!node.AttribIteratorValue(out this.isTransparent))
								{
									FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
								}
								break;
							}
							default:
							{
								FileReportWriter.AddWarning(node.Name.LocalName, item, FileReport.WarningType.ValueIgnored);
								break;
							}
						}
					}
	
					break;
				}
				// Unknown versions are reported but return true with no attribute read; only -1
				// returns false.
				default:
				{
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
					break;
				}
			}
			return true;
		}

		public override bool Parse(string text)
		{
			// Leaves both flags as they are, so Key may still return null after a successful
			// parse.
			return Key16.TryParse(text, out this.key);
		}

		internal override bool IsEqual(ControlDataBase other)
		{
			CompareResult result = ControlDataBase.BaseIsEqual(this, other);
			if (result != CompareResult.CheckForDetails)
			{
				return result == CompareResult.Equal;
			}

			ControlDataYci myOther = (ControlDataYci)other;

			// Compares only the Key numbers, matching SetKey, and does so even when a flag hides
			// the key.
			if (this.key.Key != myOther.key.Key)
			{
				return false;
			}

			return true;
		}
	}
}
#pragma warning restore 1591
