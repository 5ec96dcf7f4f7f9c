/*
 * Holds one WarpCamElementInstruction as a control-data value and moves it between memory and an
 * XML node. Callers get an editable instance from GetWriteable, change it through SetInstruction
 * or Parse, and read it through Instruction, which yields null while the inherited isAuto or
 * isTransparent flag is set. Save writes the value as attribute c0 only when neither flag is set.
 * Load restores c0 and both flags from a version 1 node and reports bad or unknown attributes to
 * FileReportWriter instead of throwing.
 */
#pragma warning disable 1591
using System;

using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State
{
	class ControlDataWarpCamElementRear : ControlDataBase, IControlDataWarpCamElementRearRw
	{
		private WarpCamElementInstruction instruction;

		/// <summary>
		/// When IsUndoAbility is true the caller edits a PhxClone copy and this instance stays
		/// unchanged; otherwise edits go to this instance.
		/// </summary>
		public IControlDataWarpCamElementRearRw GetWriteable()
		{
			if (this.IsUndoAbility)
			{
				return (IControlDataWarpCamElementRearRw)this.PhxClone();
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
				return ControlDataKind.WarpCamElementRear;
			}
		}

		public override void Reset()
		{
			this.instruction = default(WarpCamElementInstruction);
		}
		/// <summary>
		/// Returns null whenever either flag is set, even though the field still holds a value.
		/// </summary>
		public WarpCamElementInstruction? Instruction
		{
			get
			{
				if ((this.isAuto || this.isTransparent))
				{
					return default(WarpCamElementInstruction?);
				}
				else
				{
					return this.instruction;
				}
			}
		}
		/// <summary>
		/// Stores the value and clears both flags when the value differs or a flag is set. For
		/// example, with isAuto true and the same value, isAuto is still cleared so the value
		/// becomes visible; with both flags false and an equal value nothing changes.
		/// </summary>
		public void SetInstruction(WarpCamElementInstruction value)
		{
			if (this.instruction != value
			||  this.isAuto || this.isTransparent)
			{
				this.instruction = value;
				this.isAuto = false;
				this.isTransparent = false;
			}
		}

		public override YElement Save(IStorageSchema schema, YElement targetNode)
		{
			// -1 from the schema means this dataset is not stored, so no node is produced.
			int dataVersion = schema[StorageDataIdentifier.dataset302];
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
						targetNode.SetAttributeValue("c0", this.instruction);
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
								string value;
								// Enum.TryParse sets the field to the default value when it fails,
								// so a bad c0 both reports an error and drops the previous
								// instruction.
								if (node.AttribIteratorValue(out value)
								&& Enum.TryParse<WarpCamElementInstruction>(value, out this.instruction))
								{
					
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
				// This is the only case that returns false; an unknown version is reported but
				// still returns true with no attribute read.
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
			// Sets only the field, so Instruction can still return null afterwards if a flag is
			// set.
			return Enum.TryParse<WarpCamElementInstruction>(text, out this.instruction);
		}

		internal override bool IsEqual(ControlDataBase other)
		{
			CompareResult result = ControlDataBase.BaseIsEqual(this, other);
			if (result != CompareResult.CheckForDetails)
			{
				return result == CompareResult.Equal;
			}

			ControlDataWarpCamElementRear myOther = (ControlDataWarpCamElementRear)other;

			if (this.instruction != myOther.instruction)
			{
				return false;
			}

			return true;
		}
	}
}
#pragma warning restore 1591
