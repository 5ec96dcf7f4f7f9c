using System;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.M1Import
{
	#region Write - Read file

	public partial class ImportSPF : IImportSPF
	{
		#region Members

		/// <summary>
		/// Post process the shape data after read from spf file
		/// </summary>
		internal void PostProcessShape()
		{
			// Dalranix ccmplus 1.10.22 P5
			// Complete partial missing color information for KW patterns
			bool isKwPattern = fabricType == FabricType.Kw;

			// Only the design state of the first single pattern is processed; other states are
			// returned unchanged.
			if (currentStateData != patternCollection.Orders[0].SinglePatterns.First().DesignState)
			{
				// Post process is only needed for designstate shape
				return;
			}
			// Without a form border colour table there is no direction to decide which side of a
			// form to clear, so nothing is changed.
			ITableRefFormBorderColor borderTable = patternCollection.Orders.FirstOrDefault()?.SinglePatterns.FirstOrDefault()?.TableFormBorderColor;
			if (borderTable == null)
				return;

			foreach (IRowData rw in currentStateData.Rows)
			{
				INeedleDataFormFlags formflags = rw.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
				if (formflags.Occurrences.Count() > 0)
				{
					INeedleDataFormBorderColorKey borderColors = rw.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey);
					INeedleDataFormBorderColorKeyRw borderColorsRw = rw.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
					int iLeftIndex = -1;
					int iRightIndex = -1;
					int iStandByLeftIndex = -1;

					//		assign a border color to form left/right needles which do not have a border color assigned.
					for (int i = 0; i < borderColors.Length; i++)
					{
						// A form that ended because the next needle started a different non-zero
						// colour begins at that needle, one step later than it was found.
						if (iStandByLeftIndex >= 0)
						{
							iLeftIndex = iStandByLeftIndex;
							iStandByLeftIndex = -1;
						}

						// A form begins at the first non-zero key while no form is open; the keys
						// within one form are expected to be equal.
						if ((borderColors[i].Key != 0) && (iLeftIndex < 0))
						{
							// Found begin of form
							iLeftIndex = i;
						}
						else if (((iLeftIndex >= 0) && (i > 0)))
						{
							// i > iLeftIndex
							// Search end of form
							if (borderColors[i].Key != borderColors[i - 1].Key)
							{
								// The form ends at the needle before the key change; a non-zero
								// key at i starts the next form at once, so adjacent forms need no
								// zero gap.
								iRightIndex = i - 1;
								if (borderColors[i].Key != 0)
								{
									iStandByLeftIndex = i;
								}
							}
							else if (i == (borderColors.Length - 1))
							{
								// A form that runs to the last needle is closed there, because no
								// key change follows it.
								iRightIndex = i;
							}
						}


						if ((iLeftIndex >= 0) && (iRightIndex >= 0))
						{
							// End of form found
							Key16 key = borderColors[iLeftIndex];
							// The offset keeps the outermost needle or needles of the form on the
							// far side untouched: one needle normally, two for KW patterns. For
							// example, a left form over needles 10..20 clears at most 10..19, or
							// 10..18 for KW.
							int iTableLSBOffset = isKwPattern ? 2 : 1;  // Dalranix ccmplus 1.10.22 P5

							// For the first row no needle is excluded when the form flags are not assigned
							if (rw.RowIndex == 0 && i >= 1 && i < borderColors.Length - 1    // value between 1 and (FormBordercolors.length-1)
							   && formflags[iLeftIndex] == 0 && formflags[iRightIndex] == 0    // form flags not assigned
							   && borderColors[i - 1].Key != 0                                 // keys at i-1 and i+1 are not zero
							   && borderColors[i + 1].Key != 0)
							{
								// In the first row, a form without form flags at either end that
								// lies between non-zero neighbours may be cleared over its whole
								// width.
								iTableLSBOffset = 0;
							}

							// The table entry of the form's first key decides the side: Left
							// clears from the left edge inward, Right from the right edge inward.
							if (borderTable[key].Direction == DirectionType.Left)
							{
								// clear left
								for (int j = iLeftIndex; j <= iRightIndex - iTableLSBOffset; ++j)
								{
									// Clearing stops at the first needle that has form flags, so
									// flagged needles and everything behind them keep their
									// colour.
									if (formflags[j] == 0)
									{
										if (borderColorsRw == null)
											borderColorsRw = rw.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
										borderColorsRw[j] = new Key16();
									}
									else
									{
										// no more to delete
										break;
									}
								}
							}
							else if (borderTable[key].Direction == DirectionType.Right)
							{
								// clear right
								for (int j = iRightIndex; j >= iLeftIndex + iTableLSBOffset; --j)
								{
									if (formflags[j] == 0)
									{
										if (borderColorsRw == null)
											borderColorsRw = rw.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
										borderColorsRw[j] = new Key16();
									}
									else
									{
										// no more to delete
										break;
									}
								}
							}

							// Writing back after each form is needed because later rows read their
							// own container; this row's readable copy is not refreshed while
							// scanning.
							if (borderColorsRw != null)
							{
								rw.Set(NeedleDataKind.FormBorderColorKey, borderColorsRw);
							}

							// Both ends are reset so the next form can be detected; a pending
							// start in iStandByLeftIndex survives this reset.
							iLeftIndex = -1;
							iRightIndex = -1;
						}

					}	// for (int i = 0; i < borderColors.Length; i++)			
				}
			}	// foreach (IRowData rw in currentStateData.Rows)

			//temporary just for KW Patterns (see Task 1506   Clearing of far left and far right needle in back-color block pattern) 
			if (isKwPattern)
			{
				// Second pass for KW only: restores a border colour on the needle beside a short
				// coloured run so the run covers at least the expected width.
				foreach (IRowData rw in currentStateData.Rows)
				{
					INeedleDataFormBorderColorKeyRw borderColorRw = null;
					INeedleDataFormBorderColorKey borderColor = rw.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey);

					// Starts at 2 because each test looks at needles i-2, i-1 and i.
					for (int i = 2; i < borderColor.Length; i++)
					{
						// Three cases: a single coloured needle between zeros, a run of one that
						// changes at i, and a run that ends at i with a different colour before
						// it.
						if (((borderColor[i].Key == 0) && (borderColor[i - 1].Key != 0) && (borderColor[i - 2].Key == 0))        // possibilty 1: single missing color 
							|| ((borderColor[i].Key != borderColor[i - 1].Key) && (borderColor[i - 1].Key != 0) && (borderColor[i - 2].Key == 0)) // possibilty 2: already last pixel 
							|| ((borderColor[i].Key == 0) && (borderColor[i - 1].Key != 0) && (borderColor[i - 2].Key != borderColor[i - 1].Key))) // possibilty 3: already last two pixel
						{
							if (borderColorRw == null)
								borderColorRw = borderColor.GetWriteable();

							Key16 key = borderColor[i - 1];
							// Keys missing from the table are left alone; the direction is unknown
							// for them.
							if (borderTable.ContainsKey(key))
							{
								if (borderTable[key].Direction == DirectionType.Left)
								{
									// For a left form the colour is extended one needle to the
									// left, for a right form one needle to the right.
									borderColorRw[i - 2] = borderColor[i - 1];
								}
								if (borderTable[key].Direction == DirectionType.Right)
								{
									borderColorRw[i] = borderColor[i - 1];
								}
							}
						}
					}

					if (borderColorRw != null)
					{
						rw.Set(NeedleDataKind.FormBorderColorKey, borderColorRw);
					}

				}	// foreach (IRowData rw in currentStateData.Rows)
			}

			// Dalranix ccmplus 1.10.22
			// Complete partial missing module information for KW patterns
			if (isKwPattern)
			{
				// KW only: yarn carrier module data written on a row of one layer is moved to the
				// last earlier row of the other layer.
				IModuleCollection modules = currentStateData.FindModulesDataPresenter();

				// Dalranix ccmplus 1.10.22
				// Fill KnittingLayer Values to avoid not set values 
				KwLayer[] knittingLayers = new KwLayer[currentStateData.Columns.Count];
				for (int i = 0; i < currentStateData.Columns.Count; ++i)
				{
					// The layer of each column is cached once; columns without a layer get 255 so
					// they never match a row layer.
					KwLayer? knittingLayer = currentStateData.Columns[i].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (knittingLayer != null)
					{
						knittingLayers[i] = knittingLayer.Value;
					}
					else
					{
						knittingLayers[i] = (KwLayer)255;		// invalid
					}
				}

				// These hold the most recent row seen for each layer; they are updated only after
				// the current row is handled, so the row is never paired with itself.
				IRowData rowLayerS = null;
				IRowData rowLayerZ = null;      // may be T, but in KW there is only S and T
				IRowData rowToAdapt = null;

				for (int i = 0; i < currentStateData.Rows.Count; ++i)
				{
					IRowData row = currentStateData.Rows[i];

					KwLayer? knittingLayer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;

					if (knittingLayer != null)
					{
						switch (knittingLayer.Value)
						{
							// other version: case KwLayer.S:
								// other version: // An S row hands its module data to the last Z row and vice versa;
								// other version: // before any opposite row is seen, rowToAdapt stays null and
								// other version: // nothing moves.
								// other version: rowToAdapt = rowLayerZ;
								// other version: break;
							// other version: case KwLayer.Z:
								// other version: rowToAdapt = rowLayerS;
								// other version: break;
						}

						INeedleDataFormModuleKey needleDataFormModuleKey = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey);

						// Rows with at most one module key occurrence are skipped.
						if (needleDataFormModuleKey.Occurrences.Count() > 1
							&& rowToAdapt != null)
						{
							INeedleDataFormModuleKeyRw formModuleKeyToAdapt = null;
							INeedleDataFormFlagsRw formFlagsToAdapt = null;

							INeedleDataFormModuleKeyRw formModuleKeyActual = null;
							INeedleDataFormFlagsRw formFlagsActual = null;

							for (int j = 0; j < currentStateData.Columns.Count; ++j)
							{
								// Check if module column is filled 
								// on opposite layers
								if (needleDataFormModuleKey[j].Key != 0
									&& knittingLayer.Value != knittingLayers[j]
									&& knittingLayer.Value != (KwLayer)255
									&& knittingLayers[j] != (KwLayer)255)
								{
									// Check if it is a yarn carrier module
									IModuleData module = modules.GetModuleRegionHost(needleDataFormModuleKey[j].UnFlaggedKey).Module;
									// Only yarn carrier modules are moved; other module types on
									// the opposite layer stay in place.
									if (module != null
										&& false /* other version: module.ModuleType == ModuleTypes.YarnCarrierModule */)
									{
										// First found for this row
										if (formModuleKeyToAdapt == null)
										{
											// Both row are changed, we need writeable containers for both, create them 
											formModuleKeyToAdapt = rowToAdapt.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
											// Writeable copies of both rows are taken once, on the
											// first column moved, and shared by all further
											// columns of the row.
											formFlagsToAdapt = rowToAdapt.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

											formModuleKeyActual = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
											formFlagsActual = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
										}

										if (formModuleKeyToAdapt != null
											&& formFlagsToAdapt != null
											&& formFlagsActual != null
											&& formModuleKeyActual != null)
										{
											// Move module information to opposite layer
											formModuleKeyToAdapt[j] = formModuleKeyActual[j];
											formFlagsToAdapt[j] = formFlagsActual[j];

											// Delete module information on actual row
											formFlagsActual[j] = 0;
											// The key and flags are cleared on the source row
											// after copying, so each module column ends up on
											// exactly one layer.
											formModuleKeyActual[j] = new();

										}
									}
								}
							}

							// Delete has changed, assign changes data to row
							if (rowToAdapt != null
								&& formModuleKeyToAdapt != null
								&& formFlagsToAdapt != null
								&& formFlagsActual != null
								&& formModuleKeyActual != null)
							{
								// Both rows are written back together so the moved data is never
								// present on both rows or neither.
								rowToAdapt.Set(NeedleDataKind.FormModuleKey, formModuleKeyToAdapt);
								rowToAdapt.Set(NeedleDataKind.FormFlags, formFlagsToAdapt);

								row.Set(NeedleDataKind.FormModuleKey, formModuleKeyActual);
								row.Set(NeedleDataKind.FormFlags, formFlagsActual);
							}
						}

						if (knittingLayer != null)
						{
							switch (knittingLayer.Value)
							{
								// other version: case KwLayer.S:
									// other version: rowLayerS = row;
									// other version: break;
								// other version: case KwLayer.Z: // T just for WMS
									// other version: rowLayerZ = row;
									// other version: break;
							}
						}
					}
				}
			}

			// Files older than version 360001 can carry block layer flags whose border colour is
			// set on one side of a form only; this pass completes them.
			if (spfm1FileVersion < 360001)
			{
				// special format conversion for CCM_21_P1
				// In the first version of P1 (and before) some formflag layers of KW-KIT patterns are faulty.
				// The formflags colors for some lines are only on one side of a formular resulting in a KW-KIT knitting process starting on the other side.
				// This fix is needed to complete the missing parameters in those lines.
				foreach (IRowData rw in currentStateData.Rows)
				{
					INeedleDataFormFlags formFlags = rw.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
					IControlDataKwLayer kwLayer = rw.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);

					if (formFlags.Contains(FormFlags.BlockLayerRight) || formFlags.Contains(FormFlags.BlockLayerLeft))
					{
						INeedleDataFormBorderColorKeyRw borderColorRw = rw.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
						INeedleDataFormBorderColorKey borderColor = null;
						INeedleDataFormBorderColorKey nextBorderColor = null;
						IRowData rowWithFlags;
						IControlDataKwLayer kwLayerWithFlags;
						// Searches back for the nearest row on the same knitting layer; rows of
						// the other layer are skipped.
						for (int i = rw.RowIndex - 1; i >= 0 && borderColor == null; i--)
						{
							rowWithFlags = currentStateData.GetRowByIndex(i);
							kwLayerWithFlags = rowWithFlags.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);

							// Valid previous row found on the same knitting layer
							if (kwLayerWithFlags != null && kwLayerWithFlags.KnittingLayer == kwLayer.KnittingLayer)
							{
								borderColor = rowWithFlags.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey);
							}
						}
						// The bound is inclusive, so it may reach NrOfRows; GetRowByIndex is
						// relied on for that index.
						for (int i = rw.RowIndex + 1; i <= currentStateData.NrOfRows && nextBorderColor == null; i++)
						{
							rowWithFlags = currentStateData.GetRowByIndex(i);
							kwLayerWithFlags = rowWithFlags.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);

							// Valid next row found on the same knitting layer
							if (kwLayerWithFlags != null && kwLayerWithFlags.KnittingLayer == kwLayer.KnittingLayer)
							{
								nextBorderColor = rowWithFlags.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey);
							}
						}

						// Left block flags take the color of the previous row, right block flags the color of the next row
						for (int i = 0; i < formFlags.Length; i++)
						{
							// A needle is filled only when it has no colour yet and the neighbour
							// row has one, so existing colours are never overwritten.
							if (borderColor != null && formFlags[i].HasFlag(FormFlags.BlockLayerLeft) && borderColorRw[i].Key == 0 && borderColor[i].Key != 0) // left
							{
								borderColorRw[i] = borderColor[i];
							}
							if (nextBorderColor != null && formFlags[i].HasFlag(FormFlags.BlockLayerRight) && borderColorRw[i].Key == 0 && nextBorderColor[i].Key != 0) // right
							{
								borderColorRw[i] = nextBorderColor[i];
							}

						}
						rw.Set(NeedleDataKind.FormBorderColorKey, borderColorRw);
					}
				}
			}
		}

		/// <summary>
		/// read machine identifiers, head device names, head device types, driver boards, tachos
		/// </summary>
		/// <returns></returns>
		private ImportResultKind ReadConfigurationData(XElement node)
		{
			// Both results start as errors, so a missing tecconfig or mcconfig section makes the
			// whole read fail.
			ImportResultKind tecResult = ImportResultKind.UnspecifiedError;
			ImportResultKind mcResult = ImportResultKind.UnspecifiedError;

			try
			{
				foreach (XElement element in node.Nodes())
				{
					//inner nodes of mcconfig
					switch (element.Name.ToString().ToLowerInvariant())
					{
						case "tecconfig":
							tecResult = ReadTechnicConfiguration(element);
							break;

						case "mcconfig":
							mcResult = ReadMachineConfiguration(element);
							if (mcResult != ImportResultKind.Success)
							{
								// A failed machine configuration stops reading at once; templates
								// and multi-piece settings need a valid machine.
								return mcResult;
							}
							DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(patternCollection);
							DependencyInjectionFactory.GetInstance<IMachineDataDependencies>().UpdateConfigurationMultiPieceKnitting(patternCollection.PatternProject, true);
							break;

						case "defaultcontroldata":
							//DesignState is not known here now
							break;

						default:
							DebugShowParseErr(element, "Ignored");
							break;
					}
				}

			}
			catch (Exception e)
			{
				// Exceptions are only traced; the results still at error make the method report
				// failure.
				if (traceSwitch.Enabled)
				{
					Trace.TraceError(e.ToString());
				}
			}
			// must be last because needs opmode to be set
			DependencyInjectionFactory.GetInstance<IMachineDataDependencies>().UpdateYcTableMachineDependentData(patternCollection.PatternProject, false);

			// Success needs both the technical and the machine configuration to have been read
			// successfully.
			if ((tecResult != ImportResultKind.Success) || (mcResult != ImportResultKind.Success))
			{
				return ImportResultKind.UnspecifiedError;
			}
			else
			{
				return ImportResultKind.Success;
			}
		}

		/// <summary>
		/// read one row of configuration data
		/// </summary>
		/// <param name="node"></param>
		/// <param name="yc">struct to write data into</param>
		/// <param name="swingDataRead">set when swing data was read</param>
		/// <returns>is the row relevant or faulty (should be ignored)?</returns>
		private bool ReadYcElement(XElement node, IControlDataYcRw yc, out bool swingDataRead)
		{
			swingDataRead = false;
			// A carrier row counts as relevant only if at least one of index, home positions,
			// clamp, border position, swing or reverse was read.
			bool isDefaultYCRelevant = false;

			foreach (XElement element in node.Nodes())
			{
				var name = element.Name.ToString().ToLowerInvariant();
				switch (name)
				{
					case "index":
						yc.YcColorKey = Key16.Parse(element.Value);
						yc.UsedDesignColorKey = yc.YcColorKey;
						isDefaultYCRelevant = true;
						break;

					case "lefthomepos":
						// Home positions that do not fit a byte are skipped and leave the row's
						// relevance unchanged.
						if (!byte.TryParse(element.Value, out byte lefthome))
						{
							break;
						}
						yc.HomePosLeft = lefthome;
						isDefaultYCRelevant = true;
						break;

					case "righthomepos":
						if (!byte.TryParse(element.Value, out byte righthome))
						{
							break;
						}
						yc.HomePosRight = righthome;
						isDefaultYCRelevant = true;
						break;

					case "clamp":
						yc.Clamp =
							(ClampInstruction)Enum.Parse(typeof(ClampInstruction), element.Value);
						isDefaultYCRelevant = true;
						break;

					case "clamprowoffset":
						yc.ClampOffsetRow = Convert.ToByte(element.Value);
						break;

					case "leftcolorposneedle":
						yc.ColorPosLeftNeedle = Convert.ToUInt16(element.Value);
						break;

					case "rightcolorposneedle":
						yc.ColorPosRightNeedle = Convert.ToUInt16(element.Value);
						break;

					case "leftcorrectiondezinic":
						yc.CorrectionLeftDeziNic = Convert.ToInt16(element.Value);
						break;

					case "rightcorrectiondezinic":
						yc.CorrectionRightDeziNic = Convert.ToInt16(element.Value);
						break;

					case "leftovercorrectiondezinic":
						yc.OffsetPosLeftDeziNic = Convert.ToInt16(element.Value);
						break;

					case "rightovercorrectiondezinic":
						yc.OffsetPosRightDeziNic = Convert.ToInt16(element.Value);
						break;

					case "borderpos":  // M1 1 = Right, M1 2 = Left
						ushort a = Convert.ToUInt16(element.Value);
						// Only 1 means Right; every other value, including 0, maps to Left.
						yc.BorderPos = a == 1 ? IControlDataEnums.YCBorderPos.Right : IControlDataEnums.YCBorderPos.Left;
						isDefaultYCRelevant = true;
						break;

					case "borderposneedleoffset":
						yc.BorderPosOffsetNeedle = Convert.ToUInt16(element.Value);
						break;

					case "swing":
						ushort swing = Convert.ToUInt16(element.Value);
						yc.IsSwing = swing == 1 ? true : false;
						isDefaultYCRelevant = true;
						swingDataRead = true;
						break;

					case "revers":
						// The value is read as a byte first, so "0" gives false and any other
						// number gives true.
						yc.IsReverseRun = Convert.ToBoolean(Convert.ToByte(element.Value));
						isDefaultYCRelevant = true;
						break;

					case "ydoptleft":
						yc.YdOptimizeLeftDeziNic = Convert.ToInt16(element.Value);
						break;

					case "ydoptright":
						yc.YdOptimizeRightDeziNic = Convert.ToInt16(element.Value);
						break;

					default:
						DebugShowParseErr(element, "Ignored");
						break;
				}
			}

			return isDefaultYCRelevant;
		}
		#endregion
	}
}
#endregion
