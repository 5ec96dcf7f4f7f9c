/*
 * Parses the child elements of several XML sections into the setup project's tables, with one
 * private loader per table. Each loader walks the root element's children and splits the element's
 * local name into an index, and sometimes a carrier part. It reads the numbers from a
 * comma-separated Value attribute or from named attributes, then adds or merges one item per
 * element into its table. A structural problem (wrong key shape, field count or carrier range)
 * sets ErrorMessage and returns false at once, and items already added stay in place; a single
 * unparsable number usually just leaves that field empty. LoadSFOI and LoadSFOIIndex read
 * TableSFYGA, so LoadSFYGA has to run first for their IsNotAtc flags to reflect it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.SetupEditor.SetupProject.Tables;

namespace Phx.Components.SetupEditor.SetupProject
{
	public partial class SetupProjectData : UI.BasicControls.BaseClasses.BindingBase
	{
		/// <summary>
		/// Filled by LoadSFYGA; LoadSFOI and LoadSFOIIndex match its group and model values to set
		/// IsNotAtc on their items.
		/// </summary>
		public SetupTable<SetupTableSFYGAItem> TableSFYGA { get; }

		/// <summary>
		/// Filled by LoadYci with one row per index, each row holding the correction values of
		/// every carrier read for that index.
		/// </summary>
		public SetupTable<SetupTableItemYci> TableYci { get; }

		/// <summary>
		/// Filled by LoadYcli with the same one-row-per-index merging as TableYci.
		/// </summary>
		public SetupTable<SetupTableItemYcli> TableYcli { get; }

		/// <summary>
		/// Filled by LoadYpi, one item per element; items sharing an index are not merged.
		/// </summary>
		public SetupTable<SetupTableItemYpi> TableYpi { get; }

		/// <summary>
		/// Filled by LoadPresserFootCorrection.
		/// </summary>
		public SetupTable<SetupTableItemPresserFootCorrection> TablePresserFootCorrection { get; }

		/// <summary>
		/// Filled by LoadSFOIIndex.
		/// </summary>
		public SetupTable<SetupTableItemSfoInit> TableSfoInit { get; }

		/// <summary>
		/// Filled by LoadSFOI.
		/// </summary>
		public SetupTable<SetupTableItemSfo> TableSfo { get; }

		/// <summary>
		/// Reads one correction value per child element that has a Value attribute and groups the
		/// values into TableYci rows by index; elements without Value are skipped silently. Returns
		/// false with ErrorMessage set on the first malformed key, carrier number or field count.
		/// </summary>
		private bool LoadYci(XElement rootElement)
		{
			foreach (var element in rootElement.Elements())
			{
				SetupTableItemYci item;
				var name        = element.Name;
				var valueAttr   = element.Attribute(@"Value");
				var commentAttr = element.Attribute(@"Comment");
				var fAttr       = element.Attribute(@"F");
				if (valueAttr is not null)
				{
					item = new SetupTableItemYci();
					var valueElement = new SetupTableItemYciCorrectionValue();
					string provisionalCarrierNumber;
					// Keys starting with YC-Y have no index: Substring(3) keeps the carrier part,
					// so YC-Y5 gives Y5, and every such key lands on index 0, sharing one row with
					// any indexed key whose index is 0.
					if (name.LocalName.StartsWith("YC-Y"))
					{
						provisionalCarrierNumber = name.LocalName.Substring(3);
						item.IsYc                = true;
						item.Index               = 0;
					}
					else
					{
						// Other keys must be exactly two dash-separated parts. The first three
						// characters of the first part are dropped and the rest must be a ushort,
						// so a key like abc12-Y5 gives index 12 and carrier part Y5. A first part
						// shorter than three characters makes Substring throw instead of returning
						// false.
						var splitedKey = name.LocalName.Split('-');
						if (splitedKey.Length != 2)
						{
							ErrorMessage = "_YCI-DATA_";
							return false;
						}

						item.IsYc = false;
						if (!ushort.TryParse(splitedKey[0].Substring(3), out var index))
						{
							ErrorMessage = "_YCI-DATA_";
							return false;
						}

						item.Index               = index;
						provisionalCarrierNumber = splitedKey[1];
					}

					// Whatever GetYarnCarrierNumber returns for the carrier part must lie in 1 to
					// 80, otherwise the whole load fails.
					var yarnCarrierNumber = GetYarnCarrierNumber(provisionalCarrierNumber);
					if (yarnCarrierNumber is < 1 or > 80)
					{
						ErrorMessage = "_YCI-DATA_";
						return false;
					}

					// Exactly six comma-separated fields are required even when some are blank, so
					// '1.5,,0,0,,2' is accepted.
					var splitedValue = valueAttr.Value.Split(',');
					if (splitedValue.Length != 6)
					{
						ErrorMessage = "_YCI-DATA_";
						return false;
					}

					valueElement.YarnCarrierNumber = yarnCarrierNumber;
					valueElement.Name              = provisionalCarrierNumber;
					// Parsing uses the invariant culture with only a sign and a decimal point
					// allowed: '-0.25' parses, while '1,5', '1e3' or space-padded text does not. A
					// field that fails to parse becomes null instead of failing the load.
					if(double.TryParse(splitedValue[0],NumberStyles.AllowLeadingSign|NumberStyles.AllowDecimalPoint,NumberFormatInfo.InvariantInfo,out var left))
						valueElement.CorrectionValueLeft = left;
					else valueElement.CorrectionValueLeft = null;
					if (double.TryParse(splitedValue[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var right))
                        valueElement.CorrectionValueRight = right;
                    else valueElement.CorrectionValueRight = null;
                    if (double.TryParse(splitedValue[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var interLeft))
                        valueElement.IntarsiaCorrectionValueLeft = interLeft;
                    else valueElement.IntarsiaCorrectionValueLeft = null;
                    if (double.TryParse(splitedValue[3], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var interRight))
                        valueElement.IntarsiaCorrectionValueRight = interRight;
                    else valueElement.IntarsiaCorrectionValueRight = null;
                    if (double.TryParse(splitedValue[4], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var speed))
                        valueElement.CarriageSpeed = speed;
                    else valueElement.CarriageSpeed = null;
                    // The sixth field must fit a byte: '5' and '5.0' parse because integral types
                    // accept a decimal point only with zero fractional digits, while '-1', '256'
                    // or '5.5' give null.
                    if (byte.TryParse(splitedValue[5], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var reduction))
                        valueElement.CarriageSpeedReduction = reduction;
                    else valueElement.CarriageSpeedReduction = null;
                    // F is parsed with int.Parse, so a non-integer F throws instead of returning
                    // false. Any positive value means true, and without F the flag keeps whatever
                    // value the new element starts with.
                    if(fAttr is not null)
	                    valueElement.IsAutomaticAdjust = int.Parse(fAttr.Value)>0;
					if (!string.IsNullOrEmpty(commentAttr?.Value))
					{
						item.Description = commentAttr.Value;
					}

					// If a row with this index already exists, the value joins that row and the
					// freshly built item, including any Comment set on it, is discarded. Only the
					// first element for an index therefore supplies the row's description.
					if (!TableYci.Items.All(b => b.Index != item.Index))
					{
						item = TableYci.Items.First(b => b.Index == item.Index);
					}
					else
					{
						TableYci.AddItem(item);
					}

					// Relocate is called only after the value is in the row's list, and it is
					// given the row that now owns it.
					item.YarnCarrierCorrectionTableViewModel.CorrectionValues.Add(valueElement);
					valueElement.Relocate(item);
				}
			}

			return true;
		}

		/// <summary>
		/// Same scheme as LoadYci for warp correction values, but every child element is processed,
		/// the numbers come from separate named attributes instead of one Value list, and
		/// ErrorMessage gets the YCLI code.
		/// </summary>
		private bool LoadYcli(XElement rootElement)
		{
			foreach (var element in rootElement.Elements())
			{
				SetupTableItemYcli item;
				var name        = element.Name;
				var commentAttr = element.Attribute(@"Comment");
				var fAttr       = element.Attribute(@"F");


				var valueElement = new SetupTableItemYcliCorrectionValue();
				string provisionalCarrierNumber;
				// YCL-Y keys drop four characters, so YCL-Y3 gives Y3 at index 0. Other keys drop
				// the first four characters of their first dash part, so abcd7-Y3 gives index 7
				// and carrier part Y3.
				if (name.LocalName.StartsWith("YCL-Y"))
				{
					provisionalCarrierNumber = name.LocalName.Substring(4);
					item                     = new SetupTableItemYcli() { IsYcl = true, Index = 0 };
				}
				else
				{
					var splitedKey = name.LocalName.Split('-');
					if (splitedKey.Length != 2)
					{
						ErrorMessage = "_YCLI-DATA_";
						return false;
					}
					if (!ushort.TryParse(splitedKey[0].Substring(4), out var index))
					{
						ErrorMessage = "_YCLI-DATA_";
						return false;
					}

					item                     = new SetupTableItemYcli() { IsYcl = false, Index = index };
					provisionalCarrierNumber = splitedKey[1];
				}

				// The same 1 to 80 carrier range applies as in LoadYci.
				var yarnCarrierNumber = GetYarnCarrierNumber(provisionalCarrierNumber);
				if (yarnCarrierNumber is < 1 or > 80)
				{
					ErrorMessage = "_YCLI-DATA_";
					return false;
				}

				valueElement.YarnCarrierNumber = yarnCarrierNumber;
				valueElement.Name              = provisionalCarrierNumber;

                // Each of KLa, KLb, Cv, Cvb, Cva, Sc, Scb, Sca and A-MSEC must exist on the
                // element: Attribute returns null for a missing one, and reading Value then throws
                // a NullReferenceException. A value that is present but unparsable only becomes
                // null.
                if (double.TryParse(element.Attribute("KLa").Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var left))
                    valueElement.CorrectionValueHorizontalLeft = left;
                else valueElement.CorrectionValueHorizontalLeft = null;

                if (double.TryParse(element.Attribute("KLb").Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var right))
                    valueElement.CorrectionValueHorizontalRight = right;
                else valueElement.CorrectionValueHorizontalRight = null;

                if (double.TryParse(element.Attribute("Cv").Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var correctionVertical))
                    valueElement.CorrectionValueVertical = correctionVertical;
                else valueElement.CorrectionValueVertical = null;

                if (double.TryParse(element.Attribute("Cvb").Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var correctionVerticalLayingStart))
                    valueElement.CorrectionValueVerticalLayingStart = correctionVerticalLayingStart;
                else valueElement.CorrectionValueVerticalLayingStart = null;

                if (double.TryParse(element.Attribute("Cva").Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var correctionVerticalLayingEnd))
                    valueElement.CorrectionValueVerticalLayingEnd = correctionVerticalLayingEnd;
                else valueElement.CorrectionValueVerticalLayingEnd = null;

                if (double.TryParse(element.Attribute("Sc").Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var correctionSwing))
                    valueElement.CorrectionSwing = correctionSwing;
            	else valueElement.CorrectionSwing = null;

            	if (double.TryParse(element.Attribute("Scb").Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var correctionSwingLayingStart))
            		valueElement.CorrectionSwingLayingStart = correctionSwingLayingStart;
            	else valueElement.CorrectionSwingLayingStart = null;
            	
            	if (double.TryParse(element.Attribute("Sca").Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var correctionSwingLayingEnd))
            		valueElement.CorrectionSwingLayingEnd = correctionSwingLayingEnd;
            	else valueElement.CorrectionSwingLayingEnd = null;
            	
            	// A-MSEC is a ushort, so '1200' and '1200.0' parse, while negatives, fractions or
            	// values above 65535 become null.
            	if (ushort.TryParse(element.Attribute("A-MSEC").Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var autarcicSpeed))
                    valueElement.AutarcicSpeed = autarcicSpeed;
                else valueElement.AutarcicSpeed = null;

                if (!string.IsNullOrEmpty(commentAttr?.Value))
				{
					item.Description = commentAttr.Value;
				}

				// Same merge as in LoadYci: a known index reuses the existing row, and the new
				// item with its Comment is dropped.
				if (!TableYcli.Items.All(b => b.Index != item.Index))
				{
					item = TableYcli.Items.First(b => b.Index == item.Index);
				}
				else
				{
					TableYcli.AddItem(item);
				}

				item.YarnCarrierWarpCorrectionTableViewModel.CorrectionValues.Add(valueElement);
				valueElement.Relocate(item);
			}

			return true;
		}

		/// <summary>
		/// Builds one TableYpi item per element from a four-field Value list. Elements whose name,
		/// after its first three characters, is not a ushort are skipped.
		/// </summary>
		private bool LoadYpi(XElement rootElement)
		{
			foreach (var element in rootElement.Elements())
			{
				var name        = element.Name;
				var valueAttr   = element.Attribute(@"Value");
				var commentAttr = element.Attribute(@"Comment");

				if (!ushort.TryParse(name.LocalName.Substring(3), out var index)) continue;
				// A missing Value yields an empty array, so the length check below reports it as
				// malformed instead of skipping the element.
				var splitedValue = valueAttr?.Value.Split(',') ?? Array.Empty<string>();
				if (splitedValue.Length != 4)
				{
					ErrorMessage = "_YPI-DATA_";
					return false;
				}

				var item = new SetupTableItemYpi
				{
					Index = index
				};
				// Unlike in LoadYci, fields that fail to parse are not set to null; they keep the
				// item's initial value.
				if (double.TryParse(splitedValue[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var left))
				{
					item.EngagingWidthLeft = left;
				}

				if (double.TryParse(splitedValue[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var heightLeft))
				{
					item.HeightOffsetToLeft = heightLeft;
				}

				if (double.TryParse(splitedValue[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var right))
				{
					item.EngagingWidthRight = right;
				}

				if (double.TryParse(splitedValue[3], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var heightRight))
				{
					item.HeightOffsetToRight = heightRight;
				}

				if (!string.IsNullOrEmpty(commentAttr?.Value))
				{
					item.Description = commentAttr.Value;
				}

				// There is no index lookup here, so two elements with the same index become two
				// items.
				TableYpi.AddItem(item);
			}

			return true;
		}

		/// <summary>
		/// Each element whose Value has exactly two fields becomes one TableSFYGA item; elements
		/// without Value are skipped.
		/// </summary>
		private bool LoadSFYGA(XElement rootElement)
		{
			foreach (var element in rootElement.Elements())
			{
				var name        = element.Name;
				var valueAttr   = element.Attribute(@"Value");
				var commentAttr = element.Attribute(@"Comment");

				if (valueAttr is null) continue;
				var splitedValue = valueAttr.Value.Split(',');
				if (splitedValue.Length != 2)
				{
					ErrorMessage = "_SFYGA-DATA_";
					return false;
				}

				// The carrier name is the local name minus its first six characters; a shorter
				// name makes the range throw.
				var item = new SetupTableSFYGAItem
				{
					YarnCarrierName = name.LocalName[6..]
				};
				// Both fields use default integer parsing with the current culture, and a failure
				// leaves the property at its initial value. These group and model values are what
				// LoadSFOI and LoadSFOIIndex later match against.
				if (ushort.TryParse(splitedValue[0], out var group))
				{
					item.FournisseurGroup = group;
				}
				if (int.TryParse(splitedValue[1], out var model))
				{
					item.FournisseurModelItem = model;
				}

				// Description is always assigned, as an empty string when Comment is absent.
				item.Description = commentAttr != null ? commentAttr.Value : "";
				TableSFYGA.AddItem(item);
			}

			return true;
		}

		/// <summary>
		/// Builds TableSfo items from elements keyed as two dash parts: the index comes after the
		/// first four characters of the first part and the group is the second part, both required
		/// to be ushort, with a four-field Value. Elements without Value are skipped; bad keys or
		/// field counts fail the load.
		/// </summary>
		private bool LoadSFOI(XElement rootElement)
		{
			foreach (var element in rootElement.Elements())
			{
				var name = element.Name;

				var valueAttr       = element.Attribute("Value");
				var commentAttr     = element.Attribute("Comment");
				var backCorrAttr    = element.Attribute("BackCorr");
				
				if (valueAttr is not null)
				{
					var provisionalName = name.LocalName.Split('-');
					if (provisionalName.Length != 2)
					{
						ErrorMessage = "_SFOI-DATA_";
						return false;
					}

					if (!ushort.TryParse(provisionalName[0].Substring(4), out var index))
					{
						ErrorMessage = "_SFOI-DATA_";
						return false;
					}

					if (!ushort.TryParse(provisionalName[1], out var group))
					{
						ErrorMessage = "_SFOI-DATA_";
						return false;
					}

					var splitedValue = valueAttr.Value.Split(',');
					if (splitedValue.Length != 4)
					{
						ErrorMessage = "_SFOI-DATA_";
						return false;
					}

					var item = new SetupTableItemSfo
					{
						Index             = index,
						FournisseurGroup  = group,
					};
					// Each field sets its value and a matching Is...Empty flag together, so a
					// blank or unparsable field reads as empty rather than zero; ',-0.5,,' leaves
					// only LoweringCorrection filled.
					if (double.TryParse(splitedValue[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var workingCorrection))
					{
						item.WorkingCorrection          = workingCorrection;
						item.IsWorkingCorrectionEmpty   = false;
					}
					else
					{
						item.WorkingCorrection          = null;
						item.IsWorkingCorrectionEmpty   = true;
					}

					if (double.TryParse(splitedValue[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var downCorrection))
					{
						item.LoweringCorrection          = downCorrection;
						item.IsLoweringCorrectionEmpty   = false;
					}
					else
					{
						item.LoweringCorrection          = null;
						item.IsLoweringCorrectionEmpty   = true;
					}

					if (double.TryParse(splitedValue[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var commuteCorrection))
					{
						item.CommuteCorrection          = commuteCorrection;
						item.IsCommuteCorrectionEmpty   = false;
					}
					else
					{
						item.CommuteCorrection          = null;
						item.IsCommuteCorrectionEmpty   = true;
					}

					// The integer is cast straight to OperationModeSfo, so any int is accepted,
					// including values with no named member.
					if (int.TryParse(splitedValue[3], out var operationMode))
					{
						item.OperationMode              = (OperationModeSfo)operationMode;
						item.IsOperationModeEmpty       = false;
					}
					else
					{
						item.OperationMode              = null;
						item.IsOperationModeEmpty       = true;
					}
					// Without a BackCorr attribute, REC and IsRECEmpty are left untouched; with
					// one, a value that is not a short clears REC and marks it empty.
					if (backCorrAttr is not null)
					{
						if (short.TryParse(backCorrAttr.Value, out var rec))
						{
							item.REC            = rec;
							item.IsRECEmpty     = false;
						}
						else
						{
							item.REC            = null;
							item.IsRECEmpty     = true;
						}
					}
					if (!string.IsNullOrEmpty(commentAttr?.Value))
					{
						item.Description = commentAttr.Value;
					}

					// IsNotAtc is false only when TableSFYGA holds an item of the same group with
					// model item 3. An SFYGA item with group 2 and model 3 makes every group-2
					// item here false, and an empty TableSFYGA makes all of them true.
					var isSfyga = TableSFYGA.Items.Where(x => x.FournisseurGroup == item.FournisseurGroup).Any(x => x.FournisseurModelItem == 3);
					item.IsNotAtc = !isSfyga;
					TableSfo.AddItem(item);
				}
			}

			return true;
		}

		/// <summary>
		/// Like LoadSFOI, but the key is a single index after eight characters, the Value list has
		/// five fields ending with a byte winding count, and PermBack adds a byte PREC. Elements
		/// with no Value or no numeric index are skipped.
		/// </summary>
		private bool LoadSFOIIndex(XElement rootElement)
		{
			foreach (var element in rootElement.Elements())
			{
				var name = element.Name;

				var valueAttr = element.Attribute("Value");
				var commentAttr = element.Attribute("Comment");
				var backCorrAttr = element.Attribute("BackCorr");
				var permBackAttr = element.Attribute("PermBack");
				// The && stops at a missing Value, but a name shorter than eight characters makes
				// Substring throw instead of skipping the element.
				if (valueAttr is not null && ushort.TryParse(name.LocalName.Substring(8), out var index))
				{
					var splitedValue = valueAttr.Value.Split(',');
					if (splitedValue.Length != 5)
					{
						ErrorMessage = "_SFOINIT-DATA_";
						return false;
					}

					var item = new SetupTableItemSfoInit
					{
						Index = index,
					};
					if (double.TryParse(splitedValue[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var workingCorrection))
					{
						item.WorkingCorrection = workingCorrection;
						item.IsWorkingCorrectionEmpty = false;
					}
					else
					{
						item.WorkingCorrection = null;
						item.IsWorkingCorrectionEmpty = true;
					}

					if (double.TryParse(splitedValue[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var downCorrection))
					{
						item.LoweringCorrection = downCorrection;
						item.IsLoweringCorrectionEmpty = false;
					}
					else
					{
						item.LoweringCorrection = null;
						item.IsLoweringCorrectionEmpty = true;
					}

					if (double.TryParse(splitedValue[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var commuteCorrection))
					{
						item.CommuteCorrection = commuteCorrection;
						item.IsCommuteCorrectionEmpty = false;
					}
					else
					{
						item.CommuteCorrection = null;
						item.IsCommuteCorrectionEmpty = true;
					}

					if (int.TryParse(splitedValue[3], out var operationMode))
					{
						item.OperationMode = (OperationModeSfo)operationMode;
						item.IsOperationModeEmpty = false;
					}
					else
					{
						item.OperationMode = null;
						item.IsOperationModeEmpty = true;
					}

					// Windings uses default integer parsing, so '3' parses but '3.0', '-1' or
					// '300' mark it empty.
					if (byte.TryParse(splitedValue[4], out var windings))
					{
						item.Windings = windings;
						item.IsWindingsEmpty = false;
					}
					else
					{
						item.Windings = null;
						item.IsWindingsEmpty = true;
					}

					// A BackCorr that does not parse only sets IsRECEmpty, and REC keeps its
					// previous value, unlike in LoadSFOI. PermBack is handled the same way for
					// PREC.
					if (backCorrAttr is not null)
					{
						if (short.TryParse(backCorrAttr.Value, out var rec))
						{
							item.REC = rec;
							item.IsRECEmpty = false;
						}
						else
						{
							item.IsRECEmpty = true;
						}
					}
					if (permBackAttr is not null)
					{
						if (byte.TryParse(permBackAttr.Value, out var prec))
						{
							item.PREC = prec;
							item.IsPRECEmpty = false;
						}
						else
						{
							item.IsPRECEmpty = true;
						}
					}
					if (!string.IsNullOrEmpty(commentAttr?.Value))
					{
						item.Description = commentAttr.Value;
					}
					// These items have no group, so the SFYGA groups are matched against the
					// item's Index instead.
					var isSfyga = TableSFYGA.Items.Where(x => x.FournisseurGroup == item.Index).Any(x => x.FournisseurModelItem == 3);
					item.IsNotAtc = !isSfyga;
					TableSfoInit.AddItem(item);
				}
			}

			return true;
		}

		/// <summary>
		/// Builds one TablePresserFootCorrection item per element. Elements without Value, or whose
		/// name after four characters is not a ushort, are skipped, and a Value that is not four
		/// fields fails the load.
		/// </summary>
		private bool LoadPresserFootCorrection(XElement rootElement)
		{
			foreach (var element in rootElement.Elements())
			{
				var name        = element.Name;
				var valueAttr   = element.Attribute(@"Value");
				var commentAttr = element.Attribute(@"Comment");

				if (valueAttr is null || !ushort.TryParse(name.LocalName.Substring(4), out var index)) continue;
				var item = new SetupTableItemPresserFootCorrection
				{
					Index = index
				};
				var splitedValue = valueAttr.Value.Split(',');
				if (splitedValue.Length != 4)
				{
					ErrorMessage = "_ESCI-DATA_";
					return false;
				}

				// The four fields map in order to W down, W up, E down and E up; a field that does
				// not parse leaves its property at its initial value.
				if (double.TryParse(splitedValue[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var correctionActiveEyeletDown))
				{
					item.WPresserFootDownCorrectionNic32 = correctionActiveEyeletDown;
				}

				if (double.TryParse(splitedValue[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var correctionActiveEyeletUp))
				{
					item.WPresserFootUpCorrectionNic32 = correctionActiveEyeletUp;
				}

				if (double.TryParse(splitedValue[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var correctionPassiveEyeletDown))
				{
					item.EPresserFootDownCorrectionNic32 = correctionPassiveEyeletDown;
				}

				if (double.TryParse(splitedValue[3], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var correctionPassiveEyeletUp))
				{
					item.EPresserFootUpCorrectionNic32 = correctionPassiveEyeletUp;
				}

				// Description ends up as an empty string rather than null when Comment is missing
				// or blank.
				item.Description = !string.IsNullOrEmpty(commentAttr?.Value) ? commentAttr.Value : string.Empty;
				TablePresserFootCorrection.AddItem(item);
			}

			return true;
		}
	}
}
