/*
 * Holds the preset settings of one control-data kind: a swing flag, clamp and clamp-open
 * instructions with row offsets, a border position with a needle offset, and an
 * exclude-from-combining flag. The clamp, offset and border values read back as null while the
 * inherited auto or transparent flag is set, and every setter clears both flags so that writing a
 * value makes the data effective. Save writes the values as attributes c0 to c7, leaving out
 * defaults; Load reads them back by attribute kind for format versions 1 and 2; Parse fills them
 * from one comma-separated line. IsEqual compares the raw fields after the shared base comparison,
 * and GetWriteable hands out a clone when undo is on.
 */
using System;
using static Phx.Components.Data.PatternData.FileReport;
using static Phx.Components.Data.PatternData.FileReportWriter;

namespace Phx.Components.Data.PatternData.State
{
	using ClampInstructionKind = ClampInstruction;

	/// <summary>
	/// Pos 43 (phase 1.4 -> Pickup 1.4).
	/// </summary>
	internal class ControlDataYcPreset : ControlDataBase, IControlDataYcPreset, IControlDataYcPresetRw
	{
		/// <summary>
		/// Null means the swing setting was never given; Save then writes no c0 attribute.
		/// </summary>
		private bool? isSwing;
		private ClampInstruction clampInstruction;
		/// <summary>
		/// The offsets start at 1, and Reset and Save treat 1 as the default, so these
		/// initializers, Reset and the checks in Save must keep the same value or an unchanged
		/// offset would start being written.
		/// </summary>
		private ushort clampOffsetRows = 1;
		private ClampInstruction clampOpenInstruction;
		private ushort clampOpenOffsetRows = 1;

		/// <summary>
		/// Returns this instance or a new clone, depending on whether undo is currently enabled.
		/// </summary>
		/// <returns></returns>
		public IControlDataYcPresetRw GetWriteable()
		{
			// Note: If code no longer compiles without the "(object)" cast, remove it.
			return (IControlDataYcPresetRw)(IsUndoAbility ? (object)PhxClone() : this);
		}

		public bool IsEmpty
		{
			get
			{
				// Data marked auto or transparent counts as not empty, whatever its fields hold.
				if (isAuto || isTransparent)
				{
					return false;
				}
				else
				{
					return
						isSwing == null &&
						clampInstruction == ClampInstructionKind.Undefined &&
						clampOpenInstruction == ClampInstructionKind.Undefined &&
						false /* ycBorderPos == IControlDataEnums.YCBorderPos.Off: other version, no such member here */ &&
						isExcludeFromCombining == null;
				}
			}
		}

		public override ControlDataKind Kind => ControlDataKind.YcPreset;

		/// <summary>
		/// Only the preset fields go back to their initial values; isAuto and isTransparent are
		/// left as they are.
		/// </summary>
		public override void Reset()
		{
			isSwing = null;
			clampInstruction = ClampInstructionKind.Undefined;
			clampOffsetRows = 1;
			clampOpenInstruction = ClampInstructionKind.Undefined;
			clampOpenOffsetRows = 1;
			ycBorderPos = default;
			ycBorderPosOffsetNeedle = default;
			isExcludeFromCombining = null;
		}

		/// <summary>
		/// The getter returns the stored value even while auto or transparent is set, unlike the
		/// clamp and border getters. The setter always clears both flags, even when the value does
		/// not change.
		/// </summary>
		public bool? IsSwing
		{
			get => isSwing;
			set
			{
				isSwing = value;
				// Effective use of data
				isAuto = false;
				isTransparent = false;
			}
		}

		/// <summary>
		/// Reads as null while auto or transparent is set, so a caller cannot take the stored
		/// instruction for an effective one.
		/// </summary>
		public ClampInstruction? ClampInstruction
		{
			get =>
				(!isAuto && !isTransparent ? clampInstruction : null);
		}

		public void SetClampInstruction(ClampInstruction value)
		{
			// Writing the same value while neither flag is set changes nothing. Writing the same
			// value while a flag is set still runs the body and clears the flags, which turns the
			// stored value back into effective data.
			if (clampInstruction != value || isAuto || isTransparent)
			{
				clampInstruction = value;
				// Effective use of data
				isAuto = false;
				isTransparent = false;
			}
		}

		public ushort? ClampOffsetRows
		{
			get =>
				(!isAuto && !isTransparent ? clampOffsetRows : null);
		}

		/// <summary>
		/// Follows the same rule as SetClampInstruction: a different value, or any call while auto
		/// or transparent is set, stores the value and clears both flags.
		/// </summary>
		public void SetClampOffsetRows(ushort value)
		{
			if (clampOffsetRows != value || isAuto || isTransparent)
			{
				clampOffsetRows = value;
				// Effective use of data
				isAuto = false;
				isTransparent = false;
			}
		}

		public ClampInstruction? ClampOpenInstruction
		{
			get =>
				(!isAuto && !isTransparent ? clampOpenInstruction : null);
		}

		public void SetClampOpenInstruction(ClampInstruction value)
		{
			if (clampOpenInstruction != value || isAuto || isTransparent)
			{
				clampOpenInstruction = value;
				// Effective use of data
				isAuto = false;
				isTransparent = false;
			}
		}

		public ushort? ClampOpenOffsetRows
		{
			get =>
				(!isAuto && !isTransparent ? clampOpenOffsetRows : null);
		}

		public void SetClampOpenOffsetRows(ushort value)
		{
			if (clampOpenOffsetRows != value || isAuto || isTransparent)
			{
				clampOpenOffsetRows = value;
				// Effective use of data
				isAuto = false;
				isTransparent = false;
			}
		}

		// additions for multi-band machine

		// Pos "YC_BorderPOS"
		private IControlDataEnums.YCBorderPos ycBorderPos;
		/// <summary>
		/// Border position for multi-band machines; null while auto or transparent is set, like the
		/// clamp values.
		/// </summary>
		public IControlDataEnums.YCBorderPos? YcBorderPos
		{
			get =>
				(!isAuto && !isTransparent ? ycBorderPos : null);
		}

		public void SetYcBorderPos(IControlDataEnums.YCBorderPos value)
		{
			if (ycBorderPos != value || isAuto || isTransparent)
			{
				ycBorderPos = value;
				// Effective use of data
				isAuto = false;
				isTransparent = false;
			}
		}

		// Pos "YC_BorderPOS_Offset_Nadel"
		private ushort ycBorderPosOffsetNeedle;
		/// <summary>
		/// Reads as null while auto or transparent is set; the stored needle offset defaults to
		/// zero, which Save leaves out.
		/// </summary>
		public ushort? YcBorderPosOffsetNeedle
		{
			get =>
				(!isAuto && !isTransparent ? ycBorderPosOffsetNeedle : null);
		}

		public void SetYcBorderPosOffsetNeedle(ushort value)
		{
			if (ycBorderPosOffsetNeedle != value || isAuto || isTransparent)
			{
				ycBorderPosOffsetNeedle = value;
				// Effective use of data
				isAuto = false;
				isTransparent = false;
			}
		}

		// additions for dynamic YC combining

		// Pos C1179 "YC?_Separately"
		private bool? isExcludeFromCombining;
		/// <summary>
		/// Like IsSwing, the getter gives the raw nullable value and the setter always clears the
		/// auto and transparent flags.
		/// </summary>
		public bool? IsExcludeFromCombining
		{
			get => isExcludeFromCombining;
			set
			{
				isExcludeFromCombining = value;
				// Effective use of data
				isAuto = false;
				isTransparent = false;
			}
		}

		public override YElement Save(IStorageSchema schema, YElement targetNode)
		{
			// The schema gives the format version to write; -1 means this data is not stored at
			// all, so no element is produced.
			int version = schema[StorageDataIdentifier.dataset161 /* YcPreset: chosen, no file gives its data set */];
			if (version == -1)
				return null;

			switch (version)
			{
				case 1:
					Save(1, targetNode);
					// Auto or transparent data writes only what the base Save(version, node) puts
					// on the node; the preset values are treated as not in effect and are left
					// out.
					if (!isAuto && !isTransparent)
					{
						if (isSwing != null)
							targetNode.SetAttributeValue("c0", isSwing);
						if (clampInstruction != ClampInstructionKind.Undefined)
							targetNode.SetAttributeValue("c1", clampInstruction);
						// Only values that differ from their defaults are written, so the offset 1
						// is left out and Load keeps the field's default of 1 for it.
						if (clampOffsetRows != 1)
							targetNode.SetAttributeValue("c2", clampOffsetRows);
						if (clampOpenInstruction != ClampInstructionKind.Undefined)
							targetNode.SetAttributeValue("c3", clampOpenInstruction);
						if (clampOpenOffsetRows != 1)
							targetNode.SetAttributeValue("c4", clampOpenOffsetRows);
						if (ycBorderPos != default)
							targetNode.SetAttributeValue("c5", ycBorderPos);
						if (ycBorderPosOffsetNeedle != default)
							targetNode.SetAttributeValue("c6", ycBorderPosOffsetNeedle);
					}
					break;

				case 2:
					// Version 2 writes the same c0 to c6 as version 1 and adds c7 for the
					// exclude-from-combining flag, which version 1 has no attribute for.
					Save(2, targetNode);
					if (!isAuto && !isTransparent)
					{
						if (isSwing != null)
							targetNode.SetAttributeValue("c0", isSwing);
						if (clampInstruction != ClampInstructionKind.Undefined)
							targetNode.SetAttributeValue("c1", clampInstruction);
						if (clampOffsetRows != 1)
							targetNode.SetAttributeValue("c2", clampOffsetRows);
						if (clampOpenInstruction != ClampInstructionKind.Undefined)
							targetNode.SetAttributeValue("c3", clampOpenInstruction);
						if (clampOpenOffsetRows != 1)
							targetNode.SetAttributeValue("c4", clampOpenOffsetRows);
						if (ycBorderPos != default)
							targetNode.SetAttributeValue("c5", ycBorderPos);
						if (ycBorderPosOffsetNeedle != default)
							targetNode.SetAttributeValue("c6", ycBorderPosOffsetNeedle);
						if (isExcludeFromCombining != null)
							targetNode.SetAttributeValue("c7", isExcludeFromCombining);
					}
					break;

				default:
					// An unknown schema version stops the save with an exception instead of
					// writing a format Load could not read.
					throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version.ToString());
			}

			// When nothing but the version attribute ended up on the node, the element carries no
			// data and null is returned so the caller can leave it out.
			if (!targetNode.HasElementsOrAttributesExceptV)
				return null;

			return targetNode;
		}

		/// <summary>
		/// Attributes are applied onto the current field values without a reset first, so any
		/// attribute missing from the node keeps what the instance already held. Value problems are
		/// reported through AddError or AddWarning and do not stop the loop; false comes back only
		/// for a node without a version.
		/// </summary>
		public override bool Load(YElement node)
		{
			switch (node.VersionAttribute())
			{
				case -1:
					AddError(node.Name.LocalName, node.Name.ToString(), ErrorType.WrongNode, true);
					return false;

				case 1:
					// Walks the node's attributes one at a time, by kind, until the iterator
					// reports NotFound.
					for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NotFound; kind = node.AttribIteratorXmlKindNext())
					{
						switch (kind)
						{
							case XmlKind.VersionAttribute:
							case XmlKind.IdAttribute:
							case XmlKind.NameAttribute:
							case XmlKind.CommentAttribute:
							case XmlKind.DescriptionAttribute:
							case XmlKind.CreatorAttribute:
							case XmlKind.ChangeAttribute:
							case XmlKind.ChangeDateAttribute:
							case XmlKind.ChangeCertificationAttribute:
							case XmlKind.TemplateIdAttribute:
								// Header attributes such as id, name and change data are read
								// elsewhere, so they are skipped here without a warning.
								break;

							case XmlKind.ControlDataC_0:
								// The result goes through a local so that a value that cannot be
								// read leaves isSwing untouched.
								if (!node.AttribIteratorValue(out bool swingValue))
									AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								else
									isSwing = swingValue;
								break;

							case XmlKind.ControlDataC_1:
								// The && stops at a failed read, leaving the field as it was; a
								// failed Enum.TryParse sets clampInstruction to its default,
								// Undefined. Enum.TryParse also accepts a number in place of a
								// member name.
								if (!(node.AttribIteratorValue(out string clampText) && Enum.TryParse(clampText, out clampInstruction)))
								{
									// The old text "ClampAfterRows" is reported like any other: its ClampAfterRowsWithOffset
									// is another version's instruction, which this version has not.
									// other version: if (clampText == "ClampAfterRows")
									// other version: 	clampInstruction = ClampInstructionKind.ClampAfterRowsWithOffset; (no such instruction here)
									// other version: else
										AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								}
								break;

							case XmlKind.ControlDataC_2:
								if (!node.AttribIteratorValue(out clampOffsetRows))
									AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								break;

							case XmlKind.ControlDataC_3:
								if (!(node.AttribIteratorValue(out string clampOpenText) && Enum.TryParse(clampOpenText, out clampOpenInstruction)))
								{
									// The old text "ClampAfterRows" is reported like any other: its ClampAfterRowsWithOffset
									// is another version's instruction, which this version has not.
									// other version: if (clampOpenText == "ClampAfterRows")
									// other version: 	clampOpenInstruction = ClampInstructionKind.ClampAfterRowsWithOffset; (no such instruction here)
									// other version: else
										AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								}
								break;

							case XmlKind.ControlDataC_4:
								if (!node.AttribIteratorValue(out clampOpenOffsetRows))
									AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								break;

							// additions for multi-band machine

							case XmlKind.ControlDataC_5:
								if (!(node.AttribIteratorValue(out string borderPosText) && Enum.TryParse(borderPosText, out ycBorderPos)))
									AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								break;

							case XmlKind.ControlDataC_6:
								if (!node.AttribIteratorValue(out ycBorderPosOffsetNeedle))
									AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								break;

							case XmlKind.IsAuto:
								if (!node.AttribIteratorValue(out isAuto))
									AddError(node.Name.LocalName, node.Name.LocalName, ErrorType.InvalidValue);
								break;

							case XmlKind.IsTransparent:
								if (!node.AttribIteratorValue(out isTransparent))
									AddError(node.Name.LocalName, node.Name.LocalName, ErrorType.InvalidValue);
								break;

							default:
								// Any other attribute, including c7 on a version-1 node, is
								// reported as ignored and does not stop the load.
								AddWarning(node.Name.LocalName, kind, WarningType.ValueIgnored);
								break;
						}
					}
					break;

				case 2:
					for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NotFound; kind = node.AttribIteratorXmlKindNext())
					{
						switch (kind)
						{
							case XmlKind.VersionAttribute:
							case XmlKind.IdAttribute:
							case XmlKind.NameAttribute:
							case XmlKind.CommentAttribute:
							case XmlKind.DescriptionAttribute:
							case XmlKind.CreatorAttribute:
							case XmlKind.ChangeAttribute:
							case XmlKind.ChangeDateAttribute:
							case XmlKind.ChangeCertificationAttribute:
							case XmlKind.TemplateIdAttribute:
								break;

							case XmlKind.ControlDataC_0:
								if (!node.AttribIteratorValue(out bool swingValue))
									AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								else
									isSwing = swingValue;
								break;

							case XmlKind.ControlDataC_1:
								if (!(node.AttribIteratorValue(out string clampText) && Enum.TryParse(clampText, out clampInstruction)))
								{
									// The old text "ClampAfterRows" is reported like any other: its ClampAfterRowsWithOffset
									// is another version's instruction, which this version has not.
									// other version: if (clampText == "ClampAfterRows")
									// other version: 	clampInstruction = ClampInstructionKind.ClampAfterRowsWithOffset; (no such instruction here)
									// other version: else
										AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								}
								break;

							case XmlKind.ControlDataC_2:
								if (!node.AttribIteratorValue(out clampOffsetRows))
									AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								break;

							case XmlKind.ControlDataC_3:
								if (!(node.AttribIteratorValue(out string clampOpenText) && Enum.TryParse(clampOpenText, out clampOpenInstruction)))
								{
									// The old text "ClampAfterRows" is reported like any other: its ClampAfterRowsWithOffset
									// is another version's instruction, which this version has not.
									// other version: if (clampOpenText == "ClampAfterRows")
									// other version: 	clampOpenInstruction = ClampInstructionKind.ClampAfterRowsWithOffset; (no such instruction here)
									// other version: else
										AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								}
								break;

							case XmlKind.ControlDataC_4:
								if (!node.AttribIteratorValue(out clampOpenOffsetRows))
									AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								break;

							// additions for multi-band machine

							case XmlKind.ControlDataC_5:
								if (!(node.AttribIteratorValue(out string borderPosText) && Enum.TryParse(borderPosText, out ycBorderPos)))
									AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								break;

							case XmlKind.ControlDataC_6:
								if (!node.AttribIteratorValue(out ycBorderPosOffsetNeedle))
									AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								break;

							case XmlKind.ControlDataC_7:
								// Read into a local, as with c0, so a bad value leaves the flag
								// unchanged and a good one turns null into true or false.
								if (!node.AttribIteratorValue(out bool excludeValue))
									AddError(node.Name.LocalName, kind, ErrorType.InvalidValue);
								else
									isExcludeFromCombining = excludeValue;
								break;

							case XmlKind.IsAuto:
								if (!node.AttribIteratorValue(out isAuto))
									AddError(node.Name.LocalName, node.Name.LocalName, ErrorType.InvalidValue);
								break;

							case XmlKind.IsTransparent:
								if (!node.AttribIteratorValue(out isTransparent))
									AddError(node.Name.LocalName, node.Name.LocalName, ErrorType.InvalidValue);
								break;

							default:
								AddWarning(node.Name.LocalName, kind, WarningType.ValueIgnored);
								break;
						}
					}
					break;

				default:
					// An unknown version is reported as an error, but the method still returns
					// true with nothing read from the node.
					AddError(node.Name.LocalName, "VersionAttribute", ErrorType.InvalidValue);
					break;
			}

			return true;
		}

		/// <summary>
		/// Fields are filled in order and the method returns at the first word that fails, so
		/// fields before that word are already changed. Example: "true,,5" sets isSwing to true,
		/// then the empty second word fails Enum.TryParse and false is returned before the offset
		/// is read. The auto and transparent flags are not touched.
		/// </summary>
		public override bool Parse(string text)
		{
			string[] words = text.Split(",".ToCharArray());
			// Split always returns at least one word, so words[0] exists; the swing flag is the
			// one field every line must carry, and bool.TryParse ignores case.
			if (!bool.TryParse(words[0], out bool parsedBool))
				return false;
			isSwing = parsedBool;

			// Each later field is optional: "false" alone sets only isSwing and returns true,
			// keeping every other field.
			if (words.Length > 1 && !Enum.TryParse(words[1], out clampInstruction))
				return false;
			if (words.Length > 2 && !ushort.TryParse(words[2], out clampOffsetRows))
				return false;
			if (words.Length > 3 && !Enum.TryParse(words[3], out clampOpenInstruction))
				return false;
			if (words.Length > 4 && !ushort.TryParse(words[4], out clampOpenOffsetRows))
				return false;
			if (words.Length > 5 && !Enum.TryParse(words[5], out ycBorderPos))
				return false;
			if (words.Length > 6 && !ushort.TryParse(words[6], out ycBorderPosOffsetNeedle))
				return false;

			// parsedBool is reused here for the eighth field, the exclude-from-combining flag.
			if (words.Length > 7)
			{
				if (!bool.TryParse(words[7], out parsedBool))
					return false;
				isExcludeFromCombining = parsedBool;
			}

			return true;
		}

		/// <summary>
		/// Pass through isAuto and isTransparent and compare
		/// </summary>
		internal override bool IsEqual(ControlDataBase other)
		{
			var baseCompareResult = BaseIsEqual(this, other);
			// The base comparison settles the result unless it asks for a detailed check; only
			// then is other cast to this class.
			if (baseCompareResult != CompareResult.CheckForDetails)
				return baseCompareResult == CompareResult.Equal;

			var o = (ControlDataYcPreset)other;
			// Raw fields are compared, including values that the getters hide while auto or
			// transparent is set.
			return
				isSwing == o.isSwing &&
				clampInstruction == o.clampInstruction && clampOffsetRows == o.clampOffsetRows &&
				clampOpenInstruction == o.clampOpenInstruction && clampOpenOffsetRows == o.clampOpenOffsetRows &&
				ycBorderPos == o.ycBorderPos && ycBorderPosOffsetNeedle == o.ycBorderPosOffsetNeedle &&
				isExcludeFromCombining == o.isExcludeFromCombining;
		}
	}
}
