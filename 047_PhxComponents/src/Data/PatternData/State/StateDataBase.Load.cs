/*
 * Reads a pattern state from an XML node in one of four file-format versions, then offers helpers
 * that add rows and needles and create rows and columns that are not yet attached. Load picks a
 * branch by the node's version. Each branch parses the attributes, sizes the row and column
 * storage with CreateStateData, fills rows, columns, comments, defaults and evidence messages from
 * child elements, and then rebuilds the id lookups and next-id counters. CreateStateData has to
 * run before the child loop, because the loop writes into the rows and columns slots it allocates.
 * The rows list, rowsById and nextRowId are shared by Load, AddRow and the id helpers.
 */
using System.Threading.Tasks;
using System.Xml.Linq;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Represents the base class of a pattern.
/// </summary>
internal abstract partial class StateDataBase : IStateDataBase, IFilter<IRowData>
{
	/// <inheritdoc />
	public virtual bool Load(YElement node)
	{
		// Resets a static value on ControlDataRackingRearValue to zero at the start of every load,
		// so a value left by an earlier load does not carry into this one.
		ControlDataRackingRearValue.CurrentRackingForOldFS = 0;
		// Prüft Objektversion
		int version = node.VersionAttribute();
		// Every branch returns false as soon as something fails. Fields and collections that were
		// already assigned keep their loaded values, because nothing is rolled back here.
		switch (version)
		{
			// VersionAttribute yields -1 for an unusable version. This is reported as a wrong
			// node, unlike an unknown positive version, which is reported as an invalid value.
			case -1:
				// -1 unzulässige Version
				FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), ErrorType.WrongNode, true);
				return false;
			case 1:
				// Version 1
			{
				// Both counts start at 0, so if the attribute is missing the load fails at the
				// zero checks further down.
				int numberOfNeedles = 0;
				int numberOfRows = 0;

				// Prüft Attribute
				for (System.Xml.Linq.XmlKind attribNameTmp = node.AttribIteratorXmlKindFirst(); attribNameTmp != XmlKind._KNOTTECH_NIL; attribNameTmp = node.AttribIteratorXmlKindNext())
				{
					switch (attribNameTmp)
					{
						// The version was already read through VersionAttribute above, so the
						// attribute is skipped here.
						case XmlKind.VERSION:
							break;
						case XmlKind.NR_OF_NEEDLES:
							// AttribIteratorValue parses the attribute the iterator is currently
							// on. A value that cannot be parsed is reported with the fatal flag
							// set and stops the load.
							if (!node.AttribIteratorValue(out numberOfNeedles))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, true);
								return false;
							}
							break;
						case XmlKind.NR_OF_ROWS:
							if (!node.AttribIteratorValue(out numberOfRows))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, true);
								return false;
							}
							break;
						case XmlKind.WATERMARK:
							// The watermark is written straight into the field, not into a local
							// variable.
							if (!node.AttribIteratorValue(out watermark))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, true);
								return false;
							}
							break;
						default:
							// An unknown attribute only adds a warning, and parsing goes on.
							FileReportWriter.AddWarning(node.Name.LocalName, attribNameTmp, WarningType.ValueIgnored);
							break;
					}
				}

				// A zero count fails the load without adding anything to the file report. Only
				// exactly zero is rejected by this check.
				if (numberOfNeedles == 0)
				{
					return false;
				}

				if (numberOfRows == 0)
				{
					return false;
				}

				// Alloziert Zeilen und Spalten-Arrays
				CreateStateData(numberOfNeedles, numberOfRows);

				// These indexes point to the next slot to fill in rows and columns.
				// firstModuleRegion lets only the first MODULE_REGION element clear the existing
				// regions.
				int rowIndex = 0;
				int columnIndex = 0;
				bool firstModuleRegion = true;

				// Lädt Kind-Elemente
				for (System.Xml.Linq.XmlKind xmlKindTmp = node.ElementIteratorXmlKindFirst(out YElement memberElement);
				     xmlKindTmp != XmlKind._KNOTTECH_NIL;
				     xmlKindTmp = node.ElementIteratorXmlKindNext(memberElement))
				{
					switch (xmlKindTmp)
					{
						case XmlKind.MetaData:
							// Only version 1 loads MetaData. Versions 2 to 4 skip the element.
							if (!metaData.Load(memberElement))
							{
								return false;
							}

							break;
						case XmlKind.COMMENT:
							// 1.Comment in der Rapportdatei einlesen
							var comment = new CommentData();
							if (!comment.Load(memberElement))
							{
								return false;
							}
							// ParentState is set only after the comment has loaded, so a comment
							// that fails to load is never linked or added.
							comment.ParentState = this;
							comments.Add(comment);
							break;
						case XmlKind.MemberDefaultControls:
							if (!defaultControlDataOfState.Load(memberElement))
							{
								return false;
							}

							break;
						case XmlKind.MemberDefaultNeedle:
							if (!defaultNeedleData.Load(memberElement))
							{
								return false;
							}

							break;
						case XmlKind.ROW:
							// Versions 1 and 2 have one ROW element per row, filled in file order.
							// More ROW elements than NR_OF_ROWS are reported and fail the load.
							if (rowIndex >= rows.Count)
							{
								FileReportWriter.AddError(node.Name.LocalName, memberElement.Name.LocalName, ErrorType.InvalidValue, true);
								return false;
							}
							if (!rows[rowIndex++].Load(memberElement))
							{
								return false;
							}

							break;
						case XmlKind.COLUMN:
							// Each COLUMN element fills the next column slot in file order.
							if (!columns[columnIndex++].Load(memberElement))
							{
								return false;
							}

							break;
						case XmlKind.MODULE_REGION:
						{
							// The lookup and nextRowId are rebuilt on each MODULE_REGION element
							// from the rows loaded so far. ToDictionary throws on a duplicate
							// RowId, and this branch does not catch that. Example: row ids 1, 2
							// and 5 give nextRowId 6.
							rowsById = rows.ToDictionary(row => row.RowId);
							nextRowId = rows.Select(row => row.RowId).Max() + 1;

							// Only a ModuleStateData keeps regions. For any other state,
							// MODULE_REGION elements are passed over without a warning.
							if (this is ModuleStateData moduleStateData)
							{
								// The first region element clears the regions already present, and
								// later ones add to the collection. As a result, the file replaces
								// the regions instead of appending to them.
								if (firstModuleRegion)
								{
									firstModuleRegion = false;
									moduleStateData.ClearRegions();
								}

								var moduleRegion = new ModuleRegionData(moduleStateData);
								if (!moduleRegion.Load(memberElement))
								{
									return false;
								}

								moduleStateData.AddRegionToCollection(moduleRegion);
							}
							break;
						}
					}
				}

				// A failure in rebuilding the id dictionaries fails the whole load.
				if (!UpdateIdDictionaries())
				{
					return false;
				}

				// This runs only after every child element has loaded.
				ResetChanges();

				// Version 1 calls UpdateUsedInformation unconditionally. Versions 2 to 4 call it
				// only when the stitch-length table has entries.
				UpdateUsedInformation();
				break;
			}
			case 2:
				// Version 2
			{
				// Version 2 adds the stitch density, inch flag, fabric piece count and id
				// attributes to the set used by version 1.
				int numberOfNeedles = 0;
				int numberOfRows = 0;

				// Prüft Attribute
				for (System.Xml.Linq.XmlKind attribNameTmp = node.AttribIteratorXmlKindFirst(); attribNameTmp != XmlKind._KNOTTECH_NIL; attribNameTmp = node.AttribIteratorXmlKindNext())
				{
					switch (attribNameTmp)
					{
						case XmlKind.VERSION:
							break;
						case XmlKind.NR_OF_NEEDLES:
							if (!node.AttribIteratorValue(out numberOfNeedles))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, true);
								return false;
							}
							break;
						case XmlKind.NR_OF_ROWS:
							if (!node.AttribIteratorValue(out numberOfRows))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, true);
								return false;
							}
							break;
						case XmlKind.WATERMARK:
							if (!node.AttribIteratorValue(out watermark))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, true);
								return false;
							}
							break;
						case XmlKind.STITCH_DENSITY_NEEDLES:
							// A failure here is reported with the fatal flag off, and the load
							// continues. Because an out argument is always assigned by the callee,
							// the field still takes whatever value the call set.
							if (!node.AttribIteratorValue(out stitchDensityNeedles))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						case XmlKind.STITCH_DENSITY_ROWS:
							if (!node.AttribIteratorValue(out stitchDensityRows))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						case XmlKind.IS_STITCH_DENSITY_IN_INCH:
							if (!node.AttribIteratorValue(out isStitchDensityInInch))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						case XmlKind.MULTI_FABRIC_PIECE_COUNT:
							// The file stores a bool, which is turned into a count: true gives 2
							// and false gives 1. On failure, continue moves to the next attribute
							// and leaves the count unchanged.
							if (!node.AttribIteratorValue(out bool twoFabric))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
								continue;
							}
							multiFabricPieceCount = twoFabric ? 2 : 1;
							break;
						case XmlKind.ID:
							// The id needs both a readable string and a successful Guid.TryParse.
							// Either failure is non-fatal, but TryParse still writes to id through
							// its out argument.
							if (!(node.AttribIteratorValue(out string guidTmp) && Guid.TryParse(guidTmp, out id)))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						default:
							FileReportWriter.AddWarning(node.Name.LocalName, attribNameTmp, WarningType.ValueIgnored);
							break;
					}
				}

				if (numberOfNeedles == 0)
				{
					return false;
				}

				if (numberOfRows == 0)
				{
					return false;
				}

				// Alloziert Zeilen und Spalten-Arrays
				CreateStateData(numberOfNeedles, numberOfRows);

				// Lädt Kind-Elemente
				int rowIndex = 0;
				int columnIndex = 0;
				// Evidence messages are cleared before the child loop, so loading the same state
				// again does not pile up old messages.
				evidenceMessages.Clear();

				for (System.Xml.Linq.XmlKind xmlKindTmp =
					     node.ElementIteratorXmlKindFirst(out YElement memberElement);
				     xmlKindTmp != XmlKind._KNOTTECH_NIL;
				     xmlKindTmp = node.ElementIteratorXmlKindNext(memberElement))
				{
					switch (xmlKindTmp)
					{
						// From version 2 on, MetaData elements are read past without being loaded.
						case XmlKind.MetaData:
							break;
						case XmlKind.COMMENT:
							// 2. Comment in der Rapportdatei einlesen
							var comment = new CommentData();
							if (!comment.Load(memberElement))
							{
								return false;
							}
							comment.ParentState = this;
							comments.Add(comment);
							break;
						case XmlKind.MemberDefaultControls:
							if (!defaultControlDataOfState.Load(memberElement))
							{
								return false;
							}
							break;
						case XmlKind.MemberDefaultNeedle:
							if (!defaultNeedleData.Load(memberElement))
							{
								return false;
							}
							break;
						case XmlKind.ROW:
							// This is the same guard as in version 1: a ROW element beyond the
							// allocated row count is reported and fails the load.
							if (rowIndex >= rows.Count)
							{
								FileReportWriter.AddError(node.Name.LocalName, memberElement.Name.LocalName, ErrorType.InvalidValue, true);
								return false;
							}
							if (!rows[rowIndex++].Load(memberElement))
							{
								return false;
							}
							break;
						case XmlKind.COLUMN:
							if (!columns[columnIndex++].Load(memberElement))
							{
								return false;
							}
							break;
						case XmlKind.ColorsAndSettingsForRasterViews:
							if (!colorsAndSettingsForRasterViews.Load(memberElement))
							{
								return false;
							}
							break;
						case XmlKind.EvidenceMessage:
							var message = new EvidenceMessageData {StateData = this};
							if (!message.Load(memberElement))
							{
								return false;
							}
							evidenceMessages.Add(message);
							break;
						default:
							// Unlike version 1, which has no default case, versions 2 to 4 warn
							// about unknown child elements.
							FileReportWriter.AddWarning(node.Name.LocalName, memberElement.Name.LocalName, WarningType.ValueIgnored);
							break;
					}
				}

				// ToDictionary throws on a duplicate RowId. Here the exception is caught and the
				// load fails with no entry in the file report.
				try
				{
					rowsById = rows.ToDictionary(row => row.RowId);
				}
				catch
				{
					return false;
				}

				// The next ids are one more than the highest loaded id. Example: row ids 3, 7 and
				// 4 give nextRowId 8.
				nextRowId = rows.Select(row => row.RowId).Max() + 1;
				nextColumnId = columns.Select(col => col.ColumnId).Max() + 1;

				ResetChanges();

				// This pass casts every TableYpi item to TableItemRefYpi, so an item of another
				// type throws. For each row with a non-default Ypi whose key points to an item
				// flagged IsItemOldQFromOlderVersion, a writeable copy is taken and set back on
				// the row unchanged.
				if(PatternProject.TableYpi.Any(ypi => ((TableItemRefYpi)ypi).IsItemOldQFromOlderVersion))
				{
					foreach(var row in rows)
					{
						if(!row.IsDefault(ControlDataKind.Ypi))
						{
							var ypi = row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi);
							// A row whose Ypi key is null has nothing to look up, so it is
							// skipped.
							if (ypi.Key != null)
							{
								var itemFromKey = this.PatternProject.TableYpi[ypi.Key.Value];
								if(itemFromKey is TableItemRefYpi itemRef && itemRef.IsItemOldQFromOlderVersion)
								{
									var newY = ypi.GetWriteable();
									// other version: newY.SetYpiInstruction(YpiInstructionKind.OPERATE); (no such Ypi instruction here)
									row.Set(ControlDataKind.Ypi, newY);
								}
							}
						}
					}
				}

				// UpdateUsedInformation runs only when the project's stitch-length table is not
				// empty.
				if (this.PatternProject.TableStitchLength.Count > 0)
				{
					UpdateUsedInformation();
				}

				break;
			}
			case 3:
				// Version 3
			{
				// Version 3 reads the same attributes as version 2. Its ROW element, however, is a
				// container whose child elements are the individual rows.
				int numberOfNeedles = 0;
				int numberOfRows = 0;

				// Prüft Attribute
				for (System.Xml.Linq.XmlKind attribNameTmp = node.AttribIteratorXmlKindFirst(); attribNameTmp != XmlKind._KNOTTECH_NIL; attribNameTmp = node.AttribIteratorXmlKindNext())
				{
					switch (attribNameTmp)
					{
						case XmlKind.VERSION:
							break;
						case XmlKind.NR_OF_NEEDLES:
							if (!node.AttribIteratorValue(out numberOfNeedles))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, true);
								return false;
							}
							break;
						case XmlKind.NR_OF_ROWS:
							if (!node.AttribIteratorValue(out numberOfRows))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, true);
								return false;
							}
							break;
						case XmlKind.WATERMARK:
							if (!node.AttribIteratorValue(out watermark))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, true);
								return false;
							}
							break;
						case XmlKind.STITCH_DENSITY_NEEDLES:
							if (!node.AttribIteratorValue(out stitchDensityNeedles))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						case XmlKind.STITCH_DENSITY_ROWS:
							if (!node.AttribIteratorValue(out stitchDensityRows))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						case XmlKind.IS_STITCH_DENSITY_IN_INCH:
							if (!node.AttribIteratorValue(out isStitchDensityInInch))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						case XmlKind.MULTI_FABRIC_PIECE_COUNT:
							if (!node.AttribIteratorValue(out bool twoFabric))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
								continue;
							}
							multiFabricPieceCount = twoFabric ? 2 : 1;
							break;
						case XmlKind.ID:
							if (!(node.AttribIteratorValue(out string guidTmp) && Guid.TryParse(guidTmp, out id)))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						default:
							FileReportWriter.AddWarning(node.Name.LocalName, attribNameTmp, WarningType.ValueIgnored);
							break;
					}
				}

				if (numberOfNeedles == 0)
				{
					return false;
				}

				if (numberOfRows == 0)
				{
					return false;
				}

				// Alloziert Zeilen und Spalten-Arrays
				CreateStateData(numberOfNeedles, numberOfRows);

				// Lädt Kind-Elemente
				int columnIndex = 0;
				evidenceMessages.Clear();

				for (System.Xml.Linq.XmlKind xmlKindTmp =
					     node.ElementIteratorXmlKindFirst(out YElement memberElement);
				     xmlKindTmp != XmlKind._KNOTTECH_NIL;
				     xmlKindTmp = node.ElementIteratorXmlKindNext(memberElement))
				{
					switch (xmlKindTmp)
					{
						case XmlKind.MetaData:
							break;
						case XmlKind.COMMENT:
							// 2. Comment in der Rapportdatei einlesen
							var comment = new CommentData();
							if (!comment.Load(memberElement))
							{
								return false;
							}
							comment.ParentState = this;
							comments.Add(comment);
							break;
						case XmlKind.MemberDefaultControls:
							if (!defaultControlDataOfState.Load(memberElement))
							{
								return false;
							}
							break;
						case XmlKind.MemberDefaultNeedle:
							if (!defaultNeedleData.Load(memberElement))
							{
								return false;
							}

							break;
						case XmlKind.ROW:
						{
							// The children are put into an array so that Parallel.For can index
							// them. The length check guarantees a rows slot for every index.
							// Example: 10 allocated rows and 12 child nodes are reported and fail
							// the load.
							var rowNodes = memberElement.Elements().ToArray();
							if (rowNodes.Length > rows.Count)
							{
								FileReportWriter.AddError(node.Name.LocalName, memberElement.Name.LocalName, ErrorType.InvalidValue, true);
								return false;
							}
							// Child i is loaded into rows[i] on worker threads. Row order
							// therefore follows element order even though the rows load at the
							// same time. Each ROW container starts filling again at rows[0].
							var result = Parallel.For(0, rowNodes.Length,

								(i, state) =>
								{
									var rowNode = rowNodes[i];
									if (!rows[i].Load(rowNode))
									{
										// Break stops iterations with higher indexes from
										// starting. Lower ones may still run. Example: if row 4
										// fails, the loop ends with IsCompleted false, and the
										// load returns false.
										state.Break();
									}
								});

							if (!result.IsCompleted)
							{
								// The load counts as successful only when every row's Load
								// returned true.
								return false;
							}
							break;
						}
						case XmlKind.COLUMN:
							if (!columns[columnIndex++].Load(memberElement))
							{
								return false;
							}
							break;
						case XmlKind.ColorsAndSettingsForRasterViews:
							if (!colorsAndSettingsForRasterViews.Load(memberElement))
							{
								return false;
							}
							break;
						case XmlKind.EvidenceMessage:
							var message = new EvidenceMessageData {StateData = this};
							if (!message.Load(memberElement))
							{
								return false;
							}
							evidenceMessages.Add(message);
							break;
						default:
							FileReportWriter.AddWarning(node.Name.LocalName, memberElement.Name.LocalName, WarningType.ValueIgnored);
							break;
					}
				}

				// Unlike version 2, versions 3 and 4 rebuild the lookups through
				// UpdateIdDictionaries, whose failure fails the load.
				if (!UpdateIdDictionaries())
				{
					return false;
				}

				ResetChanges();

				if(PatternProject.TableYpi.Any(ypi => ((TableItemRefYpi)ypi).IsItemOldQFromOlderVersion))
				{
					foreach(var row in rows)
					{
						if(!row.IsDefault(ControlDataKind.Ypi))
						{
							var ypi = row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi);
							if (ypi.Key != null)
							{
								var itemFromKey = this.PatternProject.TableYpi[ypi.Key.Value];
								if(itemFromKey is TableItemRefYpi itemRef && itemRef.IsItemOldQFromOlderVersion)
								{
									var newY = ypi.GetWriteable();
									// other version: newY.SetYpiInstruction(YpiInstructionKind.OPERATE); (no such Ypi instruction here)
									row.Set(ControlDataKind.Ypi, newY);
								}
							}
						}
					}
				}

				if (this.PatternProject.TableStitchLength.Count > 0)
				{
					UpdateUsedInformation();
				}

				break;
			}
			case 4:
				// Version 4
			{
				// Version 4 uses short attribute and element names. In the code, w maps to the
				// needle count, h to the row count, b0 to the watermark, b1 to b3 to the stitch
				// density, b5 to the id and b6 to the piece count. The children are n1 comments,
				// n2 and n3 defaults, n6 rows, n5 columns, n8 raster settings and n9 evidence
				// messages.
				int numberOfNeedles = 0;
				int numberOfRows = 0;

				// Prüft Attribute
				for (System.Xml.Linq.XmlKind attribNameTmp = node.AttribIteratorXmlKindFirst(); attribNameTmp != XmlKind._KNOTTECH_NIL; attribNameTmp = node.AttribIteratorXmlKindNext())
				{
					switch (attribNameTmp)
					{
						case XmlKind.v:
							break;
						case XmlKind.w:
							if (!node.AttribIteratorValue(out numberOfNeedles))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, true);
								return false;
							}
							break;
						case XmlKind.h:
							if (!node.AttribIteratorValue(out numberOfRows))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, true);
								return false;
							}
							break;
						case XmlKind.b0:
							if (!node.AttribIteratorValue(out watermark))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, true);
								return false;
							}
							break;
						case XmlKind.b1:
							if (!node.AttribIteratorValue(out stitchDensityNeedles))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						case XmlKind.b2:
							if (!node.AttribIteratorValue(out stitchDensityRows))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						case XmlKind.b3:
							if (!node.AttribIteratorValue(out isStitchDensityInInch))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						case XmlKind.b5:
							if (!(node.AttribIteratorValue(out string guidTmp) && Guid.TryParse(guidTmp, out id)))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						case XmlKind.b6:
							// Version 4 stores the piece count directly as an integer, not as the
							// bool used by versions 2 and 3.
							if (!node.AttribIteratorValue(out multiFabricPieceCount))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						case XmlKind.b7:
							// Only version 4 reads the comment visibility flag.
							if (!node.AttribIteratorValue(out isCommentsVisible))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribNameTmp, ErrorType.InvalidValue, false);
							}
							break;
						default:
							FileReportWriter.AddWarning(node.Name.LocalName, attribNameTmp, WarningType.ValueIgnored);
							break;
					}
				}

				if (numberOfNeedles == 0)
				{
					return false;
				}

				if (numberOfRows == 0)
				{
					return false;
				}

				// Alloziert Zeilen und Spalten-Arrays
				CreateStateData(numberOfNeedles, numberOfRows);

				// Lädt Kind-Elemente
				int columnIndex = 0;
				evidenceMessages.Clear();

				for (System.Xml.Linq.XmlKind xmlKindTmp =
					     node.ElementIteratorXmlKindFirst(out YElement memberElement);
				     xmlKindTmp != XmlKind._KNOTTECH_NIL;
				     xmlKindTmp = node.ElementIteratorXmlKindNext(memberElement))
				{
					switch (xmlKindTmp)
					{
						case XmlKind.MetaData:
							break;
						case XmlKind.n1:
							// 2.1.0.0 Comment in der Rapportdatei einlesen
							var comment = new CommentData();
							if (!comment.Load(memberElement))
							{
								return false;
							}
							comment.ParentState = this;
							comments.Add(comment);
							break;
						case XmlKind.n2:
							if (!defaultControlDataOfState.Load(memberElement))
							{
								return false;
							}
							break;
						case XmlKind.n3:
							if (!defaultNeedleData.Load(memberElement))
							{
								return false;
							}
							break;
						case XmlKind.n6:
						{
							// The n6 container is handled like the ROW container in version 3,
							// including the length check and the parallel load.
							var rowNodes = memberElement.ElementsAsArray();
							if (rowNodes.Length > rows.Count)
							{
								FileReportWriter.AddError(node.Name.LocalName, memberElement.Name.LocalName, ErrorType.InvalidValue, true);
								return false;
							}
							var result = Parallel.For(0, rowNodes.Length,

								(i, state) =>
								{
									var rowNode = rowNodes[i];
									if (!rows[i].Load(rowNode))
									{
										state.Break();
									}
								});

							if (!result.IsCompleted)
							{
								return false;
							}
							break;
						}
						case XmlKind.n5:
							if (!columns[columnIndex++].Load(memberElement))
							{
								return false;
							}
							break;
						case XmlKind.n8:
							if (!colorsAndSettingsForRasterViews.Load(memberElement))
							{
								return false;
							}
							break;
						case XmlKind.n9:
							var message = new EvidenceMessageData {StateData = this};
							if (!message.Load(memberElement))
							{
								return false;
							}
							evidenceMessages.Add(message);
							break;
						default:
							FileReportWriter.AddWarning(node.Name.LocalName, memberElement.Name.LocalName, WarningType.ValueIgnored);
							break;
					}
				}

				if (!UpdateIdDictionaries())
				{
					return false;
				}

				ResetChanges();

				if(PatternProject.TableYpi.Any(ypi => ((TableItemRefYpi)ypi).IsItemOldQFromOlderVersion))
				{
					foreach(var row in rows)
					{
						if(!row.IsDefault(ControlDataKind.Ypi))
						{
							var ypi = row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi);
							if (ypi.Key != null)
							{
								var itemFromKey = this.PatternProject.TableYpi[ypi.Key.Value];
								if(itemFromKey is TableItemRefYpi itemRef && itemRef.IsItemOldQFromOlderVersion)
								{
									var newY = ypi.GetWriteable();
									// other version: newY.SetYpiInstruction(YpiInstructionKind.OPERATE); (no such Ypi instruction here)
									row.Set(ControlDataKind.Ypi, newY);
								}
							}
						}
					}
				}

				if (this.PatternProject.TableStitchLength.Count > 0)
				{
					UpdateUsedInformation();
				}

				break;
			}
			default:
				// Any other version, such as 0 or 5, is reported with the fatal flag off, but the
				// load still returns false.
				FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", ErrorType.InvalidValue, false);
				return false;
		}

		// This line is reached only through the break at the end of a successful version 1 to 4
		// branch.
		return true;
	}

	/// <summary>
	/// Enables updating the numbering of rows.
	/// </summary>
	public void EnableUpdateRowNumbers()
	{
		// Setting the flag and then calling RenumberRows from index 0 renumbers the whole state as
		// soon as numbering is switched back on.
		isRenumberRowsEnabled = true;

		RenumberRows(0);
	}

	/// <summary>
	/// Disables updating the numbering of rows.
	/// </summary>
	public void DisableUpdateRowNumbers()
	{
		// This only clears the flag. No renumbering happens until EnableUpdateRowNumbers is
		// called.
		isRenumberRowsEnabled = false;
	}

	/// <inheritdoc />
	public void AddNeedles(int count)
	{
		// The needles are inserted at index nrOfNeedles - 1. Example: with 100 needles,
		// AddNeedles(5) inserts 5 at index 99.
		InsertNeedles(nrOfNeedles - 1, count, true, false, false);
	}

	/// <inheritdoc />
	public virtual IRowData AddRow()
	{
		// The new row gets a fresh unique id and the 1-based number rows.Count + 1, and it copies
		// the region key of the current last row. Last throws if rows is empty, so at least one
		// row has to exist before this is called.
		var row = new RowData(this);
		uint id = GetNextUniqueRowId();
		row.RowId = id;
		row.RowNumber = rows.Count + 1;
		row.RegionOrSinglePatternKey = rows.Last().RegionOrSinglePatternKey;

		// A new list is built and assigned to rows, so code that kept the previous collection does
		// not see the new row. The id lookup is updated before rows is replaced.
		var listTmp = rows.ToList();
		listTmp.Add(row);
		rowsById[id] = row;
		rows = listTmp;

		// Notify transaction
		var transaction = Phx.Components.Data.PatternData.TransactionManagerAccess.Instance?.Current;
		// An undo entry is recorded only when undo is enabled and an opened transaction exists.
		// The null-conditional access means no entry is recorded when there is no manager
		// instance.
		if (IsUndoAbility
		    && transaction != null
		    && transaction.IsOpened)
		{
			var entry = transaction.CreateDataObjectElement(this);

			entry.Type = TransactionModification.Added;
			entry.Reference = this;

			// The entry's parameters are the Rows topic, the string "Default" and the added row,
			// in that order.
			entry.Parameters.Add(TransactionChangedTopic.Rows);
			entry.Parameters.Add("Default");
			entry.Parameters.Add(row);

			transaction.Add(entry);
		}

		// The size-change notification is raised whether or not a transaction entry was recorded.
		var sizeArg = new StateSizeChangedArgument {NewRows = new List<IRowData> { row }};
		OnSizeChanged(sizeArg);

		return row;
	}

	IRowData IStateDataBase.CreateUnattachedRow(bool initWithEmptyValues)
	{
		// The interface version wraps the internal factory. It can fill empty needle actions and
		// colors and marks the row as unattached. The internal overload does neither.
		var row = CreateUnattachedRow();
		if (initWithEmptyValues)
		{
			row.CreateEmptyNeedleActionAndColor();
		}

		row.IsUnattachedRow = true;

		return row;
	}

	/// <summary>
	/// The row is owned by this state but has no id and is not added to rows or rowsById.
	/// </summary>
	internal RowData CreateUnattachedRow()
	{
		return new RowData(this);
	}

	IColumnData IStateDataBase.CreateUnattachedColumn()
	{
		// The interface column factory passes straight through to the internal one. Like a row,
		// the column is not added to columns.
		return CreateUnattachedColumn();
	}

	internal ColumnData CreateUnattachedColumn()
	{
		return new ColumnData(this);
	}
}
