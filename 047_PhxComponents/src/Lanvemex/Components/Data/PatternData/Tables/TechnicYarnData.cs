/*
 * Holds the technic color assignment and usage flags of one yarn, and reads them back from a
 * version 1 storage node. IsUsed is true when either the Sintral-function flag or the
 * technical-color flag is set. CopyTo, Reset and Load set the properties directly, with no undo
 * recording or events.
 */
using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class TechnicYarnData
	{
		internal Key16 AssignedTechnicColor { get; set; }
		internal Key16 TechnicColorPresetObsoleteForLoadingOldFileFormat { get; set; }
		internal bool IsFromSintralFunction { get; set; }
		internal bool IsUsedByTechnicalColor { get; set; }
		internal bool IsUsed => IsFromSintralFunction || IsUsedByTechnicalColor;
		internal FixedType TechnicColorStateFixed { get; set; }

		/// <summary>
		/// Overwrites the target's assigned color, both usage flags and the fixed state.
		/// </summary>
		internal void CopyTo(TechnicYarnData target)
		{
			target.AssignedTechnicColor = AssignedTechnicColor;
			target.IsFromSintralFunction = IsFromSintralFunction;
			target.IsUsedByTechnicalColor = IsUsedByTechnicalColor;
			target.TechnicColorStateFixed = TechnicColorStateFixed;
		}

		public void Reset()
		{
			AssignedTechnicColor = Key16.Empty;
			IsFromSintralFunction = false;
			TechnicColorStateFixed = FixedType.NotFixed;
			IsUsedByTechnicalColor = false;
		}

		public YElement Save(IStorageSchema schema, YElement targetNode)
		{
			return null;
		}

		public bool Load(YElement node)
		{
			// A missing version attribute means the node is not of this kind; it is reported as
			// WrongNode and loading fails.
			int? version = node.VersionAttribute();
			if (version == null)
			{
				FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
				return false;
			}

			switch (version)
			{
				case 1:
					// Walks the node's attributes one by one. Each handled case ends with
					// continue, so only unrecognised kinds reach the ValueIgnored warning below.
					for (var type = node.AttribIteratorXmlKindFirst(); type != XmlKind.None; type = node.AttribIteratorXmlKindNext())
					{
						switch (type) // Sortierung nach Häufigkeit.
						{
							case XmlKind.VersionAttribute: // Nothing to do.
								continue;
							case XmlKind.t0:
								// An unreadable value is reported and the property keeps its
								// previous value; loading still returns true.
								if (!node.AttribIteratorValue(out Key16 tcKey))
								{
									FileReportWriter.AddError(node.Name.LocalName, type, FileReport.ErrorType.InvalidValue);
									continue;
								}
									AssignedTechnicColor = tcKey;
								continue;
							case XmlKind.t1:
								if (!node.AttribIteratorValue(out Key16 tcpKey))
								{
									FileReportWriter.AddError(node.Name.LocalName, type, FileReport.ErrorType.InvalidValue);
									continue;
								}

									TechnicColorPresetObsoleteForLoadingOldFileFormat = tcpKey;
								continue;
							case XmlKind.t2:
								if (!node.AttribIteratorValue(out bool isFromSintralFunction))
								{
									FileReportWriter.AddError(node.Name.LocalName, type, FileReport.ErrorType.InvalidValue);
									continue;
								}

									IsFromSintralFunction = isFromSintralFunction;
								continue;
							case XmlKind.t3:
								// The fixed state is stored as the enum name and parsed with
								// Enum.TryParse; a failed read or a failed parse reports one
								// InvalidValue error.
								if (!node.AttribIteratorValue(out string tcsFixed) || !Enum.TryParse<FixedType>(tcsFixed, out var tcsFixedResult))
								{
									FileReportWriter.AddError(node.Name.LocalName, type, FileReport.ErrorType.InvalidValue);
									continue;
								}

									TechnicColorStateFixed = tcsFixedResult;
								continue;
							case XmlKind.t4:
								if (!node.AttribIteratorValue(out bool isUsedByTechnicalColor))
								{
									FileReportWriter.AddError(node.Name.LocalName, type, FileReport.ErrorType.InvalidValue);
									continue;
								}

								IsUsedByTechnicalColor = isUsedByTechnicalColor;
								continue;
						}
						FileReportWriter.AddWarning(node.Name.LocalName, type, FileReport.WarningType.ValueIgnored);
					}
					break;
				default:
					// Any version other than 1 is rejected without reading attributes.
					FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported, false);
					return false;
			}
			return true;
		}
	}
}
