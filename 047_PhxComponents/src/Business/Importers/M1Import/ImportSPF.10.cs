/*
 * Turns the XML of a pattern file into in-memory knitting elements, pattern elements and per-row
 * control data. The properties readers walk child elements in document order, gathering sizes,
 * keys and types in locals until the name element creates the target object. That object then
 * becomes the current element, and later tags such as color, description and attributes are
 * written onto it. The cycle and yarn-carrier readers add to the current row and state data, so
 * the shared current-element fields must already be set when they run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Windows.Media.Imaging;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business.Importers.M1Import
{
	using XAttributeT = KeyValuePair<XName, object>;

	public partial class ImportSPF : IImportSPF
	{
		#region "Reading"
		/// <summary>
		/// Handles each child of a cycle node by tag name, ignoring case; any tag other than
		/// insidecycle goes to the parse-error report.
		/// </summary>
		private void ReadCycleData(XElement node)
		{
			foreach (XElement child in node.Nodes())
			{
				switch (child.Name.ToString().ToLowerInvariant())
				{
					case "insidecycle":
						// Convert.ToUInt16 throws on text that is not numeric or is above 65535.
						Key16 cycleModuleKey = new Key16(Convert.ToUInt16(child.Value));

						if (true /* other version: this.currentSection != Section.PatternParts */)
						{
							// A cycle key with no entry in the mapping table is dropped, and the
							// loop moves on to the next child; otherwise the file's key is
							// replaced by the mapped pattern key.
							if (!this.lookupMapTableCycleModuleKey2PatternKey.ContainsKey(cycleModuleKey))
								continue;

							cycleModuleKey = this.lookupMapTableCycleModuleKey2PatternKey[cycleModuleKey];
						}

						// Takes a writable form of the row's cycle list (or its default), adds the
						// key and stores it back with Set so the row holds the extended list.
						IControlDataCyclesRw controlDataCyclesC = this.currentRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
						controlDataCyclesC.Add(cycleModuleKey);
						this.currentRow.Set(ControlDataKind.Cycles, controlDataCyclesC);
						break;

					default:
						this.DebugShowParseErr(child);
						break;
				}
			}
		}



		/// <summary>
		/// In the knitting-element section the yarn carrier is read into a scratch object and its
		/// values are merged into the row's preset; in any other section it is appended to the
		/// carrier list of the current row.
		/// </summary>
		private void ReadYc(XElement node)
		{
			if (this.currentSection == Section.KnittingElement)
			{
				// The scratch carrier comes from the state's default control data, so it starts
				// from those defaults before the XML values are read into it.
				IControlDataYcRw yc = this.currentStateData.DefaultControlData.Get<IControlDataYcs>(ControlDataKind.Ycs).CreateYc();

				// The preset is changed only when ReadYcElement returns true.
				if (ReadYcElement(node, yc, out bool isSwingChanged))
				{
					IControlDataYcPresetRw ycPresetC = this.currentRow.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset).GetWriteable();

					// Swing is copied only when the element changed it, so an unchanged swing
					// keeps the preset's existing value; the border position and its needle offset
					// are always copied.
					if (isSwingChanged)
					{
						ycPresetC.IsSwing = yc.IsSwing;
					}
					ycPresetC.SetYcBorderPos(yc.BorderPos);
					ycPresetC.SetYcBorderPosOffsetNeedle(yc.BorderPosOffsetNeedle);

					if (true /* other version: yc.Clamp != ClampInstruction.ClampNop */)
					{
						if (false /* other version: yc.Clamp == ClampInstruction.ClampOff */ ||
							false /* other version: yc.Clamp == ClampInstruction.ClampOn */ ||
							false /* other version: yc.Clamp == ClampInstruction.ClampOpenOnNextNeedleLeft */ ||
							false /* other version: yc.Clamp == ClampInstruction.ClampOpenOnNextNeedleRight */)
						{
							ycPresetC.SetClampInstruction(yc.Clamp);
							ycPresetC.SetClampOffsetRows(yc.ClampOffsetRow);
						}
						else
						{
							ycPresetC.SetClampOpenInstruction(yc.Clamp);
							ycPresetC.SetClampOpenOffsetRows(yc.ClampOffsetRow);
						}
					}
					this.currentRow.Set(ControlDataKind.YcPreset, ycPresetC);
				}
			}
			else
			{
				// Here the return value of ReadYcElement is not checked: the carrier is added to
				// ycsOfCurrentRow whatever it returns.
				IControlDataYcRw yc = this.currentRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable().CreateYc();

				ReadYcElement(node, yc, out bool isSwingChanged);

				this.ycsOfCurrentRow.Add(yc);
			}
		}



		/// <summary>
		/// Reads the columncycle children index, from and to, matching tag names without regard to
		/// case; any other tag goes to the parse-error report.
		/// </summary>
		private void ReadColumnData(XElement node)
		{
			foreach (XElement child in node.Nodes())
			{
				switch (child.Name.ToString().ToLowerInvariant())
				{
					case "columncycle":
						foreach (XElement child0 in child.Nodes())
						{
							switch (child0.Name.ToString().ToLowerInvariant())
							{
								case "index":
									UInt32 index = Convert.ToUInt16(child0.Value);
									break;
								case "from":
									UInt32 from = Convert.ToUInt16(child0.Value);
									break;
								case "to":
									UInt32 to = Convert.ToUInt16(child0.Value);
									break;
								default:
									this.DebugShowParseErr(child0);
									break;
							}
						}
						break;

					default:
						this.DebugShowParseErr(child);
						break;
				}
			}
		}

		/// <summary>
		/// Returns RequiredTagMissing when the name tag arrives before non-zero row and needle
		/// counts, and Success otherwise. Tags are matched with exact case. Everything that shapes
		/// the element (counts, GUID, module number, element and module type, technology, layer,
		/// subtype) must come before Name, because Name creates the element from the values
		/// gathered so far.
		/// </summary>
		internal ImportResultKind ReadKnittingElementProperties(XElement node)
		{
			Stopwatch sw = new Stopwatch();
			sw.Start();

			// A count of zero means the tag has not been seen; the Name case rejects it.
			UInt16 rowCount = 0;
			UInt16 needleCount = 0;
			// The element GUID starts as a fresh random value. The two reference GUIDs start as
			// Guid.Empty, so the Empty checks further down fail unless the file supplies them.
			Guid guidKnittingElement = Guid.NewGuid();
			Guid VlGuidKnittingElement = Guid.Empty;
			Guid DbRefGuidKnittingElement = Guid.Empty;
			KeKey16 keyInPattern = KeKey16.Empty;
			KnittingTechnology kt = KnittingTechnology.FullyFashion;
			KnittingElementTypes elementType = KnittingElementTypes.Module;
			ModuleTypes moduleType = ModuleTypes.Undefined;
			ModuleSubTypes moduleSubType = ModuleSubTypes.Undefined;
			KwLayer? kwLayer = null;
			this.currentElementImportMetaData = null;


			// Elements are handled in document order, and a later tag of the same kind overwrites
			// the earlier value.
			foreach (XElement node_ in node.Elements())
			{
				switch (node_.Name.ToString())
				{
					case "RowCount": rowCount = Convert.ToUInt16(node_.Value); break;
					case "NeedleCount": needleCount = Convert.ToUInt16(node_.Value); break;
					// Trims braces and whitespace from both ends, then keeps the first 36
					// characters, the length of the hyphenated GUID form; a shorter value makes
					// Substring throw.
					case "Guid": guidKnittingElement = Guid.Parse(node_.Value.Trim("{} \t\r\n".ToCharArray()).Substring(0, 36)); break;
					case "DbRefVLGuid": VlGuidKnittingElement = Guid.Parse(node_.Value.Trim("{} \t\r\n".ToCharArray()).Substring(0, 36)); break;
					case "DbRefGuid": DbRefGuidKnittingElement = Guid.Parse(node_.Value.Trim("{} \t\r\n".ToCharArray()).Substring(0, 36)); break;
					case "Bitmap":
						// Base64 bytes are decoded to an image and re-encoded as the thumbnail.
						// OnLoad caching reads the whole image during EndInit, so the stream can
						// be disposed when the using block ends.
						using (MemoryStream ms = new MemoryStream(ArrayBase64.FromBase64<byte>(node_.Value, false)))
						{
							BitmapImage bitmap = new BitmapImage();
							bitmap.BeginInit();
							bitmap.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
							bitmap.CacheOption = BitmapCacheOption.OnLoad;
							bitmap.UriSource = null;
							bitmap.StreamSource = ms;
							bitmap.EndInit();
							bitmap.Freeze();

							// A module takes priority over a color arrangement, and a color
							// arrangement over a module arrangement. Each field is set at the Name
							// tag, so a bitmap read after Name goes to the element that tag
							// created.
							if (this.currentModuleData != null)
							{
								this.currentModuleData.MetaData.Thumbnail.ThumbnailData = bitmap.ToByteArray();
								this.currentModuleData.MetaData.Thumbnail.IsUserDefined = true;
							}
							else if (this.currentColorArrangeElementData != null)
							{
								this.currentColorArrangeElementData.MetaData.Thumbnail.ThumbnailData = bitmap.ToByteArray();
								this.currentColorArrangeElementData.MetaData.Thumbnail.IsUserDefined = true;
							}
							else if (this.currentModuleArrangeElementData != null)
							{
								this.currentModuleArrangeElementData.MetaData.Thumbnail.ThumbnailData = bitmap.ToByteArray();
								this.currentModuleArrangeElementData.MetaData.Thumbnail.IsUserDefined = true;
							}
						}
						break;
					case "Name":
						// Both counts must be non-zero at this point; returning here stops
						// reading, so any later tags are not processed.
						if (rowCount == 0)
						{
							Trace.TraceError("RequiredTagMissing: rowCount is not defined");
							return ImportResultKind.RequiredTagMissing;
						}
						if (needleCount == 0)
						{
							Trace.TraceError("RequiredTagMissing: needleCount is not defined");
							return ImportResultKind.RequiredTagMissing;
						}

						// All four current-element fields are cleared so that only the element
						// created below is current afterwards.
						this.currentColorArrangeElementData = null;
						this.currentModuleArrangeElementData = null;
						this.currentModuleData = null;
						this.currentStateData = null;

						if (elementType == KnittingElementTypes.ColorArrangement)
						{
							this.currentColorArrangeElementData = this.patternCollection.PatternProject.ColorArrangementCollection.CreateColorArrangement();
							this.currentColorArrangeElementData.Create(guidKnittingElement, needleCount, rowCount);

							// Arrangements receive a Key16 built from the key value, while modules
							// below keep the KeKey16 itself.
							this.currentColorArrangeElementData.Key = new Key16(keyInPattern.Key);

							this.currentColorArrangeElementData.MetaData.Name = node_.Value;
							this.currentColorArrangeElementData.MetaData.Description = "";

							this.currentStateData = this.currentColorArrangeElementData.StateData;

							// The fabric type is Kw if a layer tag was read or the technology is
							// Kw; in every other case it is FullyFashion.
							if (kwLayer != null || kt == KnittingTechnology.Kw)
							{
								this.currentColorArrangeElementData.MetaData.FabricType = FabricType.Kw;
							}
							else
							{
								this.currentColorArrangeElementData.MetaData.FabricType = FabricType.FullyFashion;
							}
						}
						else if (elementType == KnittingElementTypes.ModuleArrangement)
						{
							this.currentModuleArrangeElementData = this.patternCollection.PatternProject.ModuleArrangementCollection.CreateModuleArrangement();
							this.currentModuleArrangeElementData.Create(guidKnittingElement, needleCount, rowCount);

							this.currentModuleArrangeElementData.Key = new Key16(keyInPattern.Key);

							this.currentModuleArrangeElementData.MetaData.Name = node_.Value;
							this.currentModuleArrangeElementData.MetaData.Description = "";

							this.currentStateData = this.currentModuleArrangeElementData.StateData;

							if (kwLayer != null || kt == KnittingTechnology.Kw)
							{
								this.currentModuleArrangeElementData.MetaData.FabricType = FabricType.Kw;
							}
							else
							{
								this.currentModuleArrangeElementData.MetaData.FabricType = FabricType.FullyFashion;
							}
						}
						else
						{
							// Module and RegionSingleLayer both end up here. The module is created
							// with the layer when a layer tag was read, and with the knitting
							// technology otherwise.
							this.currentModuleData = this.patternCollection.PatternProject.ModuleCollection.CreateModule(moduleType);
							if (kwLayer == null)
							{
								this.currentModuleData.Create(guidKnittingElement, needleCount, rowCount, kt);
							}
							else
							{
								this.currentModuleData.Create(guidKnittingElement, needleCount, rowCount, kwLayer.Value);
							}
							this.currentModuleData.ModuleSubType = moduleSubType;
							this.currentModuleData.Key = keyInPattern;

							this.currentModuleData.MetaData.Name = node_.Value;
							this.currentModuleData.MetaData.Description = "";

							this.currentStateData = this.currentModuleData.StateData;
						}


						// Only modules are traced; arrangements create no trace line.
						if (traceSwitch.Enabled && this.currentModuleData != null)
						{
							Trace.TraceInformation("Import Module: '{0}', {1} -> {2} ndls x {3} rows",
								this.currentModuleData.MetaData.Name,
								this.currentModuleData.Id.ToString().ToUpper(),
								this.currentModuleData.StateData.NrOfNeedles,
								this.currentModuleData.StateData.NrOfRows);
						}


						// The import metadata records what was read for this element and becomes
						// currentElementImportMetaData, which the Attributes and OneXOneMode cases
						// use.
						ImportedKnittingElementMetaData imported = new ImportedKnittingElementMetaData();

						imported.__debugInfo = "";

						imported.guidKnittingElement = guidKnittingElement;
						imported.keyInPattern = keyInPattern;

						imported.KnittingElementType = elementType;
						imported.ModuleType = moduleType;
						imported.ModuleSubType = moduleSubType;

						imported.sizeX = needleCount;
						imported.sizeY = rowCount;

						// The entry is stored under the unflagged key, so flags OR-ed into the key
						// later do not change where it is filed.
						this.listImportedKnittingElementMetaData.Add(imported.keyInPattern.UnFlaggedKey, imported);

						this.currentElementImportMetaData = imported;
						break;
					case "ModuleNumber":
						keyInPattern = KeKey16.Parse(node_.Value);
						break;
					// Expects at least three comma-separated byte values, for example "255,128,0"
					// gives DataColor(255, 128, 0); fewer parts or a value above 255 throws.
					case "Color":
						string[] color = node_.Value.Split(',');

						if (this.currentModuleData != null)
						{
							this.currentModuleData.MetaData.Color = new DataColor(Convert.ToByte(color[0]), Convert.ToByte(color[1]), Convert.ToByte(color[2]));
						}
						else if (this.currentColorArrangeElementData != null)
						{
							this.currentColorArrangeElementData.MetaData.Color = new DataColor(Convert.ToByte(color[0]), Convert.ToByte(color[1]), Convert.ToByte(color[2]));
						}
						else if (this.currentModuleArrangeElementData != null)
						{
							this.currentModuleArrangeElementData.MetaData.Color = new DataColor(Convert.ToByte(color[0]), Convert.ToByte(color[1]), Convert.ToByte(color[2]));
						}
						break;
					// Enum.TryParse accepts a member name or a number; if parsing fails the
					// technology falls back to FullyFashion.
					case "KawMode":
						if (!Enum.TryParse(node_.Value, out KnittingTechnology outKt))
						{
							kt = KnittingTechnology.FullyFashion;
						}
						else
						{
							kt = outKt;
						}
						break;
					case "KwLayer": case "TODO_KwLayer":
						// The number is cast straight to KwLayer with no check against its defined
						// members.
						kwLayer = (KwLayer)Convert.ToUInt16(node_.Value);
						if (false /* other version: moduleType == ModuleTypes.ModuleOutline1Ndl */)
						{
							kwLayer = KwLayer.Set0;
						}
						break;

					// This case and ModuleType set the same two locals in the same way, so
					// whichever appears later in the file wins.
					case "KnittingElementType":
						{
							// 3 = ColorArrangement
							// 4 = ModuleArrangement
							// 14 = single layer region
							// otherwise = Module

							var r = Convert.ToInt32(node_.Value);

							if (r == 3)
							{
								elementType = KnittingElementTypes.ColorArrangement;
								moduleType = ModuleTypes.RegionizedModule;
							}
							else if (r == 4)
							{
								elementType = KnittingElementTypes.ModuleArrangement;
								moduleType = ModuleTypes.RegionizedModule;
							}
							else if (r == 14)
							{
								elementType = KnittingElementTypes.RegionSingleLayer;
								moduleType = ModuleTypes.RegionizedModule;
							}
							else
							{
								// Any other number is cast to ModuleTypes unchecked; a negative
								// number passes Convert.ToInt32 but makes Convert.ToUInt32 throw.
								moduleType = (ModuleTypes)Convert.ToUInt32(node_.Value);
								elementType = KnittingElementTypes.Module;
							}
						}
						break;
					case "ModuleType":
						{
							// 3 = ColorArrangement
							// 4 = ModuleArrangement
							// 14 = single layer region
							// otherwise = Module

							var r = Convert.ToInt32(node_.Value);

							if (r == 3)
							{
								elementType = KnittingElementTypes.ColorArrangement;
								moduleType = ModuleTypes.RegionizedModule;
							}
							else if (r == 4)
							{
								elementType = KnittingElementTypes.ModuleArrangement;
								moduleType = ModuleTypes.RegionizedModule;
							}
							else if (r == 14)
							{
								elementType = KnittingElementTypes.RegionSingleLayer;
								moduleType = ModuleTypes.RegionizedModule;
							}
							else
							{
								moduleType = (ModuleTypes)Convert.ToUInt32(node_.Value);
								elementType = KnittingElementTypes.Module;
							}
						}
						break;
					// ModuleSubType and KnittingElementSubType both set the same local, so the
					// later tag wins; it only takes effect if read before Name.
					case "ModuleSubType":
						moduleSubType = (ModuleSubTypes)Convert.ToUInt32(node_.Value);
						break;
					case "KnittingElementSubType":
						var subType = Convert.ToUInt32(node_.Value);
						moduleSubType = (ModuleSubTypes)subType;
						break;
					// Inner tags are matched without regard to case, and descrtext and
					// descrdeutsch both write the description, so the later one wins.
					case "description":
						foreach (XElement child in node_.Elements())
						{
							switch (child.Name.ToString().ToLowerInvariant())
							{
								case "descrtext": case "descrdeutsch":
									string descr = child.Value;

									if (currentModuleData != null)
									{
										currentModuleData.MetaData.Description = child.Value;
									}
									else if (this.currentColorArrangeElementData != null)
									{
										this.currentColorArrangeElementData.MetaData.Description = child.Value;
									}
									else if (this.currentModuleArrangeElementData != null)
									{
										this.currentModuleArrangeElementData.MetaData.Description = child.Value;
									}

									// The identity switch needs a database import, at least one
									// reference GUID and a description that passes
									// ModuleDescriptionContainsCopy2DbMagicValue; ChangeIdentity
									// is called only when the DbRefVLGuid reference is set.
									if (this.importIntoDb)
									{
										if (VlGuidKnittingElement != Guid.Empty || DbRefGuidKnittingElement != Guid.Empty)
										{
											if (ModuleDescriptionContainsCopy2DbMagicValue(descr))
											{
												Guid newGuid = Guid.NewGuid();

												if (VlGuidKnittingElement != Guid.Empty)
												{
													guidKnittingElement = VlGuidKnittingElement;
												}
												else
												{
													guidKnittingElement = DbRefGuidKnittingElement;
												}

												if (VlGuidKnittingElement != Guid.Empty)
												{
													if (currentModuleData != null)
													{
														this.currentModuleData.ChangeIdentity(false, VlGuidKnittingElement);
													}
													else if (this.currentColorArrangeElementData != null)
													{
														this.currentColorArrangeElementData.ChangeIdentity(false, VlGuidKnittingElement);
													}
													else if (this.currentModuleArrangeElementData != null)
													{
														this.currentModuleArrangeElementData.ChangeIdentity(false, VlGuidKnittingElement);
													}
												}
											}
										}
									}
									break;
							}
						}
						break;
					// Attributes and OneXOneMode write through currentElementImportMetaData, which
					// is null until the Name tag has been read.
					case "Attributes":
						ParseAttributes(node_, this.currentElementImportMetaData.attributes);

						M1Attributes attributes = this.currentElementImportMetaData.attributes;
						// Each attribute flag becomes true when its parsed value is non-zero; only
						// modules receive the flags.
						if (this.currentModuleData != null)
						{
							this.currentModuleData.MetaData.IsAttribTransfer1x1 = attributes.attribTransfer1x1 != 0;
							this.currentModuleData.MetaData.IsAttribTransferSurrounding = attributes.attribTransferSurrounding != 0;
							this.currentModuleData.MetaData.IsAttribCombineCastOffAndTransfer = attributes.attribTransferCastoffTogether != 0;
							this.currentModuleData.MetaData.IsAttribKwTransferLayerSeparation = attributes.attribTransferLayerSeparate != 0;
							this.currentModuleData.MetaData.IsAttribKwNoMoveOverLayers = attributes.attribTransferNoMoveOverLayers != 0;
						}
						break;
					// Any non-zero value marks the element as 1x1 and ORs the 1x1 region bit into
					// the stored metadata key; for modules it also sets the active region kind.
					case "OneXOneMode":
						if (Convert.ToUInt16(node_.Value) != 0)
						{
							this.currentElementImportMetaData.is1x1Module = true;
							this.currentElementImportMetaData.keyInPattern.Key |= (UInt16)ModuleRegionKind.Region1x1KnitAlways;

							if (this.currentModuleData != null)
							{
								this.currentModuleData.MetaData.ActiveRegionKind = ModuleRegionKind.Region1x1KnitAlways;
							}
						}
						break;

					default:
						this.DebugShowParseErr(node_);
						break;
				}
			}

			return ImportResultKind.Success;
		}

		/// <summary>
		/// Works like ReadKnittingElementProperties but for pattern parts: tag names are
		/// lower-cased, so matching ignores case, and the name tag creates the pattern element from
		/// the counts, GUIDs and number read before it.
		/// </summary>
		internal ImportResultKind ReadPatternElementProperties(XElement node)
		{
			Stopwatch sw = new Stopwatch();
			sw.Start();

			UInt16 rowCount = 0;
			UInt16 needleCount = 0;
			Guid guidPatternPart = Guid.NewGuid();
			Guid VlGuidPatternPart = Guid.Empty;
			Guid DbRefGuidPatternPart = Guid.Empty;
			Key16 keyInPattern = Key16.Empty;


			// Cast<XElement> throws if a child node is not an element, such as a text or comment
			// node.
			foreach (XElement node_ in node.Nodes().Cast<XElement>())
			{
				switch (node_.Name.ToString().ToLowerInvariant())
				{
					case "rowcount": rowCount = Convert.ToUInt16(node_.Value); break;
					case "needlecount": needleCount = Convert.ToUInt16(node_.Value); break;
					// Same GUID handling as for knitting elements: strip braces and whitespace,
					// then keep 36 characters.
					case "patternpartguid": guidPatternPart = Guid.Parse(node_.Value.Trim("{} \t\r\n".ToCharArray()).Substring(0, 36)); break;
					case "patternpartdbrefvlguid": VlGuidPatternPart = Guid.Parse(node_.Value.Trim("{} \t\r\n".ToCharArray()).Substring(0, 36)); break;
					case "patternpartdbrefguid": DbRefGuidPatternPart = Guid.Parse(node_.Value.Trim("{} \t\r\n".ToCharArray()).Substring(0, 36)); break;
					case "bitmap":
						using (MemoryStream ms = new MemoryStream(ArrayBase64.FromBase64<byte>(node_.Value, false)))
						{
							BitmapImage bitmap = new BitmapImage();
							bitmap.BeginInit();
							bitmap.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
							bitmap.CacheOption = BitmapCacheOption.OnLoad;
							bitmap.UriSource = null;
							bitmap.StreamSource = ms;
							bitmap.EndInit();
							bitmap.Freeze();

							// Writes to currentPatternElementData, so the bitmap is expected after
							// the name tag.
							this.currentPatternElementData.MetaData.Thumbnail.ThumbnailData = bitmap.ToByteArray();
							this.currentPatternElementData.MetaData.Thumbnail.IsUserDefined = true;
						}
						break;
					case "patternpartnumber":
						keyInPattern = Key16.Parse(node_.Value);
						break;
					case "name":
						if (rowCount == 0)
						{
							Trace.TraceError("RequiredTagMissing: rowCount is not defined");
							return ImportResultKind.RequiredTagMissing;
						}
						if (needleCount == 0)
						{
							Trace.TraceError("RequiredTagMissing: needleCount is not defined");
							return ImportResultKind.RequiredTagMissing;
						}


						// For a database import the DbRefVLGuid reference takes precedence over
						// the DbRefGuid reference; when neither is set, the part GUID from the
						// file, or a fresh one, is kept.
						if (this.importIntoDb)
						{
							if (VlGuidPatternPart != Guid.Empty)
								guidPatternPart = VlGuidPatternPart;
							else if (DbRefGuidPatternPart != Guid.Empty)
								guidPatternPart = DbRefGuidPatternPart;
						}


						// The identity is changed before CreatePatternElement sizes the element,
						// and its state data then becomes the current state for the reading that
						// follows.
						this.currentPatternElementData = this.patternCollection.PatternProject.PatternElementCollection.CreatePatternElement();

						this.currentPatternElementData.ChangeIdentity(false, guidPatternPart);
						this.currentPatternElementData.CreatePatternElement(needleCount, rowCount);
						this.currentStateData = this.currentPatternElementData.StateData;

						this.currentPatternElementData.Key = keyInPattern;
						this.currentPatternElementData.MetaData.Source = PatternElementSource.DataBase;
						this.currentPatternElementData.MetaData.Name = node_.Value;


						if (traceSwitch.Enabled)
						{
							Trace.TraceInformation("Import PatternElement: '{0}', {1} ndls x {2} rows",
								this.currentPatternElementData.MetaData.Name,
								this.currentPatternElementData.StateData.NrOfNeedles,
								this.currentPatternElementData.StateData.NrOfRows);
						}
						break;
					// Only descrtext sets the description; other child tags are skipped without a
					// parse-error report.
					case "description":
						foreach (XElement child in node_.Nodes())
						{
							switch (child.Name.ToString().ToLowerInvariant())
							{
								case "descrtext":
									this.currentPatternElementData.MetaData.Description = child.Value;
									break;
							}
						}
						break;

					default:
						this.DebugShowParseErr(node_);
						break;
				}
			}

			return ImportResultKind.Success;
		}
		#endregion
	}
}
