/*
 * Builds the imported pattern from sections of an M1 pattern XML document, each method walking the
 * child elements of one node and sending each tag to its handler. ReadPatternProperties creates
 * the pattern, either as a design state or as a technic state, and points currentStateData at it.
 * ReadRows then fills that state's rows in document order through the shared currentRow field.
 * ReadYcState collects per-row YC colour data into listImportedYcStateData. Unknown tags are
 * reported through DebugShowParseErr and skipped, so one unexpected element does not stop the
 * import.
 */
namespace Phx.Components.Business.Importers.M1Import
{
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData;
	using Phx.Components.Data.PatternData.CustomMeta;
	using Phx.Components.Data.PatternData.KnittingElements;
	using Phx.Components.Data.PatternData.Pattern;
	using Phx.Components.Data.PatternData.State;
	using Phx.Translation;
	using System;
	using System.Diagnostics;
	using System.Linq;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using System.Xml.Linq;

	/// <summary>
	///  A have class ImportSPF
	/// </summary>
	public partial class ImportSPF : IImportSPF
	{
		#region Methods (14)

		// Private Methods (14) 

		#region ReadPatternProperties

		/// <summary>
		/// Read global (pattern) properties
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		private ImportResultKind ReadPatternProperties(XElement node)
		{
			// -1 marks "tag not seen yet"; the config branch tests for it, so rowcount and
			// needlecount must come before config in document order.
			int tmpRowCount = -1;
			int tmpNeedleCount = -1;
			int tmpDesignMode = 0;
			bool tmpTwoParts = false;

			ImportResultKind iResult = ImportResultKind.Success;
			foreach (XElement child in node.Nodes())
			{
				string sName = child.Name.ToString().ToLowerInvariant();
				switch (sName)
				{
					case "keyscopelow":
						keyScopeLow = Convert.ToUInt16(child.Value);
						break;
					case "rowcount":
						if (!int.TryParse(child.Value, out tmpRowCount))
						{
							// A value that is present but not a number becomes 1 rather than -1,
							// so it counts as present and does not trigger RequiredTagMissing.
							tmpRowCount = 1;
							DebugShowParseErr(child, "InvalidValue");
						}
						break;
					case "needlecount":
						if (!int.TryParse(child.Value, out tmpNeedleCount))
						{
							tmpNeedleCount = 1;
							DebugShowParseErr(child, "InvalidValue");
						}
						break;
					case "twoparts":
						// The value goes through a byte first: "0" gives false and "1" or "2" give
						// true. Non-numeric text throws FormatException, and a number above 255
						// throws OverflowException.
						tmpTwoParts = Convert.ToBoolean(Convert.ToByte(child.Value));
						break;
					case "designmode":
						if (!int.TryParse(child.Value, out tmpDesignMode))
						{
							DebugShowParseErr(child, "InvalidValue");
						}
						break;
					case "config":
						// If neither count appeared before config, the document is taken to be
						// another kind of file rather than a broken one of this kind.
						if (tmpRowCount == -1 && tmpNeedleCount == -1)
						{
							return ImportResultKind.InvalidFileType;
						}
						if (tmpRowCount == -1)
						{
							Trace.TraceError("RequiredTagMissing: rowCount is not defined");
							return ImportResultKind.RequiredTagMissing;
						}
						if (tmpNeedleCount == -1)
						{
							Trace.TraceError("RequiredTagMissing: needleCount is not defined");
							return ImportResultKind.RequiredTagMissing;
						}
						// iResult changes only at the end of this branch, so this check stops a
						// later config element after an earlier one failed to read.
						if (iResult != ImportResultKind.Success)
						{
							return iResult;
						}
						// Design mode 1 always builds a plain design-state pattern. Any other mode
						// asks the user, and answering No falls back to the same design-state
						// path.
						bool enabled = tmpDesignMode != 1;
						if (enabled)
						{
							string text = "Import this M1Plus technic pattern into Create technic state ?";
							string caption = "Create Import";
							if (MessageBox.Show(text, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
							{
								enabled = false;
							}
						}
						if (!enabled)
						{
							// Here the design state is sized directly from the file, for example
							// 120 needles by 400 rows.
							this.patternCollection.CreateImportPattern(tmpNeedleCount, tmpRowCount);
							this.patternCollection.Orders.First().SinglePatterns[0].DesignState.MultiFabricPieceCount = (byte)(tmpTwoParts ? 2 : 1);
							this.patternCollection.Orders.First().SinglePatterns[0].IsCurrent = true;
							this.currentStateData = this.patternCollection.Orders.First().SinglePatterns.First().DesignState;
						}
						else
						{
							// For the technic path, the design state is only a 3x3 placeholder.
							// The real size goes to the technic state created below.
							this.patternCollection.CreateImportPattern(3, 3);
							var designState = this.patternCollection.Orders.First().SinglePatterns[0].DesignState;
							// Blank pattern (default)
							for (int r = 0; r < 3; r++)
							{
								// Every placeholder row gets JG actions on both beds and colour
								// key 31 on both sides. Each writeable copy is stored back with
								// Set, because the edits are made on the copies.
								var rowData = designState.GetRowByIndex(r);
								var nda = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
								var ndr = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
								var cidFront = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
								var cidRear = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
								nda.Fill(0, 3, NeedleActionId.JG);
								ndr.Fill(0, 3, NeedleActionId.JG);
								cidFront.Fill(0, 3, new Key16(31));
								cidRear.Fill(0, 3, new Key16(31));
								// set row number again - after create, some countings happend again.
								rowData.VisualRowNumber = r;
								rowData.Set(NeedleDataKind.ColorIndexFront, cidFront);
								rowData.Set(NeedleDataKind.ColorIndexRear, cidRear);
								rowData.Set(NeedleDataKind.NeedleActionFront, nda);
								rowData.Set(NeedleDataKind.NeedleActionRear, ndr);

							}
							this.patternCollection.Orders.First().SinglePatterns[0].DesignState.MultiFabricPieceCount = (byte)(tmpTwoParts ? 2 : 1);
							this.patternCollection.Orders.First().SinglePatterns[0].IsCurrent = true;
							// The technic state is created with the file's needle count and then
							// receives one AddRow per file row, so rowcount 400 adds 400 rows.
							patternCollection.Orders[0].SinglePatterns.First().CreateTechnicState(tmpNeedleCount);
							this.currentStateData = patternCollection.Orders[0].SinglePatterns.First().TechnicState;
							// initial Row with
							for (int rows = 0; rows < tmpRowCount; rows++)
							{
								currentStateData.AddRow();
							}
							if (patternCollection.Orders[0].SinglePatterns.First().TechnicState != null)
							{
								patternCollection.Orders[0].SinglePatterns.First().TechnicState.IsOutOfDate = false;
							}
						}
						// From here on currentStateData is whichever state was chosen above. Its
						// defaults (front Stitch, rear Float) are set before ReadConfigurationData
						// reads the config child into it.
						this.patternCollection.Orders.First().SinglePatterns[0].Name = this.patternCollection.MetaData.Name;
						this.currentStateData.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.Stitch;
						this.currentStateData.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.Float;
						iResult = ReadConfigurationData(child);
						break;
					case "onexonemode":
						// Any non-zero value selects OneXOne and zero selects Jacquard. A negative
						// number throws from Convert.ToUInt16.
						if (Convert.ToUInt16(child.Value) != 0)
						{
							this.patternCollection.Orders.First().SinglePatterns[0].KnittingTechnology = KnittingTechnology.OneXOne;
						}
						else
						{
							this.patternCollection.Orders.First().SinglePatterns[0].KnittingTechnology = KnittingTechnology.Jacquard;
						}
						break;
					case "kawmode":
						// Mismatches between kawmode and the current fabricType are only reported,
						// never corrected. Mode 0 is accepted silently only for FullyFashion, and
						// modes 1 and 2 only for Kw.
						int kawMode = Convert.ToUInt16(child.Value);
						if (kawMode == 0)
						{
							if (this.fabricType == FabricType.FullyFashion)
							{
								break;
							}
							DebugShowParseErr(child, "Error: 'Tag kawmode' is FullyFashion and patternCollection is KAW");
						}
						else if (kawMode == 1 || kawMode == 2)
						{
							if (this.fabricType != FabricType.Kw)
							{
								DebugShowParseErr(child, "Error: 'Tag kawmode' is KAW and patternCollection is FullyFashion");
							}
						}
						else
						{
							DebugShowParseErr(child, "InvalidValue");
						}
						break;
					case "kawallneedles":
						DebugShowParseErr(child, "Ignored");
						break;
					default:
						DebugShowParseErr(child, "Ignored");
						break;
				}
			}
			// Runs after the loop, so for Kw fabric OneXOne wins wherever an onexonemode tag
			// appeared.
			if (this.fabricType == FabricType.Kw)
			{
				this.patternCollection.Orders.First().SinglePatterns[0].KnittingTechnology = KnittingTechnology.OneXOne;
			}
			return iResult;
		}

		#endregion ReadPatternProperties

		#region ReadYcState

		/// <summary>
		/// Read YC state
		/// </summary>
		/// <param name="node"></param>
		private void ReadYcState(XElement node)
		{
			// Timing is measured every time but is only written out when traceSwitch is enabled.
			Stopwatch stopWatch = new Stopwatch();
			stopWatch.Start();
			// This index grows by one for each RowData element, so the n-th row entry in the
			// document is stored under key n-1.
			int iYcSignatureElement = 0; // cumulate the defined elements
			foreach (XElement child in node.Nodes())
			{
				string sName = child.Name.ToString();
				if (sName == "Properties")
				{
					int rowCount = -1;
					int needleCount = -1;

					foreach (XElement ds in child.Nodes())
					{
						switch (ds.Name.ToString())
						{
							case "RowCount":
								if (!int.TryParse(ds.Value, out rowCount))
								{
									rowCount = 1;
									DebugShowParseErr(ds, "InvalidValue");
								}
								break;
							case "NeedleCount":
								if (!int.TryParse(ds.Value, out needleCount))
								{
									needleCount = 1;
									DebugShowParseErr(ds, "InvalidValue");
								}
								break;
							default:
								DebugShowParseErr(ds, "Ignored");
								break;
						}
					}
					continue;
				}
				if (sName == "Rows")
				{
					foreach (XElement rd in child.Nodes())
					{
						string sName2 = rd.Name.ToString();

						// Names with a suffix, such as "RowData__3", are treated as RowData. The
						// name "RowData__" on its own is longer than "RowData", is not renamed,
						// and ends up ignored.
						if (sName2.Length > 9 && sName2.Substring(0, 9) == "RowData__")
						{
							sName2 = "RowData";
						}
						if (sName2 == "RowData")
						{
							ImportedYcStateData ycData = new ImportedYcStateData();
							foreach (XElement updository in rd.Nodes())
							{
								switch (updository.Name.ToString())
								{
									case "VisualRowNo":
									case "visualRow":
									case "VisualRow":
										// Three spellings of the row tag are accepted and all map
										// to the same field. Convert.ToInt32 throws on text that
										// is not a number.
										ycData.visualRow = Convert.ToInt32(updository.Value);
										break;
									case "YcColor":
										// The YC colours arrive as one base64 string that is
										// decoded into an array of Key16 values.
										ycData.aYcDefinitionColors = ArrayBase64.FromBase64<Key16>(updository.Value, false);
										break;
									case "srcVisualRow":
									case "SrcVisualRow":
										ycData.srcVisualRow = Convert.ToInt32(updository.Value);
										break;
									case "LutSrcVisualRowItem":
										break;
									default:
										DebugShowParseErr(updository, "Ignored");
										break;
								}
							}
							listImportedYcStateData[iYcSignatureElement] = ycData;
							iYcSignatureElement++;
						}
						else
						{
							DebugShowParseErr(rd, "Ignored");
						}
					}
					continue;
				}
				DebugShowParseErr(child, "Ignored");
			}
			stopWatch.Stop();
			if (traceSwitch.Enabled)
			{
				Trace.TraceInformation("ReadYcState: {0} ms", stopWatch.ElapsedMilliseconds);
			}
		}

		#endregion ReadYcState

		#region ReadRows

		/// <summary>
		/// Read Rows
		/// </summary>
		/// <param name="node"></param>
		private void ReadRows(XElement node)
		{
			Stopwatch stopWatch = new Stopwatch();
			stopWatch.Start();
			// Position counter that ties each RowData element to the row of currentStateData with
			// the same index, so the document's row order must match the state's row order.
			int iYcSignatureElement = 0; // cumulate the defined elements

			foreach (XElement child in node.Nodes())
			{
				string sName2 = child.Name.ToString();
				// Adjust name if SkipRow/RowData has extended names i.e. author tabs...
				if (sName2.Length > 9)
				{
					// A SkipRow__ element removes the last row of the current module's state, one
					// row per element. It does not advance the RowData index.
					if (sName2.Substring(0, 9) == "RowData__")
					{
						sName2 = "RowData";
					}
					else if (sName2.Substring(0, 9) == "SkipRow__")
					{
						//note We create a new blank row, while importing a YDK, so we need to SubStract the new row.
						currentModuleData.StateData.RemoveRows(currentModuleData.StateData.NrOfRows - 1, 1);
						continue;
					}
				}


				if (sName2 == "RowDataHeader")
				{
					ImportedYcStateData lYcStateParams = new ImportedYcStateData();

					foreach (XElement ds in child.Nodes())
					{
						if (ds.Name.ToString() == "KwColKnittingLayer")
						{
							// The decoded bytes are applied to columns by position: byte i sets
							// column i's knitting layer to 1 if non-zero and 0 if zero. Columns
							// that have no ColumnKwLayer data are left as they are.
							byte[] arBytes = ArrayBase64.FromBase64<byte>(ds.Value, false);
							for (int i = 0; i < arBytes.Length; i++)
							{
								var kwLayerRef = this.currentStateData.Columns[i].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer);
								var kwLayerWriteable = kwLayerRef == null ? null : kwLayerRef.GetWriteable();

								if (kwLayerWriteable != null)
								{
									kwLayerWriteable.SetKnittingLayer((KwLayer)(arBytes[i] != 0 ? (byte)1 : (byte)0));

									this.currentStateData.Columns[i].Set(ControlDataKind.ColumnKwLayer, kwLayerWriteable);
								}
							}
						}
						else
						{
							DebugShowParseErr(ds, "Ignored");
						}
					}
					continue;
				}
				if (sName2 == "RowData")
				{
					// currentRow is a field, and it is set before the needle and control readers
					// below are called for this element.
					currentRow = currentStateData.GetRowByIndex(iYcSignatureElement);
					foreach (XElement ds in child.Nodes())
					{
						string sName = ds.Name.ToString();
						if (sName == "NeedleData" || sName == "needleData")
						{
							ReadNeedleData(ds);
							continue;
						}
						if (sName == "ControlColumnData" || sName == "controlColumnData")
						{
							ReadPatternControlData(ds);
							continue;
						}
						if (sName == "MetaData")
						{
							foreach (XElement oldmd in ds.Nodes())
							{
								String oldMiName = oldmd.Name.ToString();
								// Each old metadata child is copied unchanged as a custom metadata
								// item under its own tag name.
								currentRow.MetaData.SetCustomMetaData(oldMiName, new CustomMetaDataItem() { Value = oldmd.Value });

								if (oldMiName == "ConnectionPointAtLeftSide" || oldMiName == "ConnectionPointAtRightSide")
								{
									// Connection-point items also mark the current module's
									// knitting-element metadata, but only if that module already
									// has an entry in the map.
									if (this.listImportedKnittingElementMetaData.ContainsKey(currentModuleData.Key.UnFlaggedKey))
									{
										this.listImportedKnittingElementMetaData[currentModuleData.Key.UnFlaggedKey].containsConnectionPoints = true;
									}

								}

							}
							continue;
						}
						if (sName == "Annotations")
						{
							foreach (XElement updository in ds.Elements())
							{
								if (updository.Name.ToString() == "Annotation")
								{
									int iColumnNo = -1;
									int iOffsetX = 0, iOffsetY = 0;
									int iCommentPinNo = -1;
									string commentValue = "";
									BitmapImage commentBitmap = null;
									foreach (XElement updoAttrib in updository.Elements())
									{
										string sNameA = updoAttrib.Name.ToString();
										switch( sNameA )
										{
											case "Column":
												iColumnNo = Convert.ToInt32(updoAttrib.Value);
												break;
											case "OffsetX":
												iOffsetX = Convert.ToInt32(updoAttrib.Value);
												break;
											case "OffsetY":
												iOffsetY = Convert.ToInt32(updoAttrib.Value);
												break;
											case "Pin":
												iCommentPinNo = Convert.ToInt32(updoAttrib.Value);
												break;
											case "Text":
												commentValue = updoAttrib.Value;
												break;
											case "Flags":
												break;
											case "AnnotationBitmap":
												// OnLoad caching makes EndInit read the whole
												// stream, so the bitmap stays usable after the using
												// block disposes the stream. Freeze makes the image
												// read-only, so any thread can read it.
												using (System.IO.MemoryStream memoryStream =
													new System.IO.MemoryStream(ArrayBase64.FromBase64<byte>(updoAttrib.Value, false)))
												{
													commentBitmap = new BitmapImage();
													commentBitmap.BeginInit();
													commentBitmap.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
													commentBitmap.CacheOption = BitmapCacheOption.OnLoad;
													commentBitmap.UriSource = null;
													commentBitmap.StreamSource = memoryStream;
													commentBitmap.EndInit();
													commentBitmap.Freeze();
												}
												break;
											default:
												DebugShowParseErr(updoAttrib, "Ignored");
												break;
										}
									}
									ICommentData newComment = currentStateData.CreateNewComment();
									// Pin numbers 1 to 4 take priority: they get a fixed colour
									// and a translated pin label, and any bitmap or text in the
									// same annotation is dropped. A bitmap comes next, and plain
									// text is used only when neither is present.
									if (iCommentPinNo == 1)	// pin 1
									{
										newComment.Color = new DataColor(255, 0xff, 0x00, 0x00);
										newComment.Text = TranslationManager.Translation["SymbolView_ContextMenu_AddCommentPin1"].ToString();
									}
									else if (iCommentPinNo == 2)	// pin 2
									{
										newComment.Color = new DataColor(255, 0x00, 0xb9, 0x00);
										newComment.Text = TranslationManager.Translation["SymbolView_ContextMenu_AddCommentPin2"].ToString();
									}
									else if (iCommentPinNo == 3)  // pin3
									{
										newComment.Color = new DataColor(255, 0x00, 0xaf, 0xff);
										newComment.Text = TranslationManager.Translation["SymbolView_ContextMenu_AddCommentPin3"].ToString();
									}
									else if (iCommentPinNo == 4)
									{
										newComment.Color = new DataColor(255, 0xff, 0xd1, 0x00);
										newComment.Text = TranslationManager.Translation["SymbolView_ContextMenu_AddCommentPin4"].ToString();
									}
									else if (commentBitmap != null)
									{
										newComment.ImageData = commentBitmap.ToByteArray();
									}
									else
									{
										newComment.Text = commentValue;
									}
									newComment.ColumnId = (uint)iColumnNo;
									newComment.RowId = currentRow.RowId;
									// Offsets outside the open range -4096 to 4096 are dropped and
									// the comment keeps its default. Y is stored negated, so
									// OffsetY 100 becomes -100.
									if (iOffsetX > -4096 && iOffsetX < 4096)
									{
										newComment.OffsetX = (short)iOffsetX;
									}
									if (iOffsetY > -4096 && iOffsetY < 4096)
									{
										newComment.OffsetY = (short)-iOffsetY;
									}
                                    // old default text has to moved to be in the middle of pin
                                    if ( newComment.ImageData == null )
                                    {
										// Worked example: X 10 and Y 100 without an image end as X
										// 15 and Y -129. With an image, Y ends as -164 and X stays
										// 10.
										newComment.OffsetY -= 29;
										newComment.OffsetX += 5;
									}
                                    else
                                        newComment.OffsetY -= 64;
                                    // note! this can be -1 if no column, in which case will throw: Value must be non-negative...
                                    currentStateData.AddComment(newComment, true);
								}
							}
							continue;
						}
						DebugShowParseErr(ds, "Ignored");
					}
					if (false /* other version: currentSection == Section.Ym */)
					{
						SortYcsInRow();
					}
					// The index moves on only after the whole RowData element has been read, so
					// the next RowData element goes to the next row.
					iYcSignatureElement++;
					continue;
				}
				DebugShowParseErr(child, "Ignored");
			}
			stopWatch.Stop();
			if (traceSwitch.Enabled)
			{
				Trace.TraceInformation("ReadRows: {0} ms", stopWatch.ElapsedMilliseconds);
			}
		}

		#endregion ReadRows

		#endregion Methods
	}
}
