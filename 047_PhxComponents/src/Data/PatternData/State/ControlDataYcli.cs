/*
 * Holds a Key16 control-data value saved under dataset368, visible through Key only while neither
 * the inherited isAuto nor isTransparent flag is set. GetWriteable yields the instance to edit,
 * SetKey and Parse change it, and Save and Load carry the key number and both flags through a
 * version 1 XML node, with load problems reported to FileReportWriter.
 */
using System;

using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State
{
	class ControlDataYcli : ControlDataBase, IControlDataYcliRw
	{
		private Key16 key;

		public ControlDataYcli()
		{
		}

		public ControlDataYcli(Key16 value)
			: base(false)
		{
			this.key = value;
		}

		/// <summary>
		/// Returns a PhxClone copy when IsUndoAbility is true, so the current instance stays as it
		/// was.
		/// </summary>
		public IControlDataYcliRw GetWriteable()
		{
			if (this.IsUndoAbility)
			{
				return (IControlDataYcliRw)this.PhxClone();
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
				return ControlDataKind.Ycli;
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
		/// The test looks only at Key. An equal number with both flags false leaves key and flags
		/// alone; any other case stores newKey and clears both flags.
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
			// -1 means dataset368 is not written; only version 1 is supported and other versions
			// throw.
			int dataVersion = schema[StorageDataIdentifier.dataset368];
			if (dataVersion == -1)
			{
				return null;
			}
			switch (dataVersion)
			{
				case 1:
				{
					this.Save(dataVersion, targetNode);
			
					if (!this.isAuto && !this.isTransparent)
					{
						// Only the Key number goes into c0, cast to int, and it is skipped while a
						// flag is set.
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
								// Reads the whole key from c0; a failure is reported as an invalid
								// value and reading goes on with the next attribute.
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
				// -1 from VersionAttribute marks a wrong node and returns false; other unknown
				// versions are reported but still return true.
				case -1:
				{
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
					return false;
				}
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
			// Flags are left unchanged, so Key can still return null after a successful parse.
			return Key16.TryParse(text, out this.key);
		}

		internal override bool IsEqual(ControlDataBase other)
		{
			CompareResult result = ControlDataBase.BaseIsEqual(this, other);
			if (result != CompareResult.CheckForDetails)
			{
				return result == CompareResult.Equal;
			}

			ControlDataYcli myOther = (ControlDataYcli)other;

			// Only Key numbers are compared, as in SetKey, regardless of the flags.
			if (this.key.Key != myOther.key.Key)
			{
				return false;
			}

			return true;
		}
	}
}
