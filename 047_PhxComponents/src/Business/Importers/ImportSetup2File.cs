/*
 * Reads a setup XML stream and turns its recognised sections into table nodes, MetaNode values and
 * error messages, all held in state inherited from ImportSetupBase. Load finds each section by
 * element name anywhere under the root, records the raw element in setupElements and passes it to
 * a section loader; the first result other than Success stops the import. Loaders write into
 * setupNodes, the MetaNode, the sfygaNode field or the gauge fields, and create table items
 * through temporaryProjectData. Several loaders share a node, so section order matters: WMF before
 * WBF, YW before YU, MSECIND before MSEC and MSECK, and the wheel sections before the yarn length
 * corrections and yarns. Most values that fail to parse are added to errors as invalid-value
 * messages, and the import carries on.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Business.Importers.Nodes;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Framework;

namespace Phx.Components.Business.Importers
{
	/// <summary>
	/// Setup importer whose results (setupNodes, setupElements, errors and the temporary project
	/// tables) are filled in place on the instance, so they are still available after Load returns.
	/// </summary>
	internal sealed class ImportSetup2File : ImportSetupBase
	{
		public ImportSetup2File(IPatternCollection patternCollection)
		{
			this.patternCollection = patternCollection;
		}

		/// <summary>
		/// The whole stream is parsed into an XDocument before any state is touched, so malformed
		/// XML throws from XDocument.Load before the Meta node or the static flags change. Sections
		/// are then processed in a fixed order. Each section that is present is registered in
		/// setupElements and loaded; a section that is absent is skipped.
		/// </summary>
		public override ImportSetupResult Load(Stream ioStream)
		{
			var setupDocument = XDocument.Load(ioStream);
			if (setupDocument.Root == null)
			{
				return ImportSetupResult.FileReadFailed;
			}

			// The Meta node is created before any section is read, because the loaders for
			// comment, NPK, NPSK, NPR, WM, MSEC and the yarn length control settings index
			// setupNodes[Meta] directly and cast it to MetaNode.
			setupNodes[Meta] = new MetaNode();
			// These flags are static on NodeBase, so they are reset on every load. Without the
			// reset, the millimetre flag or the unit message state from an earlier import would
			// carry into this one.
			NodeBase.IsMMValuesInSetup = default;
			NodeBase.IsDifferentUnitMessageDone = default;

			// Any attribute value other than the exact string "0" turns the flag on, so "1" and
			// even an empty value both count as true. A missing attribute leaves the flag false.
			var setupSystemAttribute = setupDocument.Root.Attribute("SD_b_BO_SetupNPInMM");
			if (setupSystemAttribute != null && setupSystemAttribute.Value != "0")
			{
				NodeBase.IsMMValuesInSetup = true;
			}

			// Descendants searches the whole tree, not just the root's children, and
			// FirstOrDefault takes the first match in document order. If a section name appears
			// twice, only its first copy is read.
			var npDataElement = setupDocument.Root.Descendants("_NP-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.NP, npDataElement);
				var result = LoadStitchLength(npDataElement);
				// A non-success result ends the import at once and leaves later sections unread.
				// Every loader in this class returns Success, so the import runs through all
				// sections and reports problems through errors instead.
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_NPS-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.NPS, npDataElement);
				var result = LoadStitchLengthSecond(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_NPGK-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.NPGK, npDataElement);
				// Stitch length group values are rounded away from zero, whereas the NP and NPS
				// stitch length loaders truncate.
				var result = LoadStitchLengthGroup(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_RS-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.RS, npDataElement);
				var result = LoadCycles(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_MC1-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.MC1, npDataElement);
				// MC1 fills only the gauge and needleHookGauge fields; no node is stored for it.
				var result = LoadMC1(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_MSECIND-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.MSECIND, npDataElement);
				// The index-based carriage speed entries are read before the _MSEC-DATA_ and
				// _MSECK-DATA_ sections. All three sections add items to the same CarriageSpeed
				// node through GetOrCreateNode.
				var result = LoadCarriageSpeed(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_MSEC-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.MSEC, npDataElement);
				var result = LoadMSEC(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_MSECK-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.MSECK, npDataElement);
				// The same loader handles _MSECK-DATA_. Because LoadMSEC dispatches on child
				// element names, each section contributes whichever of MSECI, MSECC, MSECK, MSEC0
				// and MSEC1 it contains. A name present in both sections is applied twice, and the
				// later value wins for MetaNode fields.
				var result = LoadMSEC(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_PNP-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.PNP, npDataElement);
				var result = LoadReclaiming(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_COMMENT-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.COMMENT, npDataElement);
				// COMMENT, NPK, NPSK, NPR and WM all write into the MetaNode created above rather
				// than into table nodes of their own.
				var result = LoadComment(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_NPK-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.NPK, npDataElement);
				var result = LoadNpk(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_NPSK-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.NPSK, npDataElement);
				var result = LoadNpsk(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_NPR-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.NPR, npDataElement);
				var result = LoadNpr(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_WM-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.WM, npDataElement);
				var result = LoadWM(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_WMF-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.WMF, npDataElement);
				// WMF must run before WBF. LoadWbf looks up the TakeDownMain node stored here and
				// adds its belt settings to the matching entries.
				var result = LoadTakeDownMain(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_WBF-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.WBF, npDataElement);
				var result = LoadWbf(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_WpF-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.WpF, npDataElement);
				var result = LoadTakeDownAuxiliary(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_VCI-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.VCI, npDataElement);
				var result = LoadRackingCorrection(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_ESCI-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.ESCI, npDataElement);
				var result = LoadPresserFootCorrection(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_SFOINIT-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.SFOII, npDataElement);
				// SFOINIT and SFOI each build a fresh node and replace whatever is already stored
				// under their table kind.
				var result = LoadSFOIIndex(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_SFOI-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.SFOI, npDataElement);
				var result = LoadSFOI(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_SFYGA-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.SFYGA, npDataElement);
				// SFYGA items go into the sfygaNode field, not into setupNodes.
				var result = LoadSFYGA(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YPI-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YPI, npDataElement);
				var result = LoadYpi(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			// _YCI2-DATA_ is looked for only when _YCI-DATA_ is absent. Both are stored under
			// Setup2Element.YCI and parsed by LoadYci, which branches on the section's name.
			npDataElement = setupDocument.Root.Descendants("_YCI-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YCI, npDataElement);
				var result = LoadYci(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}
			else
			{
				npDataElement = setupDocument.Root.Descendants("_YCI2-DATA_").FirstOrDefault();
				if (npDataElement != null)
				{
					setupElements.Add(Setup2Element.YCI, npDataElement);
					var result = LoadYci(npDataElement);
					if (result != ImportSetupResult.Success)
					{
						return result;
					}
				}
			}

			// YCLI is read only while the AsconMeasuredMode feature is on. With the feature off,
			// the section is neither stored in setupElements nor parsed.
			if (Features.IsFeatureEnabled(FeatureKind.AsconMeasuredMode))
			{
				npDataElement = setupDocument.Root.Descendants("_YCLI-DATA_").FirstOrDefault();
				if (npDataElement != null)
				{
					setupElements.Add(Setup2Element.YCLI, npDataElement);
					var result = LoadYcli(npDataElement);
					if (result != ImportSetupResult.Success)
					{
						return result;
					}
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YDI-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YDI, npDataElement);
				var result = LoadYdi(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YW-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				// YW must precede YU. LoadYarnCarrierEngagingWidth reuses the Yc node stored here
				// and updates its carriers in place.
				setupElements.Add(Setup2Element.YW, npDataElement);
				var result = LoadYw(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YLCOPMODE-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YLCOPMODE, npDataElement);
				var result = LoadAsconMode(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			// _YLCOPDATA-DATA_ is only kept in setupElements; no loader parses its content.
			npDataElement = setupDocument.Root.Descendants("_YLCOPDATA-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YLCOPDATA, npDataElement);
			}

			npDataElement = setupDocument.Root.Descendants("_YLCLEFTYC-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YLCLEFTYC, npDataElement);
				// The left and right wheel sections share one loader and one YarnMeasureWheel
				// node. Whichever runs first also registers an empty YarnMeasureNp node.
				var result = LoadAsconWheelToYCConfig(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YLCRIGHTYC-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YLCRIGHTYC, npDataElement);
				var result = LoadAsconWheelToYCConfig(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YLCCOMMON-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YLCCOMMON, npDataElement);
				var result = LoadAsconCorrectionConfig(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YLCLEFTCOR-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YLCLEFTCOR, npDataElement);
				// The correction and yarn sections below look up the same YarnMeasureWheel node.
				// They create it only when no wheel section produced one.
				var result = LoadAsconCorrections(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YLCRIGHTCOR-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YLCRIGHTCOR, npDataElement);
				var result = LoadAsconCorrections(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YLC5COR-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YLC5COR, npDataElement);
				var result = LoadAsconCorrectionOriginal(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YLC5REGWIDTH-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YLC5REGWIDTH, npDataElement);
				var result = LoadAsconMinWidthOriginal(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YLCRIGHTYARN-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YLCRIGHTYARN, npDataElement);
				var result = LoadYlcYarn(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YLCLEFTYARN-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YLCLEFTYARN, npDataElement);
				var result = LoadYlcYarn(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YLCNPC-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YLCNPC, npDataElement);
				// If a wheel section ran, the YarnMeasureNp node it registered is reused here;
				// otherwise LoadAsconWheelToNP creates one.
				var result = LoadAsconWheelToNP(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_YU-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.YU, npDataElement);
				var result = LoadYarnCarrierEngagingWidth(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			npDataElement = setupDocument.Root.Descendants("_MC2-DATA_").FirstOrDefault();
			if (npDataElement != null)
			{
				setupElements.Add(Setup2Element.MC2, npDataElement);
				// MC2 sets the machine number, host name and online id on the MetaNode.
				var result = LoadOther(npDataElement);
				if (result != ImportSetupResult.Success)
				{
					return result;
				}
			}

			// RemoveNodes strips every child, so the root stored as Setup keeps only its
			// attributes. The section elements stored earlier are detached from the root but keep
			// their own subtrees.
			setupDocument.Root.RemoveNodes();
			setupElements.Add(Setup2Element.Setup, setupDocument.Root);

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Reads MachineNo, Hostname and OnlineID from the Value attribute of the MC2 children;
		/// other names, and children without Value, are ignored. HasOtherValues is set only when
		/// one of them is stored, so a section with only unparsable numbers leaves it as it was.
		/// </summary>
		private ImportSetupResult LoadOther(XElement xNode)
		{
			var tableMeta = (MetaNode)setupNodes[Meta];
			foreach (var oneSetupNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupNode.Name;
				var attribute = oneSetupNode.Attribute("Value");
				if (attribute != null)
				{
					if (settingKeyString.ToString() == "MachineNo")
					{
						// Integer parsing with AllowDecimalPoint accepts a decimal point only when
						// every digit after it is zero, so "12.0" gives 12 and "12.5" fails.
						// AllowLeadingSign lets "+7" through, but a negative number does not fit a
						// uint and fails.
						if (!uint.TryParse(attribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var result))
						{
							errors.Add(new ISF_InvalidValueMessage("MachineNo", attribute.Value));
							// continue moves to the next child. A bad MachineNo records one error
							// and leaves the existing MachineNumber untouched.
							continue;
						}

						tableMeta.MachineNumber = result;
						tableMeta.HasOtherValues = true;
					}
					else if (settingKeyString.ToString() == "Hostname")
					{
						tableMeta.HostName = attribute.Value;
						tableMeta.HasOtherValues = true;
					}
					else if (settingKeyString.ToString() == "OnlineID")
					{
						// Uses the same parsing rules as MachineNo but into a short, so the value
						// must lie in -32768..32767, with zeros only after any decimal point.
						if (!short.TryParse(attribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var result))
						{
							errors.Add(new ISF_InvalidValueMessage("OnlineID", attribute.Value));
							continue;
						}

						tableMeta.OnlineId = result;
						tableMeta.HasOtherValues = true;
					}
				}
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Builds a new StitchLengthGroupNode from every child with a Value attribute and replaces
		/// any node already stored. Children without Value are skipped, and so are names whose
		/// group number does not parse, with no error recorded.
		/// </summary>
		private ImportSetupResult LoadStitchLengthGroup(XElement xNode)
		{
			var stitchLengthGroupNode = new StitchLengthGroupNode();

			foreach (var oneSetupNode in xNode.Elements())
			{
				XName setupKey = oneSetupNode.Name;
				var attribute = oneSetupNode.Attribute("Value");
				var comment = oneSetupNode.Attribute("Comment");
				if (attribute != null)
				{
					var groupString = setupKey.LocalName;

					// The first four characters of the element name are dropped, and the rest must
					// be a ushort group number. A name exactly four characters long leaves an
					// empty string, which fails to parse.
					if (!ushort.TryParse(groupString.Substring(4, groupString.Length - 4), out ushort group))
					{
						continue;
					}

					if (!double.TryParse(attribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
					{
						errors.Add(new ISF_InvalidValueMessage("StitchLength", attribute.Value));
						continue;
					}

					// Scaled by 100, then rounded with MidpointRounding.AwayFromZero before the
					// cast. For example, 1.125 becomes 112.5 and rounds to 113, while 2.5 becomes
					// exactly 250.
					var value = (short)Math.Round(tempValue * 100, MidpointRounding.AwayFromZero);
					// A missing Comment is passed as an empty string, so the node receives a
					// non-null comment for every entry.
					stitchLengthGroupNode.Add(group, value, comment?.Value ?? string.Empty);
				}
			}

			setupNodes[TableKind.StitchLengthGroup] = stitchLengthGroupNode;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Only the first child element's Comment is read. An empty or missing comment leaves
		/// MetaNode.Comment unchanged, and the Value attribute and any further children are
		/// ignored.
		/// </summary>
		private ImportSetupResult LoadComment(XElement xNode)
		{
			var setupNode = setupNodes[Meta];
			var metaNode = (MetaNode)setupNode;
			var commentAttribute = xNode.FirstElement().Attribute("Comment");
			if (!string.IsNullOrEmpty(commentAttribute?.Value))
			{
				metaNode.Comment = commentAttribute.Value;
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Reads the first child of the NPK section into Npk and NpkComment; any further children
		/// are ignored.
		/// </summary>
		private ImportSetupResult LoadNpk(XElement xNode)
		{
			var setupNode = setupNodes[Meta];
			var metaNode = (MetaNode)setupNode;

			var oneSetupXmlNode = xNode.FirstElement();
			var valueAttribute = oneSetupXmlNode.Attribute("Value");
			if (valueAttribute != null)
			{
				if (!double.TryParse(valueAttribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
				{
					// A bad number records an error, but the comment below is still read.
					errors.Add(new ISF_InvalidValueMessage("NPK", valueAttribute.Value));
				}
				else
				{
					// Scaled by 100 and truncated toward zero by the cast: 2.5 gives 250, and
					// -1.237 gives -123.7, stored as -123.
					var value = (short)(tempValue * 100);
					metaNode.Npk = value;
				}
			}

			var commentAttribute = oneSetupXmlNode.Attribute("Comment");
			if (!string.IsNullOrEmpty(commentAttribute?.Value))
			{
				metaNode.NpkComment = commentAttribute.Value;
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Same shape as LoadNpk, but scaled by 10: 3.45 gives 34.5, which is truncated to 34.
		/// </summary>
		private ImportSetupResult LoadNpsk(XElement xNode)
		{
			var setupNode = setupNodes[Meta];
			var metaNode = (MetaNode)setupNode;

			var oneSetupXmlNode = xNode.FirstElement();
			var valueAttribute = oneSetupXmlNode.Attribute("Value");
			if (valueAttribute != null)
			{
				if (!double.TryParse(valueAttribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
				{
					errors.Add(new ISF_InvalidValueMessage("NPSK", valueAttribute.Value));
				}
				else
				{
					var value = (short)(tempValue * 10);
					metaNode.Npsk = value;
				}
			}

			var commentAttribute = oneSetupXmlNode.Attribute("Comment");
			if (!string.IsNullOrEmpty(commentAttribute?.Value))
			{
				metaNode.NpskComment = commentAttribute.Value;
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Value must hold four comma-separated numbers, stored in order as front-to-left,
		/// rear-to-left, front-to-right and rear-to-right, each scaled by 100 and truncated. For
		/// example, "1.5,2,0.25,-1" gives 150, 200, 25 and -100. Any other count records one error
		/// and sets none of them. With four parts, each part that fails records its own error while
		/// the others are still stored.
		/// </summary>
		private ImportSetupResult LoadNpr(XElement xNode)
		{
			var setupNode = setupNodes[Meta];
			var metaNode = (MetaNode)setupNode;

			var oneSetupXmlNode = xNode.FirstElement();
			var valueAttribute = oneSetupXmlNode.Attribute("Value");
			if (valueAttribute != null)
			{
				// Split keeps empty entries, so "1,,2,3" still has four parts and only the empty
				// one fails.
				var values = valueAttribute.Value.Split(",".ToCharArray());
				if (values.Length != 4)
				{
					errors.Add(new ISF_InvalidValueMessage("NPR", valueAttribute.Value));
				}
				else
				{
					if (!double.TryParse(values[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
					{
						errors.Add(new ISF_InvalidValueMessage("NPR", valueAttribute.Value));
					}
					else
					{
						var value = (short)(tempValue * 100);
						metaNode.ValueNprFrontToLeft = value;
					}

					if (!double.TryParse(values[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
					{
						errors.Add(new ISF_InvalidValueMessage("NPR", valueAttribute.Value));
					}
					else
					{
						var value = (short)(tempValue * 100);
						metaNode.ValueNprRearToLeft = value;
					}

					if (!double.TryParse(values[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
					{
						errors.Add(new ISF_InvalidValueMessage("NPR", valueAttribute.Value));
					}
					else
					{
						var value = (short)(tempValue * 100);
						metaNode.ValueNprFrontToRight = value;
					}

					if (!double.TryParse(values[3], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
					{
						errors.Add(new ISF_InvalidValueMessage("NPR", valueAttribute.Value));
					}
					else
					{
						var value = (short)(tempValue * 100);
						metaNode.ValueNprRearToRight = value;
					}
				}
			}

			var commentAttribute = oneSetupXmlNode.Attribute("Comment");
			if (!string.IsNullOrEmpty(commentAttribute?.Value))
			{
				metaNode.NprComment = commentAttribute.Value;
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Handles the WMP and WMKP children of the WM section. Both are parsed as plain integers
		/// with the current culture, unlike the invariant decimal parsing used in most loaders;
		/// other element names are skipped.
		/// </summary>
		private ImportSetupResult LoadWM(XElement xNode)
		{
			var setupNode = setupNodes[Meta];
			var metaNode = (MetaNode)setupNode;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				var elementName = oneSetupXmlNode.Name.LocalName;
				switch (elementName)
				{
					case "WMP":
						{
							var valueAttribute = oneSetupXmlNode.Attribute("Value");
							if (valueAttribute != null)
							{
								if (!short.TryParse(valueAttribute.Value, out var value))
								{
									errors.Add(new ISF_InvalidValueMessage("WMP", valueAttribute.Value));
								}
								else
								{
									metaNode.ValueWmP = value;
								}
							}

							var commentAttribute = oneSetupXmlNode.Attribute("Comment");
							if (string.IsNullOrEmpty(commentAttribute?.Value))
							{
								// continue here skips only the comment assignment. Nothing follows
								// the switch inside the loop, so it has the same effect as break.
								continue;
							}

							metaNode.CommentWmP = commentAttribute.Value;
							break;
						}

					case "WMKP":
						{
							var valueAttribute = oneSetupXmlNode.Attribute("Value");
							if (valueAttribute != null)
							{
								if (!short.TryParse(valueAttribute.Value, out var value))
								{
									errors.Add(new ISF_InvalidValueMessage("WMKP", valueAttribute.Value));
								}
								else
								{
									metaNode.ValueWmKP = value;
								}
							}

							var commentAttribute = oneSetupXmlNode.Attribute("Comment");
							if (!string.IsNullOrEmpty(commentAttribute?.Value))
							{
								metaNode.CommentWmKP = commentAttribute.Value;
							}

							break;
						}

					default:
						continue;
				}
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Sets an automatic type and a cabinet width on yarn carrier items in the Yc node, reusing
		/// the node and any carrier already in it and creating them otherwise. New carrier items
		/// are also added to a table reference taken from DependencyInjectionFactory. The node is
		/// stored under TableKind.Yc at the end, where the later YU section finds it.
		/// </summary>
		private ImportSetupResult LoadYw(XElement xNode)
		{
			YarnCarrierNode? nodeYw = null;

			if (setupNodes.TryGetValue(TableKind.Yc, out var setupNode))
			{
				nodeYw = (YarnCarrierNode)setupNode;
			}

			if (nodeYw == null)
			{
				nodeYw = new YarnCarrierNode();
			}

			var tmpRef = DependencyInjectionFactory.GetInstance<ITableRefYc>();
			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				var settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				if (attribute != null)
				{
					// The element name minus its first three characters serves both as the carrier
					// name on a new item and as the input for the carrier number lookup.
					var settingItemId = settingKeyString.LocalName.Substring(3);

					var yarnCarrier = YarnCarrierNameProvider.GetYarnCarrierNumber(settingItemId);

					ITableItemRefYc tmpItem;
					var singleAdded = false;

					// Carriers are matched by the Key16 built from the carrier number. A second
					// element for the same carrier therefore updates the existing item instead of
					// adding another.
					var existItem = nodeYw.items.FirstOrDefault(x =>
					{
						return x.Key.Key == new Key16((ushort)yarnCarrier).Key;
					});

					if (existItem != null)
					{
						tmpItem = nodeYw.items.FirstOrDefault(x => x.Key.Key == new Key16((ushort)yarnCarrier).Key)!;
						singleAdded = true;
					}
					else
					{
						tmpItem = tmpRef.CreateItem();
						tmpItem.YarnCarrierSintralName = settingItemId;
						tmpItem.Key = new Key16((ushort)yarnCarrier);
						tmpRef.Add(tmpItem);
					}

					if (!int.TryParse(attribute.Value, out var strYC))
					{
						errors.Add(new ISF_InvalidValueMessage("Yc", attribute.Value));
					}
					else
					{
						// The integer is multiplied by 32/25.4, 1 is added, and the result is
						// truncated. For example, 100 gives 125.98 + 1 = 126.98, stored as 126,
						// and 0 gives 1.
						var ycConfig = (int)((strYC * 32.0 / 25.4) + 1);

						tmpItem?.SetTypeAndCabinetWidth(YcType.Automatic, ycConfig);
					}

					// singleAdded means the item was already in the node, so an item is added only
					// when it was newly created. A new item is added even when its number failed
					// to parse, in which case it keeps its defaults.
					if (!singleAdded)
					{
						nodeYw.Add(tmpItem);
					}
				}
			}

			setupNodes[TableKind.Yc] = nodeYw;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Returns the node registered for the table kind, or creates a new TNode and registers it
		/// at once so that later loaders share it. If a node of a different type is already stored
		/// under that kind, the cast throws InvalidCastException.
		/// </summary>
		private TNode GetOrCreateNode<TNode>(TableKind tableKind)
			where TNode : NodeBase, new()
		{
			TNode node;
			if (this.setupNodes.TryGetValue(tableKind, out NodeBase? n))
			{
				node = (TNode)n;
			}
			else
			{
				node = new TNode();
				this.setupNodes[tableKind] = node;
			}

			return node;
		}

		/// <summary>
		/// Reads only the first child: Value is parsed as a current-culture integer and cast
		/// directly to YarnLengthControlWorkingMode, and a non-empty Comment fills the description.
		/// </summary>
		private ImportSetupResult LoadAsconMode(XElement xNode)
		{
			var setupNode = setupNodes[Meta];
			var metaNode = (MetaNode)setupNode;

			var oneSetupXmlNode = xNode.FirstElement();
			var valueAttribute = oneSetupXmlNode.Attribute("Value");
			if (valueAttribute != null)
			{
				if (!int.TryParse(valueAttribute.Value, out var valueNpk))
				{
					errors.Add(new ISF_InvalidValueMessage("YLCOPMODE", valueAttribute.Value));
				}
				else
				{
					metaNode.YlcWorkingMode = (YarnLengthControlWorkingMode)valueNpk;
				}
			}

			var commentAttribute = oneSetupXmlNode.Attribute("Comment");
			if (!string.IsNullOrEmpty(commentAttribute?.Value))
			{
				metaNode.YlcWorkingModeDescription = commentAttribute.Value;
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Handles the Cor and MaxError children of the common yarn length control section, both
		/// scaled by 10 and truncated. For example, Cor "-1.25" becomes -12 in a short, and
		/// MaxError "3.5" becomes 35 in a ushort. Other element names fall through the switch and
		/// are ignored.
		/// </summary>
		private ImportSetupResult LoadAsconCorrectionConfig(XElement xNode)
		{
			var setupNode = setupNodes[Meta];
			var metaNode = (MetaNode)setupNode;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				var settingKeyString = oneSetupXmlNode.Name.LocalName;
				switch (settingKeyString)
				{
					case "Cor":
						{
							var valueAttribute = oneSetupXmlNode.Attribute("Value");
							if (valueAttribute != null)
							{
								if (!double.TryParse(valueAttribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
								{
									errors.Add(new ISF_InvalidValueMessage("YLCCOMMON", valueAttribute.Value));
								}
								else
								{
									metaNode.YlcCorrectionAllWheels = (short)(tempValue * 10);
								}
							}

							var commentAttribute = oneSetupXmlNode.Attribute("Comment");
							if (string.IsNullOrEmpty(commentAttribute?.Value))
							{
								// continue only skips the description; nothing else follows in the
								// loop body.
								continue;
							}

							metaNode.YlcCorrectionAllWheelsDescription = commentAttribute.Value;
							break;
						}

					case "MaxError":
						{
							var valueAttribute = oneSetupXmlNode.Attribute("Value");
							if (valueAttribute != null)
							{
								if (!double.TryParse(valueAttribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
								{
									errors.Add(new ISF_InvalidValueMessage("YLCCOMMON", valueAttribute.Value));
								}
								else
								{
									metaNode.YlcMaxDeviationPerRow = (ushort)(tempValue * 10);
								}
							}

							var commentAttribute = oneSetupXmlNode.Attribute("Comment");
							if (!string.IsNullOrEmpty(commentAttribute?.Value))
							{
								metaNode.YlcMaxDeviationPerRowDescription = commentAttribute.Value;
							}

							break;
						}
				}
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Reads only the first child of the YLC5COR section, scaling Value by 10 with truncation
		/// into YlcCorrectionOriginal; for example, 0.75 gives 7.
		/// </summary>
		private ImportSetupResult LoadAsconCorrectionOriginal(XElement xNode)
		{
			var setupNode = setupNodes[Meta];
			var metaNode = (MetaNode)setupNode;

			var oneSetupXmlNode = xNode.FirstElement();
			var valueAttribute = oneSetupXmlNode.Attribute("Value");
			if (valueAttribute != null)
			{
				if (!double.TryParse(valueAttribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
				{
					errors.Add(new ISF_InvalidValueMessage("YLC5COR", valueAttribute.Value));
				}
				else
				{
					metaNode.YlcCorrectionOriginal = (short)(tempValue * 10);
				}
			}

			var commentAttribute = oneSetupXmlNode.Attribute("Comment");
			if (!string.IsNullOrEmpty(commentAttribute?.Value))
			{
				metaNode.YlcCorrectionOriginalDescription = commentAttribute.Value;
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Value must be two comma-separated current-culture integers. The first goes to
		/// YlcMinDistanceOriginal and the second to YlcMinDistanceOriginalChangedNeedles. A wrong
		/// count records one error; with two parts, each part that fails records its own error and
		/// leaves its field unchanged.
		/// </summary>
		private ImportSetupResult LoadAsconMinWidthOriginal(XElement xNode)
		{
			var setupNode = setupNodes[Meta];
			var metaNode = (MetaNode)setupNode;

			var oneSetupXmlNode = xNode.FirstElement();
			var valueAttribute = oneSetupXmlNode.Attribute("Value");

			if (valueAttribute != null)
			{
				var values = valueAttribute.Value.Split(",".ToCharArray());
				if (values.Length == 2)
				{
					if (!short.TryParse(values[0], out var tempValue))
					{
						errors.Add(new ISF_InvalidValueMessage("YLC5REGWIDTH-DATA", valueAttribute.Value));
					}
					else
					{
						metaNode.YlcMinDistanceOriginal = tempValue;
					}

					if (!short.TryParse(values[1], out tempValue))
					{
						errors.Add(new ISF_InvalidValueMessage("YLC5REGWIDTH-DATA", valueAttribute.Value));
					}
					else
					{
						metaNode.YlcMinDistanceOriginalChangedNeedles = tempValue;
					}
				}
				else
				{
					errors.Add(new ISF_InvalidValueMessage("YLC5REGWIDTH-DATA", valueAttribute.Value));
				}
			}

			var commentAttribute = oneSetupXmlNode.Attribute("Comment");
			if (!string.IsNullOrEmpty(commentAttribute?.Value))
			{
				metaNode.YlcMinDistanceOriginalDescription = commentAttribute.Value;
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Maps each element of a left or right wheel section onto a YarnMeasureWheel item, storing
		/// a carrier key derived from Value, a YCU number from Ycd and a description from Comment.
		/// Both sections reuse the same wheel node. When the node is first created, an empty
		/// YarnMeasureNp node is registered with it so that the later NPC section can find one.
		/// </summary>
		private ImportSetupResult LoadAsconWheelToYCConfig(XElement xNode)
		{
			YarnMeasureWheelNode nodeYC;
			if (setupNodes.TryGetValue(TableKind.YarnMeasureWheel, out NodeBase? setupNode))
			{
				nodeYC = (YarnMeasureWheelNode)setupNode;
			}
			else
			{
				nodeYC = new YarnMeasureWheelNode();
				setupNodes[TableKind.YarnMeasureWheel] = nodeYC;

				var nodeYCNP = new YarnMeasureNpNode();
				setupNodes[TableKind.YarnMeasureNp] = nodeYCNP;
			}

			// Items are created from the temporary project's wheel table but collected only in the
			// wheel node here.
			var tmpItem = temporaryProjectData.TableYarnMeasureWheel;

			var wasLeft = false;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				// The wheel number is the element name after its first five characters and must
				// fit a byte. Other children are skipped without an error.
				if (byte.TryParse(oneSetupXmlNode.Name.LocalName.Substring(5), out var wheel))
				{
					var key = new Key16(wheel);
					// An existing item for the wheel is reused, so the left and right sections can
					// both write to the same wheel.
					var item = nodeYC.Items.FirstOrDefault(item => item.Key.Key == key.Key);
					if (item == null)
					{
						item = tmpItem.CreateItem();
						item.Key = key;
						item.YarnMeasureWheelNumber = wheel;
					}

					var valueAttribute = oneSetupXmlNode.Attribute("Value");
					var ycAttribute = oneSetupXmlNode.Attribute("Ycd");
					var commentAttribute = oneSetupXmlNode.Attribute("Comment");

					if (valueAttribute != null)
					{
						if (!ushort.TryParse(valueAttribute.Value, out var value))
						{
							errors.Add(new ISF_InvalidValueMessage("YarnMeasureWheel", valueAttribute.Value));
						}
						else
						{
							// Values are folded into carrier numbers by range. From 97 upward, the
							// offset from 96 is grouped in pairs, and pair n maps to 4n-3 and
							// 4n-2: 97 gives 1, 98 gives 2, 99 gives 5 and 100 gives 6, and
							// wasLeft is set. From 65, 64 is subtracted (70 gives 6). From 33, 32
							// is subtracted (40 gives 8). Lower values stay as they are.
							if (value >= 97)
							{
								value = (ushort)(value - 96);
								var wheelFact = (ushort)((value + (value % 2)) / 2);
								value = (ushort)(((wheelFact - 1) * 4) + (value % 2 == 1 ? 1 : 2));
								wasLeft = true;
							}
							else if (value >= 65)
							{
								value -= 64;
							}
							else if (value >= 33)
							{
								value -= 32;
							}

							item.MainNode.YYarnCarrierKey = new Key16(value);
						}
					}

					if (ycAttribute != null)
					{
						// Ycd is read only after wasLeft has been set by a value of 97 or more;
						// until then it is ignored.
						if (wasLeft)
						{
							if (!byte.TryParse(ycAttribute.Value, out var value))
							{
								errors.Add(new ISF_InvalidValueMessage("YarnMeasureWheel", ycAttribute.Value));
							}
							else
							{
								item.MainNode.YCUNumber = value;
							}
						}
					}

					if (!string.IsNullOrEmpty(commentAttribute?.Value))
					{
						item.MainNode.Description = commentAttribute.Value;
					}

					nodeYC.Add(item);
				}
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Stores a correction for each wheel of a left or right correction section on the shared
		/// YarnMeasureWheel item, creating the node or the item when needed. Value is scaled by 10
		/// and truncated into a short, so 1.25 gives 12.
		/// </summary>
		private ImportSetupResult LoadAsconCorrections(XElement xNode)
		{
			YarnMeasureWheelNode nodeYC;
			if (setupNodes.TryGetValue(TableKind.YarnMeasureWheel, out NodeBase? setupNode))
			{
				nodeYC = (YarnMeasureWheelNode)setupNode;
			}
			else
			{
				nodeYC = new YarnMeasureWheelNode();
				setupNodes[TableKind.YarnMeasureWheel] = nodeYC;
			}

			var tmpItem = temporaryProjectData.TableYarnMeasureWheel;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;

				// The wheel number starts after five characters. Two characters are tried first,
				// and one if they do not form a number. So a name whose sixth and seventh
				// characters are "12" gives wheel 12, and one with "3x" there gives wheel 3.
				if (ushort.TryParse(settingKeyString.LocalName.Substring(5, 2), out var key) || ushort.TryParse(settingKeyString.LocalName.Substring(5, 1), out key))
				{
					var wheel = new Key16(key);
					var item = nodeYC.Items.FirstOrDefault(item => item.Key.Key == wheel.Key);
					if (item == null)
					{
						item = tmpItem.CreateItem();
						item.Key = wheel;
					}

					var attribute = oneSetupXmlNode.Attribute("Value");
					if (attribute != null)
					{
						if (!double.TryParse(attribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
						{
							errors.Add(new ISF_InvalidValueMessage("YarnMeasureWheel", attribute.Value));
						}
						else
						{
							item.MainNode.Correction = (short)(tempValue * 10);
						}
					}

					nodeYC.Add(item);
				}
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Creates one yarn item per element of a left or right yarn section and attaches it to the
		/// shared wheel node with AddYarn. The element name supplies the wheel number, read from
		/// the sixth character up to the first "Yarn" (case-insensitive), and the yarn number, read
		/// after the first "-". An element where either part fails to parse is skipped.
		/// </summary>
		private ImportSetupResult LoadYlcYarn(XElement xNode)
		{
			YarnMeasureWheelNode nodeYC;
			if (setupNodes.TryGetValue(TableKind.YarnMeasureWheel, out NodeBase? setupNode))
			{
				nodeYC = (YarnMeasureWheelNode)setupNode;
			}
			else
			{
				nodeYC = new YarnMeasureWheelNode();
				setupNodes[TableKind.YarnMeasureWheel] = nodeYC;
			}

			var tmpYarnTable = temporaryProjectData.TableYarn;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				if (byte.TryParse(settingKeyString.LocalName.Substring(5, settingKeyString.LocalName.IndexOf("Yarn", StringComparison.OrdinalIgnoreCase) - 5), out var wheel) && ushort.TryParse(settingKeyString.LocalName.Substring(settingKeyString.LocalName.IndexOf("-", StringComparison.OrdinalIgnoreCase) + 1), out var yarnNr))
				{
					var item = tmpYarnTable.CreateItem();
					// Each yarn gets the next free key from the temporary yarn table.
					item.Key = tmpYarnTable.GetNextFreeKey();
					item.YarnMeasureWheelForSetup = wheel;
					// yarnNr is parsed and then formatted back to text, so leading zeros are
					// dropped: "007" is stored as "7".
					item.YarnNumber = yarnNr.ToString();

					var attribute = oneSetupXmlNode.Attribute("Value");
					if (attribute != null)
					{
						// Value holds quality, thread count, threads in yarn and quality unit. Any
						// other count records one error, but the yarn is still added with only its
						// wheel and number set. With four parts, each field that fails records its
						// own error under the section's name.
						var splittedStrings = attribute.Value.Split(",".ToCharArray());
						if (splittedStrings.Length == 4)
						{
							if (!double.TryParse(splittedStrings[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var qualitiyValue))
							{
								errors.Add(new ISF_InvalidValueMessage(xNode.Name.LocalName, attribute.Value));
							}
							else
							{
								item.Quality = qualitiyValue;
							}

							if (!byte.TryParse(splittedStrings[1], out var threadCount))
							{
								errors.Add(new ISF_InvalidValueMessage(xNode.Name.LocalName, attribute.Value));
							}
							else
							{
								item.ThreadCountForSetup = threadCount;
							}

							if (!int.TryParse(splittedStrings[2], out var threadsInYarn))
							{
								errors.Add(new ISF_InvalidValueMessage(xNode.Name.LocalName, attribute.Value));
							}
							else
							{
								item.ThreadsInYarn = threadsInYarn;
							}

							if (!int.TryParse(splittedStrings[3], out var qualityUnitTemp))
							{
								errors.Add(new ISF_InvalidValueMessage(xNode.Name.LocalName, attribute.Value));
							}
							else
							{
								// The integer is cast to YarnQualityUnit unchanged.
								item.QualityUnit = (YarnQualityUnit)qualityUnitTemp;
							}
						}
						else
						{
							errors.Add(new ISF_InvalidValueMessage(xNode.Name.LocalName, attribute.Value));
						}
					}

					var commentAttribute = xNode.Attribute("Comment");
					if (!string.IsNullOrEmpty(commentAttribute?.Value))
					{
						item.Description = commentAttribute.Value;
					}

					nodeYC.AddYarn(item);
				}
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Adds one tuple of wheel, teeth, group and spec flag for each element whose Value has
		/// four comma-separated fields; the element name is not used. A field that fails to parse
		/// keeps its zero default, so "3,x,1,1" adds (3, 0, 1, true). A wrong field count records
		/// an error and adds nothing.
		/// </summary>
		private ImportSetupResult LoadAsconWheelToNP(XElement xNode)
		{
			YarnMeasureNpNode nodeYC;
			if (setupNodes.TryGetValue(TableKind.YarnMeasureNp, out NodeBase? setupNode))
			{
				nodeYC = (YarnMeasureNpNode)setupNode;
			}
			else
			{
				nodeYC = new YarnMeasureNpNode();
				setupNodes[TableKind.YarnMeasureNp] = nodeYC;
			}

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				var npWheel = (wheel: (ushort)0, teeth: (ushort)0, group: (byte)0, spec: false);

				var attribute = oneSetupXmlNode.Attribute("Value");
				if (attribute != null)
				{
					var splittedStrings = attribute.Value.Split(",".ToCharArray());
					if (splittedStrings.Length != 4)
					{
						errors.Add(new ISF_InvalidValueMessage("YarnMeasureNp", attribute.Value));
					}
					else
					{
						if (ushort.TryParse(splittedStrings[0], out var wheel))
						{
							npWheel.wheel = wheel;
						}

						if (ushort.TryParse(splittedStrings[1], out var teeth))
						{
							npWheel.teeth = teeth;
						}

						if (byte.TryParse(splittedStrings[2], out var group))
						{
							npWheel.group = group;
						}

						if (byte.TryParse(splittedStrings[3], out var spec))
						{
							// Any non-zero byte counts as true; "0" or an unparsable spec leaves
							// it false.
							npWheel.spec = spec != 0 ? true : false;
						}

						nodeYC.Add(npWheel);
					}
				}
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Dispatches on child names. MSECI and MSECC go to MetaNode values scaled by 100. MSECK
		/// carries a speed and a row count. MSEC0 and MSEC1 become carriage speed items in the
		/// shared CarriageSpeed node. Unknown names are skipped.
		/// </summary>
		private ImportSetupResult LoadMSEC(XElement xNode)
		{
			var setupNode = setupNodes[Meta];
			var metaNode = (MetaNode)setupNode;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName xmlName = oneSetupXmlNode.Name;
				var settingKeyString = xmlName.LocalName;
				switch (settingKeyString)
				{
					case "MSECI":
						{
							var valueAttribute = oneSetupXmlNode.Attribute("Value");
							if (valueAttribute != null)
							{
								if (!double.TryParse(valueAttribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
								{
									errors.Add(new ISF_InvalidValueMessage("MSECI", valueAttribute.Value));
								}
								else
								{
									// Scaled by 100 and truncated into a ushort: 0.5 gives 50, and
									// 1.25 gives 125.
									metaNode.ValueMsecI = (ushort)(tempValue * 100);
								}
							}

							var commentAttribute = oneSetupXmlNode.Attribute("Comment");
							if (string.IsNullOrEmpty(commentAttribute?.Value))
							{
								continue;
							}

							metaNode.CommentMsecI = commentAttribute.Value;
							break;
						}

					case "MSECC":
						{
							var valueAttribute = oneSetupXmlNode.Attribute("Value");
							if (valueAttribute != null)
							{
								if (!double.TryParse(valueAttribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
								{
									errors.Add(new ISF_InvalidValueMessage("MSECC", valueAttribute.Value));
								}
								else
								{
									metaNode.ValueMsecC = (ushort)(tempValue * 100);
								}
							}

							var commentAttribute = oneSetupXmlNode.Attribute("Comment");
							if (string.IsNullOrEmpty(commentAttribute?.Value))
							{
								continue;
							}

							metaNode.CommentMsecC = commentAttribute.Value;
							break;
						}

					case "MSECK":
						{
							var valueAttribute = oneSetupXmlNode.Attribute("Value");
							// Unlike MSECI and MSECC, an empty Value here is skipped without an
							// error.
							if (!string.IsNullOrEmpty(valueAttribute?.Value))
							{
								// The format is "speed,rows": "0.5,12" stores 50 in ValueMsecK and
								// 12 in MsecKRows. A count other than two records one error and
								// sets neither.
								var mSecKParts = valueAttribute.Value.Split(",".ToCharArray());
								if (mSecKParts.Length != 2)
								{
									errors.Add(new ISF_InvalidValueMessage("MSECK", valueAttribute.Value));
								}
								else
								{
									if (!double.TryParse(mSecKParts[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
									{
										errors.Add(new ISF_InvalidValueMessage("MSECK", valueAttribute.Value));
									}
									else
									{
										metaNode.ValueMsecK = (ushort)(tempValue * 100);
									}

									if (!ushort.TryParse(mSecKParts[1], out var mSecKRows))
									{
										errors.Add(new ISF_InvalidValueMessage("MSECK", valueAttribute.Value));
									}
									else
									{
										metaNode.MsecKRows = mSecKRows;
									}
								}
							}

							var commentAttribute = oneSetupXmlNode.Attribute("Comment");
							if (string.IsNullOrEmpty(commentAttribute?.Value))
							{
								continue;
							}

							metaNode.CommentMsecK = commentAttribute.Value;
							break;
						}

					case "MSEC0":
					case "MSEC1":
						{
							var valueAttribute = oneSetupXmlNode.Attribute("Value");
							var commentAttribute = oneSetupXmlNode.Attribute("Comment");

							// A missing Value is parsed as an empty string, which fails. So an
							// MSEC0 or MSEC1 element without Value records an error and adds no
							// item.
							var value = valueAttribute?.Value ?? string.Empty;
							if (!double.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempSpeedValue))
							{
								errors.Add(new ISF_InvalidValueMessage("CarriageSpeed", valueAttribute?.Value ?? string.Empty));
							}
							else
							{
								var item = temporaryProjectData.TableCarriageSpeed.CreateItem();
								// The item type and index both follow the element name: 0 for
								// MSEC0 and 1 for MSEC1.
								if (xmlName.LocalName == "MSEC0")
								{
									item.ItemType = TableItemCarriageSpeedType.MSEC0;
									item.MsecIndex = 0;
								}
								else
								{
									item.ItemType = TableItemCarriageSpeedType.MSEC1;
									item.MsecIndex = 1;
								}

								item.MainNode.Speed = (ushort)(tempSpeedValue * 100);

								if (!string.IsNullOrEmpty(commentAttribute?.Value))
								{
									item.MainNode.Description = commentAttribute.Value;
								}

								// GetOrCreateNode is called per item, so MSEC0 and MSEC1 items
								// land in the node that the index section may already have
								// created.
								var carriageSpeedNode = GetOrCreateNode<CarriageSpeedNode>(TableKind.CarriageSpeed);
								carriageSpeedNode.Add(item);
							}

							break;
						}

					default:
						continue;
				}
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Turns each element whose name, after four characters, is a number into an Index carriage
		/// speed item with that MsecIndex. Speed is scaled by 100 and truncated, so 1.5 gives 150.
		/// </summary>
		private ImportSetupResult LoadCarriageSpeed(XElement xNode)
		{
			var carriageSpeedNode = GetOrCreateNode<CarriageSpeedNode>(TableKind.CarriageSpeed);
			var tmpCarriageSpeedTable = temporaryProjectData.TableCarriageSpeed;
			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				if (ushort.TryParse(oneSetupXmlNode.Name.LocalName.Substring(4), out var msecIndex))
				{
					var attribute = oneSetupXmlNode.Attribute("Value");
					var commentAttribute = oneSetupXmlNode.Attribute("Comment");

					// A missing Value is parsed as empty and fails, which records an error with an
					// empty value and adds nothing.
					if (!double.TryParse(attribute?.Value ?? string.Empty, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempSpeedValue))
					{
						errors.Add(new ISF_InvalidValueMessage("CarriageSpeed", attribute?.Value ?? string.Empty));
					}
					else
					{
						var item = tmpCarriageSpeedTable.CreateItem();
						item.MsecIndex = msecIndex;
						item.ItemType = TableItemCarriageSpeedType.Index;

						item.MainNode.Speed = (ushort)(tempSpeedValue * 100);

						if (!string.IsNullOrEmpty(commentAttribute?.Value))
						{
							item.MainNode.Description = commentAttribute.Value;
						}

						carriageSpeedNode.Add(item);
					}
				}
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Adds a CycleSwitch item to the shared Cycle node for each element that has a Value; the
		/// name after two characters gives RSIndex. Value must be a plain current-culture ushort.
		/// On failure an error is recorded, and the item already created from the table is not
		/// added.
		/// </summary>
		private ImportSetupResult LoadCycles(XElement xNode)
		{
			var cycleNode = GetOrCreateNode<CycleNode>(TableKind.Cycle);
			var tmpCycleTable = temporaryProjectData.TableCycle;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				var settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");

				if (attribute != null)
				{
					if (ushort.TryParse(settingKeyString.LocalName.Substring(2), out var tableIndex))
					{
						var item = tmpCycleTable.CreateItem();
						item.RSIndex = tableIndex;
						item.ItemType = TableItemCycleType.CycleSwitch;

						if (!ushort.TryParse(attribute.Value, out var value))
						{
							errors.Add(new ISF_InvalidValueMessage("Cycle", attribute.Value));
						}
						else
						{
							item.MainNode.Value = value;

							if (!string.IsNullOrEmpty(commentAttribute?.Value))
							{
								item.MainNode.Description = commentAttribute.Value;
							}

							cycleNode.Add(item);
						}
					}
				}
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Reads only settings 137 and 195, numbered by the element name after its first character;
		/// other numbers are ignored.
		/// </summary>
		private ImportSetupResult LoadMC1(XElement xNode)
		{
			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				var settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");

				if (attribute != null)
				{
					if (ushort.TryParse(settingKeyString.LocalName.Substring(1), out var settingItemId))
					{
						switch (settingItemId)
						{
							case 137:
								{
									if (!ushort.TryParse(attribute.Value, out var tempValue))
									{
										errors.Add(new ISF_InvalidValueMessage("Cycle", attribute.Value));
									}
									else
									{
										this.gauge = tempValue.ToString();
										// A value of more than two digits gets a decimal point
										// before its last digit: 125 becomes "12.5", while 75
										// stays "75".
										if (this.gauge.Length > 2)
										{
											this.gauge = this.gauge.Insert(this.gauge.Length - 1, ".");
										}
									}

									break;
								}

							case 195:
								{
									if (!ushort.TryParse(attribute.Value, out var tempValue))
									{
										errors.Add(new ISF_InvalidValueMessage("Cycle", attribute.Value));
									}
									else
									{
										this.needleHookGauge = tempValue.ToString();
									}

									break;
								}
						}
					}
				}
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Builds a new SFOIIndexNode and replaces the SfoInit entry. The group number comes from
		/// the element name after eight characters. Value must have five comma-separated fields,
		/// and the BackCorr and PermBack attributes are optional.
		/// </summary>
		private ImportSetupResult LoadSFOIIndex(XElement xNode)
		{
			var node = new SFOIIndexNode();
			ITableRefSfoInit tmpSfoInitTable = temporaryProjectData.TableSfoInit;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");
				var backCorrAttribute = oneSetupXmlNode.Attribute("BackCorr");
				var backPermAttribute = oneSetupXmlNode.Attribute("PermBack");

				if (attribute != null)
				{
					if (ushort.TryParse(settingKeyString.LocalName.Substring(8), out var group))
					{
						var values = attribute.Value.Split(",".ToCharArray());
						if (values.Length != 5)
						{
							errors.Add(new ISF_InvalidValueMessage("SfoInit", attribute.Value));
						}
						else
						{
							var item = tmpSfoInitTable.CreateItem();

							item.FournisseurGroup = new Key16(group);
							// A field that fails to parse, including an empty one, is stored as
							// null with its matching empty flag set. So "1.5,,0,2,3" gives a
							// WorkingCorrection of 15, an empty LoweringCorrection and a
							// CommuteCorrection of 0.
							if (double.TryParse(values[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
							{
								item.MainNode.WorkingCorrection = (short)(tempValue * 10);
								item.MainNode.IsWorkingCorrectionEmpty = false;
							}
							else
							{
								item.MainNode.WorkingCorrection = null;
								item.MainNode.IsWorkingCorrectionEmpty = true;
							}

							if (double.TryParse(values[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								item.MainNode.LoweringCorrection = (short)(tempValue * 10);
								item.MainNode.IsLoweringCorrectionEmpty = false;
							}
							else
							{
								item.MainNode.LoweringCorrection = null;
								item.MainNode.IsLoweringCorrectionEmpty = true;
							}

							if (double.TryParse(values[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								item.MainNode.CommuteCorrection = (short)(tempValue * 10);
								item.MainNode.IsCommuteCorrectionEmpty = false;
							}
							else
							{
								item.MainNode.CommuteCorrection = null;
								item.MainNode.IsCommuteCorrectionEmpty = true;
							}

							if (int.TryParse(values[3], out var operationMode))
							{
								item.MainNode.OperationMode = (OperationModeSfo)operationMode;
								item.MainNode.IsOperationModeEmpty = false;
							}
							else
							{
								item.MainNode.OperationMode = null;
								item.MainNode.IsOperationModeEmpty = true;
							}

							if (byte.TryParse(values[4], out var windings))
							{
								item.MainNode.Windings = windings;
								item.MainNode.IsWindingsEmpty = false;
							}
							else
							{
								item.MainNode.Windings = null;
								item.MainNode.IsWindingsEmpty = true;
							}

							// BackCorr and PermBack are touched only when present. An absent
							// attribute leaves the item's defaults, while a present but unparsable
							// one stores null and sets the empty flag.
							if (backCorrAttribute != null)
							{
								if (short.TryParse(backCorrAttribute.Value, out var backCorr))
								{
									item.MainNode.REC = backCorr;
									item.MainNode.IsRECEmpty = false;
								}
								else
								{
									item.MainNode.REC = null;
									item.MainNode.IsRECEmpty = true;
								}
							}

							if (backPermAttribute != null)
							{
								if (byte.TryParse(backPermAttribute.Value, out var backPerm))
								{
									item.MainNode.PREC = backPerm;
									item.MainNode.IsPRECEmpty = false;
								}
								else
								{
									item.MainNode.PREC = null;
									item.MainNode.IsPRECEmpty = true;
								}
							}

							if (!string.IsNullOrEmpty(commentAttribute?.Value))
							{
								item.MainNode.Description = commentAttribute.Value;
							}

							node.Add(item);
						}
					}
				}
			}

			// Replaces any SfoInit node already stored.
			setupNodes[TableKind.SfoInit] = node;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Works like LoadSFOIIndex but is keyed by fournisseur index and group. The element name
		/// is split on "-" into exactly two parts: the first, after four characters, gives the
		/// index, and the second gives the group. Value must have four fields, with no windings and
		/// no PermBack. Each naming or count failure records one error and skips the element.
		/// </summary>
		private ImportSetupResult LoadSFOI(XElement xNode)
		{
			var node = new SFOINode();
			ITableRefSfo tmpSfoTable = temporaryProjectData.TableSfo;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");
				var backCorrAttribute = oneSetupXmlNode.Attribute("BackCorr");

				if (attribute != null)
				{
					var keyParts = settingKeyString.LocalName.Split("-".ToCharArray());
					if (keyParts.Length != 2)
					{
						errors.Add(new ISF_InvalidValueMessage("Sfo", attribute.Value));
					}
					else
					{
						if (!ushort.TryParse(keyParts[0].Substring(4), out var fournisseurIndex))
						{
							errors.Add(new ISF_InvalidValueMessage("Sfo", attribute.Value));
						}
						else
						{
							if (!ushort.TryParse(keyParts[1], out var group))
							{
								errors.Add(new ISF_InvalidValueMessage("Sfo", attribute.Value));
							}
							else
							{
								var values = attribute.Value.Split(",".ToCharArray());
								if (values.Length != 4)
								{
									errors.Add(new ISF_InvalidValueMessage("Sfo", attribute.Value));
								}
								else
								{
									var item = tmpSfoTable.CreateItem();

									item.TableFournisseurIndexKey = new Key16(fournisseurIndex);
									item.FournisseurGroup = new Key16(group);
									if (double.TryParse(values[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
									{
										item.MainNode.WorkingCorrection = (short)(tempValue * 10);
										item.MainNode.IsWorkingCorrectionEmpty = false;
									}
									else
									{
										item.MainNode.WorkingCorrection = null;
										item.MainNode.IsWorkingCorrectionEmpty = true;
									}

									if (double.TryParse(values[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
									{
										item.MainNode.LoweringCorrection = (short)(tempValue * 10);
										item.MainNode.IsLoweringCorrectionEmpty = false;
									}
									else
									{
										item.MainNode.LoweringCorrection = null;
										item.MainNode.IsLoweringCorrectionEmpty = true;
									}

									if (double.TryParse(values[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
									{
										item.MainNode.CommuteCorrection = (short)(tempValue * 10);
										item.MainNode.IsCommuteCorrectionEmpty = false;
									}
									else
									{
										item.MainNode.CommuteCorrection = null;
										item.MainNode.IsCommuteCorrectionEmpty = true;
									}

									if (int.TryParse(values[3], out var operationMode))
									{
										item.MainNode.OperationMode = (OperationModeSfo)operationMode;
										item.MainNode.IsOperationModeEmpty = false;
									}
									else
									{
										item.MainNode.OperationMode = null;
										item.MainNode.IsOperationModeEmpty = true;
									}

									if (backCorrAttribute != null)
									{
										if (short.TryParse(backCorrAttribute.Value, out var backCorr))
										{
											item.MainNode.REC = backCorr;
											item.MainNode.IsRECEmpty = false;
										}
										else
										{
											item.MainNode.REC = null;
											item.MainNode.IsRECEmpty = true;
										}
									}

									if (!string.IsNullOrEmpty(commentAttribute?.Value))
									{
										item.MainNode.Description = commentAttribute.Value;
									}

									node.Add(item);
								}
							}
						}
					}
				}
			}

			setupNodes[TableKind.Sfo] = node;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Appends to the sfygaNode field rather than a new node, so items from this section add to
		/// whatever that node already holds. The carrier name is the element name after six
		/// characters. Value has two fields, a group and a model; a field that fails to parse keeps
		/// the item's default.
		/// </summary>
		private ImportSetupResult LoadSFYGA(XElement xNode)
		{
			var node = sfygaNode;
			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				string yarnCarrierKey = oneSetupXmlNode.Name.LocalName;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");

				if (attribute != null)
				{
					var values = attribute.Value.Split(",".ToCharArray());
					if (values.Length != 2)
					{
						errors.Add(new ISF_InvalidValueMessage("Sfo", attribute.Value));
					}
					else
					{
						var item = new SFYGANode.SFYGAItem
						{
							YarnCarrierName = yarnCarrierKey.Substring(6),
						};

						if (ushort.TryParse(values[0], out var fournisseurGroup))
						{
							item.FournisseurGroup = fournisseurGroup;
						}

						if (int.TryParse(values[1], out var fournisseurModel))
						{
							item.FournisseurModel = fournisseurModel;
						}

						if (!string.IsNullOrEmpty(commentAttribute?.Value))
						{
							item.Description = commentAttribute.Value;
						}

						node.Add(item);
					}
				}
			}

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Builds a new PresserFootCorrectionNode with one item per element whose name, after four
		/// characters, is a number. The four fields are doubled and truncated into shorts, so 1.5
		/// gives 3 and -0.75 gives -1; an unparsable field keeps its default.
		/// </summary>
		private ImportSetupResult LoadPresserFootCorrection(XElement xNode)
		{
			var esciNode = new PresserFootCorrectionNode();
			ITableRefPresserFootCorrection tmpEsciTable = temporaryProjectData.TablePresserFootCorrection;
			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");

				if (attribute != null)
				{
					if (ushort.TryParse(settingKeyString.LocalName.Substring(4), out var tableIndex))
					{
						var item = tmpEsciTable.CreateItem();
						item.EsciIndex = tableIndex;
						// The item is created before the count check but is added only when there
						// are exactly four fields.
						string[] values = attribute.Value.Split(",".ToCharArray());
						if (values.Length != 4)
						{
							errors.Add(new ISF_InvalidValueMessage("PresserFootCorrection", attribute.Value));
						}
						else
						{
							if (double.TryParse(values[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
							{
								item.MainNode.WPresserFootDownCorrectionNic32 = (short)(tempValue * 2);
							}

							if (double.TryParse(values[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								item.MainNode.WPresserFootUpCorrectionNic32 = (short)(tempValue * 2);
							}

							if (double.TryParse(values[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								item.MainNode.EPresserFootDownCorrectionNic32 = (short)(tempValue * 2);
							}

							if (double.TryParse(values[3], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								item.MainNode.EPresserFootUpCorrectionNic32 = (short)(tempValue * 2);
							}

							if (!string.IsNullOrEmpty(commentAttribute?.Value))
							{
								item.MainNode.Description = commentAttribute.Value;
							}

							esciNode.Add(item);
						}
					}
				}
			}

			setupNodes[TableKind.PresserFootCorrection] = esciNode;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Builds a new RackingCorrectionNode from elements whose name, after three characters, is
		/// a number and whose Value has exactly 19 fields. Any other count records an error and
		/// skips the element.
		/// </summary>
		private ImportSetupResult LoadRackingCorrection(XElement xNode)
		{
			var vciNode = new RackingCorrectionNode();
			ITableRefRackingCorrection tmpVciTable = temporaryProjectData.TableRackingCorrection;
			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");

				if (attribute != null)
				{
					if (ushort.TryParse(settingKeyString.LocalName.Substring(3), out var tableIndex))
					{
						string[] values = attribute.Value.Split(",".ToCharArray());
						if (values.Length != 19)
						{
							errors.Add(new ISF_InvalidValueMessage("RackingCorrection", attribute.Value));
						}
						else
						{
							var item = tmpVciTable.CreateItem();
							item.VciIndex = tableIndex;

							// The fields run as follows: the rear bed's correction, direction,
							// speed and overracking; the left and right additional beds'
							// correction, direction and overracking; a divided speed; then the
							// front and rear additional beds' correction, direction, overracking
							// and speed. Corrections and overracking are sbytes, so "-200" fails;
							// speeds are bytes, and directions are integers cast to DirectionType.
							// Most fields that fail are set to null.
							if (sbyte.TryParse(values[0], out var correctionNeedleBedRear))
							{
								item.MainNode.CorrectionNeedleBedRear = correctionNeedleBedRear;
							}
							else
							{
								item.MainNode.CorrectionNeedleBedRear = null;
							}

							if (int.TryParse(values[1], out var direcionNeedleBedRear))
							{
								item.MainNode.DirectionNeedleBedRear = (DirectionType)direcionNeedleBedRear;
							}
							else
							{
								item.MainNode.DirectionNeedleBedRear = null;
							}

							if (byte.TryParse(values[2], out var speedNeedleBedRear))
							{
								item.MainNode.SpeedNeedleBedRear = speedNeedleBedRear;
							}
							else
							{
								item.MainNode.SpeedNeedleBedRear = null;
							}

							if (sbyte.TryParse(values[3], out var overrackingNeedleBedRear))
							{
								item.MainNode.OverrackingNeedleBedRear = overrackingNeedleBedRear;
							}
							else
							{
								item.MainNode.OverrackingNeedleBedRear = null;
							}

							if (sbyte.TryParse(values[4], out var correctionAdditionalBedLeft))
							{
								item.MainNode.CorrectionAdditionalBedLeft = correctionAdditionalBedLeft;
							}
							else
							{
								item.MainNode.CorrectionAdditionalBedLeft = null;
							}

							if (int.TryParse(values[5], out var directionAdditionalBedLeft))
							{
								item.MainNode.DirectionAdditionalBedLeft = (DirectionType)directionAdditionalBedLeft;
							}

							if (sbyte.TryParse(values[6], out var overrackingAdditionalBedLeft))
							{
								item.MainNode.OverrackingAdditionalBedLeft = overrackingAdditionalBedLeft;
							}
							else
							{
								item.MainNode.OverrackingAdditionalBedLeft = null;
							}

							if (sbyte.TryParse(values[7], out var correctionAdditionalBedRight))
							{
								item.MainNode.CorrectionAdditionalBedRight = correctionAdditionalBedRight;
							}
							else
							{
								item.MainNode.CorrectionAdditionalBedRight = null;
							}

							if (int.TryParse(values[8], out var directionAdditionalBedRight))
							{
								item.MainNode.DirectionAdditionalBedRight = (DirectionType)directionAdditionalBedRight;
							}
							else
							{
								item.MainNode.DirectionAdditionalBedRight = null;
							}

							if (sbyte.TryParse(values[9], out var overrackingAdditionalBedRight))
							{
								item.MainNode.OverrackingAdditionalBedRight = overrackingAdditionalBedRight;
							}
							else
							{
								item.MainNode.OverrackingAdditionalBedRight = null;
							}

							if (byte.TryParse(values[10], out var speedAdditionalBedDivided))
							{
								item.MainNode.SpeedAdditionalBedDivided = speedAdditionalBedDivided;
							}
							else
							{
								item.MainNode.SpeedAdditionalBedDivided = null;
							}

							if (sbyte.TryParse(values[11], out var correctionAdditionalBedFront))
							{
								item.MainNode.CorrectionAdditionalBedFront = correctionAdditionalBedFront;
							}
							else
							{
								item.MainNode.CorrectionAdditionalBedFront = null;
							}

							if (int.TryParse(values[12], out var directionAdditionalBedFront))
							{
								item.MainNode.DirectionAdditionalBedFront = (DirectionType)directionAdditionalBedFront;
							}
							else
							{
								item.MainNode.DirectionAdditionalBedFront = null;
							}

							if (sbyte.TryParse(values[13], out var overrackingAdditionalBedFront))
							{
								item.MainNode.OverrackingAdditionalBedFront = overrackingAdditionalBedFront;
							}
							else
							{
								item.MainNode.OverrackingAdditionalBedFront = null;
							}

							if (byte.TryParse(values[14], out var speedAdditionalBedFront))
							{
								item.MainNode.SpeedAdditionalBedFront = speedAdditionalBedFront;
							}
							else
							{
								item.MainNode.SpeedAdditionalBedFront = null;
							}

							if (sbyte.TryParse(values[15], out var correctionAdditionalBedRear))
							{
								item.MainNode.CorrectionAdditionalBedRear = correctionAdditionalBedRear;
							}
							else
							{
								item.MainNode.CorrectionAdditionalBedRear = null;
							}

							if (int.TryParse(values[16], out var directionAdditionalBedRear))
							{
								item.MainNode.DirectionAdditionalBedRear = (DirectionType)directionAdditionalBedRear;
							}
							else
							{
								item.MainNode.DirectionAdditionalBedRear = null;
							}

							if (sbyte.TryParse(values[17], out var overrackingAdditionalBedRear))
							{
								item.MainNode.OverrackingAdditionalBedRear = overrackingAdditionalBedRear;
							}
							else
							{
								item.MainNode.OverrackingAdditionalBedRear = null;
							}

							if (byte.TryParse(values[18], out var speedAdditionalBedRear))
							{
								item.MainNode.SpeedAdditionalBedRear = speedAdditionalBedRear;
							}
							else
							{
								item.MainNode.SpeedAdditionalBedRear = null;
							}

							if (!string.IsNullOrEmpty(commentAttribute?.Value))
							{
								item.MainNode.Description = commentAttribute.Value;
							}

							vciNode.Add(item);
						}
					}
				}
			}

			// Replaces any RackingCorrection node already stored.
			setupNodes[TableKind.RackingCorrection] = vciNode;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Builds a new ReclaimingNode with one item per element whose name, after three
		/// characters, is a number. Unlike most loaders, a missing Value is recorded as an error
		/// rather than skipped. Value is scaled by 10 and truncated, so 2.5 gives 25.
		/// </summary>
		private ImportSetupResult LoadReclaiming(XElement xNode)
		{
			var pnpNode = new ReclaimingNode();
			ITableRefReclaiming tmpPnpTable = temporaryProjectData.TableReclaiming;
			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");

				if (ushort.TryParse(settingKeyString.LocalName.Substring(3), out var tableIndex))
				{
					var item = tmpPnpTable.CreateItem();
					item.PnpIndex = tableIndex;

					if (!double.TryParse(attribute?.Value ?? string.Empty, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
					{
						errors.Add(new ISF_InvalidValueMessage("Reclaiming", attribute?.Value ?? string.Empty));
					}
					else
					{
						item.MainNode.Value = (short)(tempValue * 10);

						if (!string.IsNullOrEmpty(commentAttribute?.Value))
						{
							item.MainNode.Description = commentAttribute.Value;
						}

						pnpNode.Add(item);
					}
				}
			}

			setupNodes[TableKind.Reclaiming] = pnpNode;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Builds a new StitchLength node. Value is scaled by 100 and truncated, so 1.15 may become
		/// 114 because of binary rounding. Value2, when present, is "value2,mask" or "value2" alone,
		/// which leaves the mask off.
		/// </summary>
		private ImportSetupResult LoadStitchLength(XElement xNode)
		{
			var stitchLengthNode = new StitchLengthNode();

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var attribute2 = oneSetupXmlNode.Attribute("Value2");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");

				// The table index is the element name after two characters. A name without a
				// numeric tail is skipped with no error, while a missing or unparsable Value
				// records one.
				if (ushort.TryParse(settingKeyString.LocalName.Substring(2), out var tableIndex))
				{
					if (attribute == null || !double.TryParse(attribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var value))
					{
						errors.Add(new ISF_InvalidValueMessage("StitchLength", attribute?.Value ?? string.Empty));
					}
					else
					{
						value *= 100;
						var valueShort = (ushort)value;
						ushort npgkIndex = 0;
						bool mask = false;
						if (attribute2 != null)
						{
							string[] values = attribute2.Value.Split(",".ToCharArray());

							// More than two parts, a non-numeric index or a non-numeric mask each
							// record an error and continue, so the whole element is dropped rather
							// than stored without Value2. For example, "3,1" gives npgkIndex 3
							// with the mask on, "3" gives index 3 with the mask off, and "3,1,0"
							// is rejected.
							if (values.Length > 2)
							{
								errors.Add(new ISF_InvalidValueMessage("StitchLength", attribute2.Value));
								continue;
							}

							if (!ushort.TryParse(values[0], out npgkIndex))
							{
								errors.Add(new ISF_InvalidValueMessage("StitchLength", attribute2.Value));
								continue;
							}

							ushort useMask = 0;
							if (values.Length == 2 && !ushort.TryParse(values[1], out useMask))
							{
								errors.Add(new ISF_InvalidValueMessage("StitchLength", attribute2.Value));
								continue;
							}

							// Any mask value above zero enables the mask. A missing Value2 means
							// npgkIndex is 0 and the mask is off.
							mask = useMask > 0;
						}

						stitchLengthNode.Add(tableIndex, valueShort, npgkIndex, mask, commentAttribute?.Value ?? string.Empty);
					}
				}
			}

			setupNodes[TableKind.StitchLength] = stitchLengthNode;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Builds a new StitchLengthSecondNode. The index is the element name after three
		/// characters, and Value is scaled by 10 and truncated into a short, so 1.25 gives 12. A
		/// missing Value records an error.
		/// </summary>
		private ImportSetupResult LoadStitchLengthSecond(XElement xNode)
		{
			var stitchLengthSecondNode = new StitchLengthSecondNode();
			ITableRefStitchLengthSecond tmpStitchLengthSecondTable = temporaryProjectData.TableStitchLengthSecond;
			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");

				if (ushort.TryParse(settingKeyString.LocalName.Substring(3), out var tableIndex))
				{
					var item = tmpStitchLengthSecondTable.CreateItem();
					item.NpsIndex = tableIndex;

					if (!double.TryParse(attribute?.Value ?? string.Empty, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
					{
						errors.Add(new ISF_InvalidValueMessage("StitchLengthSecond", attribute?.Value ?? string.Empty));
					}
					else
					{
						item.MainNode.Value = (short)(tempValue * 10);

						if (!string.IsNullOrEmpty(commentAttribute?.Value))
						{
							item.MainNode.Description = commentAttribute.Value;
						}

						stitchLengthSecondNode.Add(item);
					}
				}
			}

			setupNodes[TableKind.StitchLengthSecond] = stitchLengthSecondNode;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Builds a new TakeDownAuxiliaryNode from elements whose Value has four fields: an open
		/// instruction (an integer cast to TakeDownAuxiliaryOpenInstruction), then rotation speed,
		/// pressure and system number as bytes. A field that fails to parse is stored as null; a
		/// wrong count records an error and skips the element.
		/// </summary>
		private ImportSetupResult LoadTakeDownAuxiliary(XElement xNode)
		{
			var wpfNode = new TakeDownAuxiliaryNode();
			var tmpWpfTable = temporaryProjectData.TableTakeDownAuxiliary;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");

				if (attribute != null)
				{
					if (ushort.TryParse(settingKeyString.LocalName.Substring(3), out var tableIndex))
					{
						string[] values = attribute.Value.Split(",".ToCharArray());
						if (values.Length != 4)
						{
							errors.Add(new ISF_InvalidValueMessage("TakeDownAuxiliary", attribute.Value));
						}
						else
						{
							var item = tmpWpfTable.CreateItem();
							item.WPFIndex = tableIndex;
							if (int.TryParse(values[0], out var openInstruction))
							{
								item.MainNode.TakeDownAuxiliaryOpenInstruction = (TakeDownAuxiliaryOpenInstruction)openInstruction;
							}
							else
							{
								item.MainNode.TakeDownAuxiliaryOpenInstruction = null;
							}

							if (byte.TryParse(values[1], out var rotationSpeed))
							{
								item.MainNode.RotationSpeed = rotationSpeed;
							}
							else
							{
								item.MainNode.RotationSpeed = null;
							}

							if (byte.TryParse(values[2], out var pressure))
							{
								item.MainNode.Pressure = pressure;
							}
							else
							{
								item.MainNode.Pressure = null;
							}

							if (byte.TryParse(values[3], out var systemNumber))
							{
								item.MainNode.SystemNumber = systemNumber;
							}
							else
							{
								item.MainNode.SystemNumber = null;
							}

							if (!string.IsNullOrEmpty(commentAttribute?.Value))
							{
								item.MainNode.Description = commentAttribute.Value;
							}

							wpfNode.Add(item);
						}
					}
				}
			}

			setupNodes[TableKind.TakeDownAuxiliary] = wpfNode;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Builds a new TakeDownMainNode and replaces the one already stored, so a WBF section must
		/// come afterwards to extend it. Elements need nine fields. If the first field, MinValue,
		/// fails to parse, the element is dropped without an error.
		/// </summary>
		private ImportSetupResult LoadTakeDownMain(XElement xNode)
		{
			var wmfNode = new TakeDownMainNode();
			ITableRefTakeDownMain tmpTDMainTable = temporaryProjectData.TableTakeDownMain;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");

				if (attribute != null)
				{
					if (ushort.TryParse(settingKeyString.LocalName.Substring(3, settingKeyString.LocalName.Length - 3), out var tableIndex))
					{
						string[] values = attribute.Value.Split(",".ToCharArray());
						if (values.Length != 9)
						{
							errors.Add(new ISF_InvalidValueMessage("TakeDownMain", attribute.Value));
						}
						else
						{
							var item = tmpTDMainTable.CreateItem();
							item.WMFIndex = tableIndex;

							// [0] = MinValue
							// [1] = Value
							// [2] = MinNeedles
							// [3] = MaxNeedles
							// [4] = Impulse
							// [5] = TurnBack
							// [6] = StopMotionControl
							// [7] = BlockingControl
							// [8] = CombControl
							double tempValue;
							if (double.TryParse(values[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								// MinValue is scaled by 10 and truncated into a ushort, and it
								// decides how the second field is read. A minimum below 0.1, such
								// as 0.05, truncates to 0 and counts as zero.
								item.MainNode.MinValue = (ushort)(tempValue * 10);
								double rawValue = 0;
								ushort value;
								int? minValue;

								if (double.TryParse(values[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out rawValue))
								{
									value = (ushort)(rawValue * 10);
									minValue = item.MainNode.MinValue;

									// A zero minimum with a positive value makes a single-value WM
									// entry: "0,2.5" stores Value 25. A positive minimum makes a
									// range WMN entry: "1,2.5" stores MinValue 10 and MaxValue 25.
									// A second field that is zero or unparsable sets neither, and
									// Type keeps its default.
									if (minValue == 0 && value > 0)
									{
										item.MainNode.Value = (ushort)(rawValue * 10);
										item.MainNode.Type = WMNType.WM;
									}
									else if (item.MainNode.MinValue!.Value > 0 && value > 0)
									{
										item.MainNode.MaxValue = (ushort)(rawValue * 10);
										item.MainNode.Type = WMNType.WMN;
									}
								}

								// The remaining seven fields are stored as they parse, or as null
								// when they do not.
								if (ushort.TryParse(values[2], out var minNeedles))
								{
									item.MainNode.MinNeedles = minNeedles;
								}
								else
								{
									item.MainNode.MinNeedles = null;
								}

								if (ushort.TryParse(values[3], out var maxNeedles))
								{
									item.MainNode.MaxNeedles = maxNeedles;
								}
								else
								{
									item.MainNode.MaxNeedles = null;
								}

								if (byte.TryParse(values[4], out var impulse))
								{
									item.MainNode.Impulse = impulse;
								}
								else
								{
									item.MainNode.Impulse = null;
								}

								if (ushort.TryParse(values[5], out var turnBack))
								{
									item.MainNode.TurnBack = turnBack;
								}
								else
								{
									item.MainNode.TurnBack = null;
								}

								if (byte.TryParse(values[6], out var stopMotionControl))
								{
									item.MainNode.StopMotionControl = stopMotionControl;
								}
								else
								{
									item.MainNode.StopMotionControl = null;
								}

								if (byte.TryParse(values[7], out var blockingControl))
								{
									item.MainNode.BlockingControl = blockingControl;
								}
								else
								{
									item.MainNode.BlockingControl = null;
								}

								if (byte.TryParse(values[8], out var combControl))
								{
									item.MainNode.CombControl = combControl;
								}
								else
								{
									item.MainNode.CombControl = null;
								}

								if (!string.IsNullOrEmpty(commentAttribute?.Value))
								{
									item.MainNode.Description = commentAttribute.Value;
								}

								// The belt value starts as null here; LoadWbf sets it for indices
								// that appear in the WBF section with type 0.
								item.MainNode.BeltWbValue = null;
								item.MainNode.IsBeltWbValueEmpty = false;
								item.MainNode.BeltWbValue = null;
								item.MainNode.IsBeltWbValueEmpty = false;

								// The second argument is passed to TakeDownMainNode.Add. WBF
								// entries pass false.
								wmfNode.Add(item, true);
							}
						}
					}
				}
			}

			setupNodes[TableKind.TakeDownMain] = wmfNode;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Adds belt settings to the TakeDownMain node, reusing the node from the WMF section when
		/// there is one and creating it otherwise. Each element needs three fields: a type, a belt
		/// value and a relieve value.
		/// </summary>
		private ImportSetupResult LoadWbf(XElement xNode)
		{
			var wmfNode = setupNodes.TryGetValue(TableKind.TakeDownMain, out NodeBase? n) ? (TakeDownMainNode)n : null;
			if (wmfNode == null)
			{
				wmfNode = new TakeDownMainNode();
			}

			var tmpTDMainTable = temporaryProjectData.TableTakeDownMain;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");

				if (attribute != null)
				{
					if (ushort.TryParse(settingKeyString.LocalName.Substring(3, settingKeyString.LocalName.Length - 3), out var tableIndex))
					{
						var values = attribute.Value.Split(",".ToCharArray());
						if (values.Length != 3)
						{
							errors.Add(new ISF_InvalidValueMessage("TakeDownMain", attribute.Value));
						}
						else
						{
							// An entry already loaded from WMF for the same index is changed in
							// place and not added again. Otherwise a new item is created and later
							// added with false as the second argument.
							var newItem = wmfNode.Get(tableIndex);

							var item = newItem.Item;
							if (item == null)
							{
								item = tmpTDMainTable.CreateItem();
								item.WMFIndex = tableIndex;
							}

							if (byte.TryParse(values[0], out var type))
							{
								// Type 0 sets Wb and stores the second field scaled by 10 and
								// truncated (1.5 gives 15). Type 1 sets WbRelieve and stores the
								// third field truncated to a byte (3.7 gives 3). Type 2 sets
								// WbOpen. Any other type, or one that fails to parse, leaves
								// BeltAction unchanged. Fields a type does not use are ignored.
								switch (type)
								{
									case 0:
										item.MainNode.BeltAction = BeltActionType.Wb;
										if (double.TryParse(values[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
										{
											item.MainNode.BeltWbValue = (ushort)(tempValue * 10);
										}

										break;

									case 1:
										item.MainNode.BeltAction = BeltActionType.WbRelieve;
										if (double.TryParse(values[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
										{
											item.MainNode.BeltRelieveValue = (byte)tempValue;
										}

										break;

									case 2:
										item.MainNode.BeltAction = BeltActionType.WbOpen;
										break;
								}
							}

							if (!string.IsNullOrEmpty(commentAttribute?.Value))
							{
								item.MainNode.Description = commentAttribute.Value;
							}

							if (newItem.Item == null)
							{
								wmfNode.Add(item, false);
							}
						}
					}
				}
			}

			// Stored back even when reused, so a WBF section with no WMF section still registers
			// the node it created.
			setupNodes[TableKind.TakeDownMain] = wmfNode;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Adds left and right engaging widths and an NCC value to the carrier items of the Yc
		/// node, reusing the node and items from the YW section. Unlike LoadYw, the carrier number
		/// is looked up from the full element name, and a new item's carrier name is the element
		/// name after two characters.
		/// </summary>
		private ImportSetupResult LoadYarnCarrierEngagingWidth(XElement xNode)
		{
			YarnCarrierNode nodeYw;
			if (setupNodes.TryGetValue(TableKind.Yc, out NodeBase? setupNode))
			{
				nodeYw = (YarnCarrierNode)setupNode;
			}
			else
			{
				nodeYw = new YarnCarrierNode();
			}

			var tmpRef = DependencyInjectionFactory.GetInstance<ITableRefYc>();
			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");

				if (attribute != null)
				{
					if (nodeYw == null)
					{
						continue;
					}

					var yarnCarrierNumber = YarnCarrierNameProvider.GetYarnCarrierNumber(settingKeyString.LocalName);
					ITableItemRefYc? tmpYD;
					var singleAdded = false;

					var existItem = nodeYw.items.FirstOrDefault(x =>
					{
						return x.Key.Key == new Key16((ushort)yarnCarrierNumber).Key;
					});

					if (existItem != null)
					{
						tmpYD = nodeYw.items.FirstOrDefault(x => x.Key.Key == new Key16((ushort)yarnCarrierNumber).Key);
						singleAdded = true;
					}
					else
					{
						tmpYD = tmpRef.CreateItem();
						tmpYD.YarnCarrierSintralName = settingKeyString.LocalName.Substring(2);
						tmpYD.Key = new Key16((ushort)yarnCarrierNumber);
						tmpRef.Add(tmpYD);
					}

					if (tmpYD == null)
					{
						continue;
					}

					// Value has three fields. The first two are the left and right widths, scaled
					// by 10 and truncated into shorts (2.5 gives 25). The third is a short NCC
					// value, which accepts a decimal point only with zero fractional digits. A
					// field that fails keeps its previous value. A wrong count records an error; a
					// new item is then left in the table reference but kept out of the node.
					var values = attribute.Value.Split(",".ToCharArray());
					if (values.Length != 3)
					{
						errors.Add(new ISF_InvalidValueMessage("Yc", attribute.Value));
					}
					else
					{
						if (double.TryParse(values[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
						{
							tmpYD.EngagingWidthLeft = (short)(tempValue * 10);
						}

						if (double.TryParse(values[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
						{
							tmpYD.EngagingWidthRight = (short)(tempValue * 10);
						}

						if (short.TryParse(values[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var nccValue))
						{
							tmpYD.NCCValue = nccValue;
						}

						if (!string.IsNullOrEmpty(commentAttribute?.Value))
						{
							tmpYD.MainNode.Description = commentAttribute.Value;
						}

						if (!singleAdded)
						{
							nodeYw.Add(tmpYD);
						}
					}
				}
			}

			setupNodes[TableKind.Yc] = nodeYw;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Builds a new YciNode from either the YCI or the YCI2 section, choosing the name format
		/// and the field count by the section's own name. Direct elements share one Direct item,
		/// and index elements get one item per index; a missing item is created in the temporary
		/// YCI table and added to the node. Within an item, each carrier from 1 to 80 gets its own
		/// value record holding the corrections and speeds.
		/// </summary>
		private ImportSetupResult LoadYci(XElement xNode)
		{
			var yciNode = new YciNode();
			ITableRefYci tmpYciTable = temporaryProjectData.TableYci;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				var settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");
				var attributeFeed = oneSetupXmlNode.Attribute("F");
				var attributeCorrTop = oneSetupXmlNode.Attribute("CorrTop");
				var attributeCorrBottom = oneSetupXmlNode.Attribute("CorrBottom");

				if (attribute != null)
				{
					ITableItemRefYci? item;
					byte yarnCarrierNumber;

					if (xNode.Name.LocalName == "_YCI-DATA_")
					{
						// YC-Y80
						if (settingKeyString.LocalName.StartsWith("YC-Y"))
						{
							// The Direct item is looked up in the temporary table first, so an
							// item already there is reused. Only items created here are added to
							// this node.
							item = tmpYciTable.FirstOrDefault(tempItem => tempItem.ItemType == TableItemYciType.Direct);
							if (item == null)
							{
								item = tmpYciTable.CreateItem();
								item.Key = tmpYciTable.GetNextFreeKey();
								item.ItemType = TableItemYciType.Direct;
								tmpYciTable.Add(item);
								yciNode.Add(item);
							}

							// The name after three characters is passed to the carrier lookup. A
							// number outside 1..80 records an error and skips the element.
							yarnCarrierNumber = YarnCarrierNameProvider.GetYarnCarrierNumber(settingKeyString.LocalName.Substring(3));
							if (yarnCarrierNumber is < 1 or > 80)
							{
								errors.Add(new ISF_InvalidValueMessage("Yci", attribute.Value));
								continue;
							}

							// YCI-1-R1
						}
						else
						{
							// Index elements are split on "-" into two parts: the first, after
							// three characters, is the table index, and the second is the carrier
							// name.
							var lengthParts = settingKeyString.LocalName.Split("-".ToCharArray());

							if (lengthParts.Length != 2)
							{
								errors.Add(new ISF_InvalidValueMessage("Yci", attribute.Value));
								continue;
							}

							if (!ushort.TryParse(lengthParts[0].Substring(3), out var tableIndex))
							{
								errors.Add(new ISF_InvalidValueMessage("Yci", attribute.Value));
								continue;
							}

							yarnCarrierNumber = YarnCarrierNameProvider.GetYarnCarrierNumber(lengthParts[1]);
							if (yarnCarrierNumber is < 1 or > 80)
							{
								errors.Add(new ISF_InvalidValueMessage("Yci", attribute.Value));
								continue;
							}

							item = tmpYciTable.FirstOrDefault(tempItem =>
							{
								if (tempItem.ItemType == TableItemYciType.Index)
								{
									return tempItem.YciIndex == tableIndex;
								}

								return false;
							});

							if (item == null)
							{
								item = tmpYciTable.CreateItem();
								item.Key = tmpYciTable.GetNextFreeKey();
								item.ItemType = TableItemYciType.Index;
								item.YciIndex = tableIndex;
								tmpYciTable.Add(item);
								yciNode.Add(item);
							}
						}

						var itemValues = attribute.Value.Split(",".ToCharArray());

						// Left, Right, IntarsiaValueLeft, IntarsiaValueRight, Speed, ReductionSpeed
						if (itemValues.Length != 6)
						{
							errors.Add(new ISF_InvalidValueMessage("Yci", attribute.Value));
							continue;
						}

						// always select yarn carrier
						if (item.MainNode.Values.All(value => value.YarnCarrierNumber != yarnCarrierNumber))
						{
							// A value record for the carrier is created on first use, so later
							// elements for the same carrier overwrite its fields.
							item.MainNode.CreateValue(yarnCarrierNumber);
						}

						var selectedItem = item.MainNode[yarnCarrierNumber];
						if (selectedItem != null)
						{
							// Corrections are scaled by 10 and truncated into shorts, speed is
							// scaled by 100 into a ushort, and the reduction is parsed as a byte.
							// A field that fails, such as an empty one, is stored as null. For
							// "1.5,-0.5,,0,1.2,3" the results are 15, -5, null, 0, 120 and 3.
							if (double.TryParse(itemValues[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
							{
								selectedItem.CorrectionValueLeft = (short)(tempValue * 10);
							}
							else
							{
								selectedItem.CorrectionValueLeft = null;
							}

							if (double.TryParse(itemValues[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								selectedItem.CorrectionValueRight = (short)(tempValue * 10);
							}
							else
							{
								selectedItem.CorrectionValueRight = null;
							}

							if (double.TryParse(itemValues[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								selectedItem.IntarsiaCorrectionValueLeft = (short)(tempValue * 10);
							}
							else
							{
								selectedItem.IntarsiaCorrectionValueLeft = null;
							}

							if (float.TryParse(itemValues[3], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempFloatValue))
							{
								selectedItem.IntarsiaCorrectionValueRight = (short)(tempFloatValue * 10);
							}
							else
							{
								selectedItem.IntarsiaCorrectionValueRight = null;
							}

							if (float.TryParse(itemValues[4], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempFloatValue))
							{
								selectedItem.CarriageSpeed = (ushort)(tempFloatValue * 100);
							}
							else
							{
								selectedItem.CarriageSpeed = null;
							}

							if (byte.TryParse(itemValues[5], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempByteValue))
							{
								selectedItem.CarriageSpeedReduction = tempByteValue;
							}
							else
							{
								selectedItem.CarriageSpeedReduction = null;
							}

							if (attributeFeed != null)
							{
								if (item.ItemType == TableItemYciType.Direct)
								{
									// F is read only for Direct items; any integer above zero
									// turns automatic adjustment on.
									selectedItem.IsAutomaticAdjust = int.Parse(attributeFeed.Value) > 0 ? true : false;
								}
							}

							if (!string.IsNullOrEmpty(commentAttribute?.Value))
							{
								item.MainNode.Description = commentAttribute.Value;
							}
						}
					}
					else
					{
						// _YCI_2-DATA_
						// YC_2-Y1
						if (settingKeyString.LocalName.StartsWith("YC_2-Y"))
						{
							item = tmpYciTable.FirstOrDefault(tempItem => tempItem.ItemType == TableItemYciType.Direct);
							if (item == null)
							{
								item = tmpYciTable.CreateItem();
								item.Key = tmpYciTable.GetNextFreeKey();
								item.ItemType = TableItemYciType.Direct;
								tmpYciTable.Add(item);
								yciNode.Add(item);
							}

							// Direct names in this format have five characters before the carrier
							// name.
							yarnCarrierNumber = YarnCarrierNameProvider.GetYarnCarrierNumber(settingKeyString.LocalName.Substring(5));
							if (yarnCarrierNumber is < 1 or > 80)
							{
								errors.Add(new ISF_InvalidValueMessage("Yci", attribute.Value));
								continue;
							}

							// YCI_2-Y1-R1
						}
						else
						{
							// The YCI2 index name is split on both "-" and "_", so it must yield
							// three parts: the first, after three characters, is the table index,
							// and the third is the carrier name.
							var lengthParts = settingKeyString.LocalName.Split("-_".ToCharArray());

							if (lengthParts.Length != 3)
							{
								errors.Add(new ISF_InvalidValueMessage("Yci", attribute.Value));
								continue;
							}

							if (!ushort.TryParse(lengthParts[0].Substring(3), out var tableIndex))
							{
								errors.Add(new ISF_InvalidValueMessage("Yci", attribute.Value));
								continue;
							}

							yarnCarrierNumber = YarnCarrierNameProvider.GetYarnCarrierNumber(lengthParts[2]);
							if (yarnCarrierNumber is < 1 or > 80)
							{
								errors.Add(new ISF_InvalidValueMessage("Yci", attribute.Value));
								continue;
							}

							item = tmpYciTable.FirstOrDefault(tempItem =>
							{
								if (tempItem.ItemType == TableItemYciType.Index)
								{
									return tempItem.YciIndex == tableIndex;
								}

								return false;
							});

							if (item == null)
							{
								item = tmpYciTable.CreateItem();
								item.Key = tmpYciTable.GetNextFreeKey();
								item.ItemType = TableItemYciType.Index;
								item.YciIndex = tableIndex;
								tmpYciTable.Add(item);
								yciNode.Add(item);
							}
						}

						var itemValues = attribute.Value.Split(",".ToCharArray());

						// Left, Right, IntarsiaValueLeft, IntarsiaValueRight, EngagingWidth, HeightOffset, Speed, ReductionSpeed
						if (itemValues.Length != 8)
						{
							errors.Add(new ISF_InvalidValueMessage("Yci", attribute.Value));
							continue;
						}

						// always select yarn carrier
						if (item.MainNode.Values.All(value => value.YarnCarrierNumber != yarnCarrierNumber))
						{
							item.MainNode.CreateValue(yarnCarrierNumber);
						}

						var selectedItem = item.MainNode[yarnCarrierNumber];
						if (selectedItem != null)
						{
							if (double.TryParse(itemValues[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
							{
								selectedItem.CorrectionValueLeft = (short)(tempValue * 10);
							}
							else
							{
								selectedItem.CorrectionValueLeft = null;
							}

							if (double.TryParse(itemValues[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								selectedItem.CorrectionValueRight = (short)(tempValue * 10);
							}
							else
							{
								selectedItem.CorrectionValueRight = null;
							}

							if (double.TryParse(itemValues[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								selectedItem.IntarsiaCorrectionValueLeft = (short)(tempValue * 10);
							}
							else
							{
								selectedItem.IntarsiaCorrectionValueLeft = null;
							}

							if (double.TryParse(itemValues[3], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								selectedItem.IntarsiaCorrectionValueRight = (short)(tempValue * 10);
							}
							else
							{
								selectedItem.IntarsiaCorrectionValueRight = null;
							}

							if (double.TryParse(itemValues[4], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								selectedItem.EngagingWidth = (short)(tempValue * 10);
							}
							else
							{
								selectedItem.EngagingWidth = null;
							}

							if (double.TryParse(itemValues[5], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								// HeightOffset is scaled by 10 into an sbyte, so 1.25 gives 12.
								selectedItem.HeightOffset = (sbyte)(tempValue * 10);
							}
							else
							{
								selectedItem.HeightOffset = null;
							}

							if (double.TryParse(itemValues[6], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								selectedItem.CarriageSpeed = (ushort)(tempValue * 100);
							}
							else
							{
								selectedItem.CarriageSpeed = null;
							}

							if (byte.TryParse(itemValues[7], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempByteValue))
							{
								selectedItem.CarriageSpeedReduction = tempByteValue;
							}
							else
							{
								selectedItem.CarriageSpeedReduction = null;
							}

							// CorrTop and CorrBottom are optional attributes scaled by 10 into
							// sbytes. An absent one leaves the carrier's value unchanged, and an
							// unparsable one sets null.
							if (attributeCorrTop != null)
							{
								if (double.TryParse(attributeCorrTop.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
								{
									selectedItem.CorrectionValueRaised = (sbyte)(tempValue * 10);
								}
								else
								{
									selectedItem.CorrectionValueRaised = null;
								}
							}

							if (attributeCorrBottom != null)
							{
								if (double.TryParse(attributeCorrBottom.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
								{
									selectedItem.CorrectionValueLowered = (sbyte)(tempValue * 10);
								}
								else
								{
									selectedItem.CorrectionValueLowered = null;
								}
							}

							if (attributeFeed != null)
							{
								if (item.ItemType == TableItemYciType.Direct)
								{
									selectedItem.IsAutomaticAdjust = int.Parse(attributeFeed.Value) > 0 ? true : false;
								}
							}

							if (!string.IsNullOrEmpty(commentAttribute?.Value))
							{
								item.MainNode.Description = commentAttribute.Value;
							}
						}
					}
				}
			}

			setupNodes[TableKind.Yci] = yciNode;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Builds a new YcliNode from the YCLI section, using the same Direct and index layout as
		/// LoadYci but taking values from named attributes instead of a comma list. Elements
		/// without both KLa and KLb are skipped.
		/// </summary>
		private ImportSetupResult LoadYcli(XElement xNode)
		{
			var ycliNode = new YcliNode();
			var tmpYCLTable = temporaryProjectData.TableYcli;
			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				var settingKeyString = oneSetupXmlNode.Name;
				var klaAttribute = oneSetupXmlNode.Attribute("KLa");
				var klbAttribute = oneSetupXmlNode.Attribute("KLb");
				var cvAttribute = oneSetupXmlNode.Attribute("Cv");
				var cvaAttribute = oneSetupXmlNode.Attribute("Cva");
				var cvbAttribute = oneSetupXmlNode.Attribute("Cvb");
				var scAttribute = oneSetupXmlNode.Attribute("Sc");
				var scaAttribute = oneSetupXmlNode.Attribute("Sca");
				var scbAttribute = oneSetupXmlNode.Attribute("Scb");
				var aMsecAttribute = oneSetupXmlNode.Attribute("A-MSEC");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");

				if (klaAttribute != null && klbAttribute != null)
				{
					if (xNode.Name.LocalName == "_YCLI-DATA_")
					{
						ITableItemRefYcli? item;
						byte yarnCarrierNumber;

						// YCL-Y80
						if (settingKeyString.LocalName.StartsWith("YCL-Y"))
						{
							item = tmpYCLTable.FirstOrDefault(tempItem => tempItem.ItemType == TableItemYcliType.Direct);
							if (item == null)
							{
								item = tmpYCLTable.CreateItem();
								item.Key = tmpYCLTable.GetNextFreeKey();
								item.ItemType = TableItemYcliType.Direct;
								tmpYCLTable.Add(item);
								ycliNode.Add(item);
							}

							var settingName = settingKeyString.LocalName;
							// The name after four characters goes to the carrier lookup, and the
							// carrier must be between 1 and 80.
							yarnCarrierNumber = YarnCarrierNameProvider.GetYarnCarrierNumber(settingName.Substring(4, settingName.Length - 4));
							if (yarnCarrierNumber is < 1 or > 80)
							{
								errors.Add(new ISF_InvalidValueMessage("Ycli", settingKeyString.LocalName));
								continue;
							}

							// YCLI-1-R1
						}
						else
						{
							var lengthParts = settingKeyString.LocalName.Split("-".ToCharArray());

							if (lengthParts.Length != 2)
							{
								errors.Add(new ISF_InvalidValueMessage("Ycli", settingKeyString.LocalName));
								continue;
							}

							var indexPart = lengthParts[0];
							// The index part of the name has four characters before the table
							// index.
							if (!ushort.TryParse(indexPart.Substring(4, indexPart.Length - 4), out var tableIndex))
							{
								errors.Add(new ISF_InvalidValueMessage("Ycli", settingKeyString.LocalName));
								continue;
							}

							yarnCarrierNumber = YarnCarrierNameProvider.GetYarnCarrierNumber(lengthParts[1]);
							if (yarnCarrierNumber is < 1 or > 80)
							{
								errors.Add(new ISF_InvalidValueMessage("Ycli", settingKeyString.LocalName));
								continue;
							}

							item = tmpYCLTable.FirstOrDefault(tempItem =>
							{
								if (tempItem.ItemType == TableItemYcliType.Index)
								{
									return tempItem.YcliIndex == tableIndex;
								}

								return false;
							});

							if (item == null)
							{
								item = tmpYCLTable.CreateItem();
								item.Key = tmpYCLTable.GetNextFreeKey();
								item.ItemType = TableItemYcliType.Index;
								item.YcliIndex = tableIndex;
								tmpYCLTable.Add(item);
								ycliNode.Add(item);
							}
						}

						// Always select yarn carrier
						if (item.MainNode.Values.All(value => value.YarnCarrierNumber != yarnCarrierNumber))
						{
							item.MainNode.CreateValue(yarnCarrierNumber);
						}

						var selectedItem = item.MainNode[yarnCarrierNumber];
						if (selectedItem != null)
						{
							// KLa and KLb are present at this point. The other attributes fall
							// back to "0.0" when absent, so a missing Cv stores 0 rather than
							// null; only an attribute that is present but unparsable stores null.
							if (double.TryParse(klaAttribute.Value ?? "0.0", NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
							{
								selectedItem.CorrectionValueHorizontalLeft = (short)(tempValue * 10);
							}
							else
							{
								selectedItem.CorrectionValueHorizontalLeft = null;
							}

							if (double.TryParse(klbAttribute.Value ?? "0.0", NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								selectedItem.CorrectionValueHorizontalRight = (short)(tempValue * 10);
							}
							else
							{
								selectedItem.CorrectionValueHorizontalRight = null;
							}

							if (double.TryParse(cvAttribute?.Value ?? "0.0", NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								selectedItem.CorrectionValueVertical = (short)(tempValue * 10);
							}
							else
							{
								selectedItem.CorrectionValueVertical = null;
							}

							// Cvb feeds the laying start and Cva the laying end; Scb and Sca below
							// follow the same pairing.
							if (float.TryParse(cvbAttribute?.Value ?? "0.0", NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempFloatValue))
							{
								selectedItem.CorrectionValueVerticalLayingStart = (short)(tempFloatValue * 10);
							}
							else
							{
								selectedItem.CorrectionValueVerticalLayingStart = null;
							}

							if (float.TryParse(cvaAttribute?.Value ?? "0.0", NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempFloatValue))
							{
								selectedItem.CorrectionValueVerticalLayingEnd = (short)(tempFloatValue * 10);
							}
							else
							{
								selectedItem.CorrectionValueVerticalLayingEnd = null;
							}

							if (double.TryParse(scAttribute?.Value ?? "0.0", NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
							{
								selectedItem.CorrectionSwing = (short)(tempValue * 10);
							}
							else
							{
								selectedItem.CorrectionSwing = null;
							}

							if (float.TryParse(scbAttribute?.Value ?? "0.0", NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempFloatValue))
							{
								selectedItem.CorrectionSwingLayingStart = (short)(tempFloatValue * 10);
							}
							else
							{
								selectedItem.CorrectionSwingLayingStart = null;
							}

							if (float.TryParse(scaAttribute?.Value ?? "0.0", NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempFloatValue))
							{
								selectedItem.CorrectionSwingLayingEnd = (short)(tempFloatValue * 10);
							}
							else
							{
								selectedItem.CorrectionSwingLayingEnd = null;
							}

							// A missing A-MSEC defaults to "2.00", which is stored as 200 after
							// scaling by 100.
							if (float.TryParse(aMsecAttribute?.Value ?? "2.00", NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempFloatValue))
							{
								selectedItem.AutarcicSpeed = (ushort)(tempFloatValue * 100);
							}
							else
							{
								selectedItem.AutarcicSpeed = null;
							}

							if (!string.IsNullOrEmpty(commentAttribute?.Value))
							{
								item.MainNode.Description = commentAttribute.Value;
							}
						}
					}
				}
			}

			setupNodes[TableKind.Ycli] = ycliNode;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Builds a new YdiNode. YD-Y elements share one Yd item, and other elements get one Index
		/// item per table index; a missing item is created in the temporary YDI table and added to
		/// the node. Value holds left and right positions, each scaled by 10 and truncated into a
		/// ushort, so 12.5 gives 125; an unparsable field stores null.
		/// </summary>
		private ImportSetupResult LoadYdi(XElement xNode)
		{
			var ydiNode = new YdiNode();
			ITableRefYdi tmpYDTable = temporaryProjectData.TableYdi;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");
				if (attribute != null)
				{
					ITableItemRefYdi? item;
					ushort yarnCarrierNumber;

					if (settingKeyString.LocalName.StartsWith("YD-Y"))
					{
						item = tmpYDTable.FirstOrDefault(tempItem => tempItem.ItemType == TableItemYdiType.Yd);
						if (item == null)
						{
							item = tmpYDTable.CreateItem();
							item.Key = tmpYDTable.GetNextFreeKey();
							item.ItemType = TableItemYdiType.Yd;
							tmpYDTable.Add(item);
							ydiNode.Add(item);
						}

						// The carrier number is the name from its sixth character onward, parsed
						// as a number rather than through the carrier name lookup.
						if (!ushort.TryParse(settingKeyString.LocalName.Substring(5), out yarnCarrierNumber))
						{
							errors.Add(new ISF_InvalidValueMessage("Ydi", attribute.Value));
							continue;
						}
					}
					else
					{
						// Index names are split on "-" into two parts: the table index comes after
						// three characters of the first part, and the carrier number after two
						// characters of the second.
						var lengthParts = settingKeyString.LocalName.Split("-".ToCharArray());

						if (lengthParts.Length != 2)
						{
							errors.Add(new ISF_InvalidValueMessage("Ydi", attribute.Value));
							continue;
						}

						if (!ushort.TryParse(lengthParts[0].Substring(3), out var tableIndex))
						{
							errors.Add(new ISF_InvalidValueMessage("Ydi", attribute.Value));
							continue;
						}

						if (!ushort.TryParse(lengthParts[1].Substring(2), out yarnCarrierNumber))
						{
							errors.Add(new ISF_InvalidValueMessage("Ydi", attribute.Value));
							continue;
						}

						item = tmpYDTable.FirstOrDefault(tempItem =>
						{
							if (tempItem.ItemType == TableItemYdiType.Index)
							{
								return tempItem.YdiIndex == tableIndex;
							}

							return false;
						});

						if (item == null)
						{
							item = tmpYDTable.CreateItem();
							item.Key = tmpYDTable.GetNextFreeKey();
							item.ItemType = TableItemYdiType.Index;
							item.YdiIndex = tableIndex;
							tmpYDTable.Add(item);
							ydiNode.Add(item);
						}
					}

					var values = attribute.Value.Split(",".ToCharArray());

					if (values.Length != 2)
					{
						errors.Add(new ISF_InvalidValueMessage("Ydi", attribute.Value));
					}
					else
					{
						if (double.TryParse(values[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
						{
							// The carrier number is cast to byte for the MainNode indexer.
							item.MainNode[(byte)yarnCarrierNumber].PositionLeft = (ushort)(tempValue * 10);
						}
						else
						{
							item.MainNode[(byte)yarnCarrierNumber].PositionLeft = null;
						}

						if (double.TryParse(values[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
						{
							item.MainNode[(byte)yarnCarrierNumber].PositionRight = (ushort)(tempValue * 10);
						}
						else
						{
							item.MainNode[(byte)yarnCarrierNumber].PositionRight = null;
						}

						if (!string.IsNullOrEmpty(commentAttribute?.Value))
						{
							item.MainNode.Description = commentAttribute.Value;
						}
					}
				}
			}

			setupNodes[TableKind.Ydi] = ydiNode;

			return ImportSetupResult.Success;
		}

		/// <summary>
		/// Builds a new YpiNode with one item per element whose name, after three characters, is a
		/// number. Value has four fields: left width, left height offset, right width and right
		/// height offset. Each is scaled by 10 and truncated, widths into shorts and offsets into
		/// sbytes; a field that fails keeps the item's default.
		/// </summary>
		private ImportSetupResult LoadYpi(XElement xNode)
		{
			var ypiNode = new YpiNode();
			ITableRefYpi tmpYpTable = temporaryProjectData.TableYpi;

			foreach (var oneSetupXmlNode in xNode.Elements())
			{
				XName settingKeyString = oneSetupXmlNode.Name;
				var attribute = oneSetupXmlNode.Attribute("Value");
				var commentAttribute = oneSetupXmlNode.Attribute("Comment");

				if (ushort.TryParse(settingKeyString.LocalName.Substring(3), out var ypiIndex))
				{
					// A missing Value becomes an empty array, so it fails the count check and
					// records an error with an empty value.
					string[] values = attribute?.Value.Split(",".ToCharArray()) ?? Array.Empty<string>();
					if (values.Length != 4)
					{
						errors.Add(new ISF_InvalidValueMessage("Ypi", attribute?.Value ?? string.Empty));
					}
					else
					{
						var item = tmpYpTable.CreateItem();
						item.YpiIndex = ypiIndex;

						if (double.TryParse(values[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
						{
							item.MainNode.EngagingWidthLeft = (short)(tempValue * 10);
						}

						if (double.TryParse(values[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
						{
							item.MainNode.HeightOffsetToLeft = (sbyte)(tempValue * 10);
						}

						if (double.TryParse(values[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
						{
							item.MainNode.EngagingWidthRight = (short)(tempValue * 10);
						}

						if (double.TryParse(values[3], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
						{
							item.MainNode.HeightOffsetToRight = (sbyte)(tempValue * 10);
						}

						if (!string.IsNullOrEmpty(commentAttribute?.Value))
						{
							item.MainNode.Description = commentAttribute.Value;
						}

						ypiNode.Add(item);
					}
				}
			}

			setupNodes[TableKind.Ypi] = ypiNode;

			return ImportSetupResult.Success;
		}
	}
}
