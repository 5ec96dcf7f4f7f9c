/*
 * Builds a new finishing state sized to the design state and fills it from up to two sources. The
 * first is the design's own finishing state, used when useOverlay is set. The second is the
 * rastered state data of each pending form, used when useForms is set. The overlay pass runs
 * first: it copies every non-default needle-data kind row by row, then either marks jacquard gaps
 * or, without forms, builds a transparency map. The forms pass then places each form at its
 * LeftBottomFormLocation and mostly writes only into slots that are still empty, so overlay data
 * and earlier forms keep precedence.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Phx.Components.Data.PatternData.Pattern
{
	/// <summary>
	/// Ressorting 50k - Interface between raster data and user.
	/// </summary>
	[DebuggerDisplay("SinglePatternData (Name: {TranslatedName}, Key: {Key})")]
	internal partial class SinglePatternData : ISinglePatternData, IDataContractRef, IDataContract, IUsedInformationPresenter, IFormDataTablePresenter, IModifyEnqueue, ICleanup, IEventAggregatorConsumer<TableItemModifyMessage>
	{
		/// <summary>
		/// Creates the new finishing state merged raster and forms.
		/// </summary>
		public IFinishingStateData CreateMergedRasteredAndOverlayForm(bool useOverlay, bool useForms)
		{
			// The design state supplies the result's size. Its finishing state is the overlay
			// source and may be null, in which case the whole overlay pass is skipped.
			var ds = DesignState;
			var fds = ds.FinishingState;

			// Front and rear actions default to Stitch and colour indices to Key16.Empty, so a
			// needle that neither pass touches reads as a plain stitch with no colour. The later
			// tests against Stitch and against zero or empty keys rely on these defaults.
			var retVal = new FinishingStateData(ds)
				{
					DefaultNeedleData =
						{
							DefaultNeedleActionFrontValue = NeedleActionId.Stitch,
							DefaultNeedleActionRearValue = NeedleActionId.Stitch,
							DefaultColorIndexFrontValue = Key16.Empty,
							DefaultColorIndexRearValue = Key16.Empty,
						},
				};
			// With forms, any needle that nothing marks AllTransparent keeps ControlNeedleAflJ as
			// its transparency. Without forms, the default transparency stays as
			// FinishingStateData sets it.
			if (useForms)
			{ retVal.DefaultNeedleData.DefaultTransparencyValue = NeedleTransparency.ControlNeedleAflJ; }

			// Allocates the row and needle storage that every later GetRowByIndex call and needle
			// index on retVal depends on, so it has to run before either pass.
			retVal.CreateStateData(ds.NrOfNeedles, ds.NrOfRows);

			if (fds != null && useOverlay)
			{
				// The overlay loop walks the finishing state's rows, not the result's. Any row
				// index for which either side returns null is skipped by the check below.
				for (var row = 0; row < fds.NrOfRows; ++row)
				{
					var fRd = fds.GetRowByIndex(row);
					// The same row index is used on both sides, so finishing rows and result rows
					// line up one to one with no offset, unlike the forms pass.
					var rRd = retVal.GetRowByIndex(row);

					if (rRd != null
					    && fRd != null)
					{
						// Every NeedleDataKind value is visited, and only kinds that the finishing
						// row holds non-default data for are copied; the result keeps its creation
						// defaults for the rest. This copy includes JacquardKey, which the marking
						// step below then reads back from the result row.
						foreach (var studEnumValue in Enum.GetValues(typeof(NeedleDataKind)))
						{
							var needleDataKind = (NeedleDataKind)studEnumValue;

							if (!fRd.IsDefault(needleDataKind))
							{
								// The result row is given writeable data for the kind taken from
								// the finishing row, replacing its default for that kind.
								rRd.Set(needleDataKind,
								        fRd.GetOrDefault(needleDataKind).GetWriteable());
							}
						}

						// NeedleAction handling '1st row keless image content' (KV #1037935)
						if (!fRd.IsDefault(NeedleDataKind.KeKey)
						    || !fRd.IsDefault(NeedleDataKind.NeedleActionFront)
						    || !fRd.IsDefault(NeedleDataKind.NeedleActionRear))
						{
							// KeKey
							KeKey16[] fKeyColors;
							// These three buffers are read straight from the finishing row. The
							// loop below indexes them by needle up to fds.NrOfNeedles.
							fRd.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
							   .TryGetInternalBuffer(out fKeyColors);
							NeedleActionId[] fNeedleActionsFront;
							fRd.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
							   .TryGetInternalBuffer(out fNeedleActionsFront);
							NeedleActionId[] fNeedleActionsRear;
							fRd.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
							   .TryGetInternalBuffer(out fNeedleActionsRear);

							// Get rw jacquard data
							var rJd = rRd.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
							// OpenDirectData exposes the jacquard needle array for in-place edits.
							// As everywhere in this method, it is paired with CloseDirectData
							// before the data is set back on the row.
							var rJDirect = rJd.OpenDirectData();

							// A needle whose result jacquard key is zero receives
							// SpecialDontInsertFadeOutJacquardKey when the finishing row gives it
							// a non-zero key colour or a front or rear action other than Stitch.
							// Example: a needle with jacquard key 0, key colour 0 and a non-stitch
							// front action gets marked. A needle that already has a jacquard key
							// keeps it, whatever its other data.
							for (var needle = 0; needle < fds.NrOfNeedles; ++needle)
							{
								// There is no jacquard motif but there is other code or there is other needle action
								if (rJDirect[needle].Key == 0)
								{
									if (fKeyColors[needle].Key != 0
									    || fNeedleActionsFront[needle] != NeedleActionId.Stitch
									    || fNeedleActionsRear[needle] != NeedleActionId.Stitch)
									{ rJDirect[needle] = JKey16.SpecialDontInsertFadeOutJacquardKey; }
								}
							}
							// The direct edit is closed before the row takes back the jacquard
							// data. The data is set back even when no needle was marked.
							rJd.CloseDirectData(true);

							// Set modified data
							rRd.Set(NeedleDataKind.JacquardKey, rJd);
						}
					}
				}

				// Without forms, the transparency map comes only from the finishing state: a
				// needle with content in any of the kinds checked below becomes AllTransparent,
				// and the rest keep the default. With forms this pass is skipped, and transparency
				// is computed per form in the forms pass instead.
				if (!useForms)
				{
					for (var row = 0; row < fds.NrOfRows; ++row)
					{
						// Rows are paired by the same index as in the copy loop, so the finishing
						// row read here matches the result row it was copied into.
						var fRd = fds.GetRowByIndex(row);
						var rRd = retVal.GetRowByIndex(row);
						// Rows without finishing data are skipped here, as in the copy loop
						// above.
						var targetRow = rRd;
						if (targetRow != null
						    && fRd != null)
						{
							// Transparency, 'display transparency map' needs to be created.
							var td = rRd.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
							// tDirect is shared by every kind check below. Each check can only
							// raise a needle to AllTransparent and never clears one, so the order
							// of the checks does not change the final map.
							var tDirect = td.OpenDirectData();

							// NeedleAction Front
							if (!fRd.IsDefault(NeedleDataKind.NeedleActionFront))
							{
								NeedleActionId[] cols;
								fRd.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
								   .TryGetInternalBuffer(out cols);
								// cols.Length bounds the loop, so each index into tDirect assumes
								// the transparency array is at least as wide as the finishing
								// row's buffer.
								for (var count = 0; count < cols.Length; ++count)
								{
									if (cols[count] != NeedleActionId.Stitch
									    && true /* cols[count] != NeedleActionId.Jump: other version, no such member here */)
									{ tDirect[count] = NeedleTransparency.AllTransparent; }
								}
							}
							// NeedleAction Rear
							if (!fRd.IsDefault(NeedleDataKind.NeedleActionRear))
							{
								NeedleActionId[] cols;
								fRd.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
								   .TryGetInternalBuffer(out cols);
								for (var count = 0; count < cols.Length; ++count)
								{
									if (cols[count] != NeedleActionId.Stitch
									    && true /* cols[count] != NeedleActionId.Jump: other version, no such member here */)
									{ tDirect[count] = NeedleTransparency.AllTransparent; }
								}
							}
							// ColorIndexFront
							if (!fRd.IsDefault(NeedleDataKind.ColorIndexFront))
							{
								Key16[] cols;
								fRd.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
								   .TryGetInternalBuffer(out cols);
								// For key-valued kinds a non-zero Key counts as content. The same
								// test repeats below for colour index, key colour, form module,
								// stitch length and jacquard buffers.
								for (var count = 0; count < cols.Length; ++count)
								{ if (cols[count].Key != 0) { tDirect[count] = NeedleTransparency.AllTransparent; } }
							}
							// ColorIndexRear
							if (!fRd.IsDefault(NeedleDataKind.ColorIndexRear))
							{
								Key16[] cols;
								fRd.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
								   .TryGetInternalBuffer(out cols);
								for (var count = 0; count < cols.Length; ++count)
								{ if (cols[count].Key != 0) { tDirect[count] = NeedleTransparency.AllTransparent; } }
							}

							// KeKey
							if (!fRd.IsDefault(NeedleDataKind.KeKey))
							{
								KeKey16[] cols;
								fRd.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
								   .TryGetInternalBuffer(out cols);
								for (var count = 0; count < cols.Length; ++count)
								{ if (cols[count].Key != 0) { tDirect[count] = NeedleTransparency.AllTransparent; } }
							}

							// FormModule
							if (!fRd.IsDefault(NeedleDataKind.FormModuleKey))
							{
								KeKey16[] cols;
								fRd.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey)
								   .TryGetInternalBuffer(out cols);
								for (var count = 0; count < cols.Length; ++count)
								{ if (cols[count].Key != 0) { tDirect[count] = NeedleTransparency.AllTransparent; } }
							}

							// FormFlags
							if (!fRd.IsDefault(NeedleDataKind.FormFlags))
							{
								FormFlags[] cols;
								fRd.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags)
								   .TryGetInternalBuffer(out cols);
								// FormFlags count as content when any bit is set, that is, when
								// the value differs from zero.
								for (var count = 0; count < cols.Length; ++count)
								{ if (cols[count] != 0) { tDirect[count] = NeedleTransparency.AllTransparent; } }
							}

							// StitchLengthIndexFront
							if (!fRd.IsDefault(NeedleDataKind.StitchLengthIndexFront))
							{
								Key16[] cols;
								fRd.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront)
								   .TryGetInternalBuffer(out cols);
								for (var count = 0; count < cols.Length; ++count)
								{ if (cols[count].Key != 0) { tDirect[count] = NeedleTransparency.AllTransparent; } }
							}
							// StitchLengthIndexRear
							if (!fRd.IsDefault(NeedleDataKind.StitchLengthIndexRear))
							{
								Key16[] cols;
								fRd.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear)
								   .TryGetInternalBuffer(out cols);
								for (var count = 0; count < cols.Length; ++count)
								{ if (cols[count].Key != 0) { tDirect[count] = NeedleTransparency.AllTransparent; } }
							}
							// JacquardKey
							if (!fRd.IsDefault(NeedleDataKind.JacquardKey))
							{
								JKey16[] cols;
								fRd.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)
								   .TryGetInternalBuffer(out cols);
								for (var count = 0; count < cols.Length; ++count)
								{ if (cols[count].Key != 0) { tDirect[count] = NeedleTransparency.AllTransparent; } }
							}

							// SystemModificationFront
							if (!fRd.IsDefault(NeedleDataKind.SystemModificationFront))
							{
								SystemModificationKind[] cols;
								fRd.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront)
								   .TryGetInternalBuffer(out cols);
								// A system modification counts as content unless it is
								// SystemModificationKind.Empty, both here and for the rear side.
								for (var count = 0; count < cols.Length; ++count)
								{ if (cols[count] != SystemModificationKind.Empty) { tDirect[count] = NeedleTransparency.AllTransparent; } }
							}
							// SystemModificationRear
							if (!fRd.IsDefault(NeedleDataKind.SystemModificationRear))
							{
								SystemModificationKind[] cols;
								fRd.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear)
								   .TryGetInternalBuffer(out cols);
								for (var count = 0; count < cols.Length; ++count)
								{ if (cols[count] != SystemModificationKind.Empty) { tDirect[count] = NeedleTransparency.AllTransparent; } }
							}

							// The map is closed and set once, after every kind has been checked,
							// so the combined marks are written back in one step.
							td.CloseDirectData(true);
							rRd.Set(NeedleDataKind.Transparency, td);
						}
					}
				}
			}

			// The forms pass runs whether or not the overlay pass ran. Because it reads the result
			// rows after they were filled, it sees any overlay data as existing content.
			if (useForms)
			{
				// Forms are merged in pendingForms order. For most kinds a form writes only into
				// empty result slots, so where forms overlap the earlier form wins.
				// FormFadeoutKey, FormReferenceKey, ExpandFlags and control data overwrite
				// instead, so for those the later form wins.
				foreach (var pendingFormTmp in pendingForms)
				{
					// The `as` cast yields null for any entry that is not a PendingFormData.
					var pendingForm = pendingFormTmp as PendingFormData;

					// A form with no rastered state data is skipped entirely. The cast treats the
					// state data as PatternElementStateData, which supplies the form's rows and
					// needle width.
					var designElControlData = (PatternElementStateData)pendingForm.RasteredForm?.StateData;
					if (designElControlData != null)
					{
						// Every result row is visited, not only the rows the form covers. The
						// transparency marking from the result row's own data therefore still runs
						// where the form has no row and fRd stays null.
						for (var row = 0; row < retVal.NrOfRows; ++row)
						{
							// Maps the result row to the form's row through the form's bottom
							// offset. Example: with LeftBottomFormLocation.Y = 5, result row 7
							// reads form row 2. Result rows 0 to 4 give negative indices, and rows
							// from 5 + NrOfRows on run past the form; both cases leave fRd null.
							var rowPendingForm = (row - pendingForm.LeftBottomFormLocation.Y);
							RowData fRd = null;
							if (rowPendingForm >= 0
							    && rowPendingForm < designElControlData.NrOfRows)
							{ fRd = designElControlData.GetRowByIndex(rowPendingForm); }

							// A row the result does not provide is skipped, together with all form
							// data that would land on it.
							var rRd = retVal.GetRowByIndex(row);

							if (rRd != null)
							{
								// DeleteFlags precedence code over overlay code
								DeleteFlags[] deleteFlags;
								// Delete flags come from the merged result row. A needle flagged
								// DeleteFlags.Colors blocks almost every overlay write below,
								// so deletions win over form content.
								rRd.GetOrDefault<INeedleDataDeleteFlags>(NeedleDataKind.DeleteFlags)
								   .TryGetInternalBuffer(out deleteFlags);

								// Transparency, 'display transparency map' needs to be created.
								var td = rRd.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
								// This single transparency buffer collects marks from the four
								// action and colour-index steps below. It is closed only after all
								// four have run.
								var tDirect = td.OpenDirectData();

								// Determine transparency for precedence.
								// NeedleActionFront
								var ntFront = rRd.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
								var ntFDirect = ntFront.OpenDirectData();
								// This marking covers the whole row width, not only the needles
								// the form lies over.
								for (var count = 0; count < ntFDirect.Length; ++count)
								{
									if (ntFDirect[count] != NeedleActionId.Stitch
									    && true /* ntFDirect[count] != NeedleActionId.Jump: other version, no such member here */)
									{ tDirect[count] = NeedleTransparency.AllTransparent; }
								}
								// Perform command options.
								if (fRd != null
								    && !fRd.IsDefault(NeedleDataKind.NeedleActionFront))
								{
									NeedleActionId[] cols;
									fRd.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
									   .TryGetInternalBuffer(out cols);
									// The form's needle 0 lands on result needle
									// LeftBottomFormLocation.X. The loop stops at whichever width
									// runs out first, the form's or the result's. Example: X = -3
									// with a 10-needle form maps form needles 3 to 9 onto result
									// needles 0 to 6. X = 98 on a 100-needle result maps only form
									// needles 0 and 1.
									for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
									     overlayNeedle < designElControlData.NrOfNeedles
									     && retValNeedle < retVal.NrOfNeedles;
									     ++overlayNeedle, ++retValNeedle)
									{
										// Negative result indices lie left of the result's first
										// needle and are skipped, while the form index keeps
										// advancing.
										if (retValNeedle >= 0)
										{
											// Priority design element forms
											if (false /* ntFDirect[retValNeedle] == NeedleActionId.Jump: other version, no such member here */)
											{ tDirect[retValNeedle] = NeedleTransparency.ControlNeedleAflJ; }
											else if (ntFDirect[retValNeedle] != NeedleActionId.Stitch)
											{ tDirect[retValNeedle] = NeedleTransparency.AllTransparent; }
											else if (true /* cols[overlayNeedle] != NeedleActionId.Jump: other version, no such member here */)
											{
												// A needle whose delete flags equal
												// DeleteFlags.Colors keeps its result action. Like
												// every other needle in the form window, it still
												// becomes AllTransparent.
												if (deleteFlags[retValNeedle] != DeleteFlags.Colors)
												{
													// Only slots that held Stitch reach this point, so
													// an action from the overlay or an earlier form is
													// never replaced. A Stitch from the form simply
													// writes the same value back.
													ntFDirect[retValNeedle] = cols[overlayNeedle];
													tDirect[retValNeedle] = NeedleTransparency.AllTransparent;
												}
												else { tDirect[retValNeedle] = NeedleTransparency.AllTransparent; }
											}
										}
									}
								}
								ntFront.CloseDirectData(true);
								// The row is updated only when the writeable data reports
								// IsModified.
								if (ntFront.IsModified)
								{ rRd.Set(NeedleDataKind.NeedleActionFront, ntFront); }

								// NeedleActionRear
								var ntRear = rRd.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
								// Rear actions follow the same two steps as the front: mark
								// existing non-stitch actions across the row, then fill Stitch
								// slots from the form.
								var ntRDirect = ntRear.OpenDirectData();
								for (var count = 0; count < ntRDirect.Length; ++count)
								{
									if (ntRDirect[count] != NeedleActionId.Stitch
									    && true /* ntRDirect[count] != NeedleActionId.Jump: other version, no such member here */)
									{ tDirect[count] = NeedleTransparency.AllTransparent; }
								}
								// Perform command options.
								if (fRd != null
								    && !fRd.IsDefault(NeedleDataKind.NeedleActionRear))
								{
									NeedleActionId[] cols;
									fRd.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
									   .TryGetInternalBuffer(out cols);
									for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
									     overlayNeedle < designElControlData.NrOfNeedles
									     && retValNeedle < retVal.NrOfNeedles;
									     ++overlayNeedle, ++retValNeedle)
									{
										if (retValNeedle >= 0)
										{
											// Priority design element forms
											if (false /* ntRDirect[retValNeedle] == NeedleActionId.Jump: other version, no such member here */)
											{ tDirect[retValNeedle] = NeedleTransparency.ControlNeedleAflJ; }
											else if (ntRDirect[retValNeedle] != NeedleActionId.Stitch)
											{ tDirect[retValNeedle] = NeedleTransparency.AllTransparent; }
											else if (true /* cols[overlayNeedle] != NeedleActionId.Jump: other version, no such member here */)
											{
												if (deleteFlags[retValNeedle] != DeleteFlags.Colors)
												{
													ntRDirect[retValNeedle] = cols[overlayNeedle];
													tDirect[retValNeedle] = NeedleTransparency.AllTransparent;
												}
												else { tDirect[retValNeedle] = NeedleTransparency.AllTransparent; }
											}
										}
									}
								}
								ntRear.CloseDirectData(true);
								if (ntRear.IsModified)
								{ rRd.Set(NeedleDataKind.NeedleActionRear, ntRear); }

								// ColorIndexFront
								var fmkF = rRd.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
								var fmFDirect = fmkF.OpenDirectData();
								// A result colour index that is not empty marks its needle
								// AllTransparent. This happens before the form's colours are
								// considered, so colours copied from the form below do not add
								// transparency marks.
								for (var count = 0; count < fmFDirect.Length; ++count)
								{ if (fmFDirect[count].Key != Key16.Empty.Key) { tDirect[count] = NeedleTransparency.AllTransparent; } }
								// Perform command options.
								if (fRd != null
								    && !fRd.IsDefault(NeedleDataKind.ColorIndexFront))
								{
									Key16[] cols;
									fRd.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
									   .TryGetInternalBuffer(out cols);
									for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
									     overlayNeedle < designElControlData.NrOfNeedles
									     && retValNeedle < retVal.NrOfNeedles;
									     ++overlayNeedle, ++retValNeedle)
									{
										// A form colour is copied only when it is non-zero, the
										// result slot is still zero and the needle is not deleted
										// for colours.
										if (retValNeedle >= 0
										    && cols[overlayNeedle].Key != 0
										    && fmFDirect[retValNeedle].Key == 0 // Priority design element forms
										    && deleteFlags[retValNeedle] != DeleteFlags.Colors)
										{
											fmFDirect[retValNeedle] = cols[overlayNeedle];
										}
									}
								}
								fmkF.CloseDirectData(true);
								if (fmkF.IsModified)
								{ rRd.Set(NeedleDataKind.ColorIndexFront, fmkF); }

								// ColorIndexRear
								var fmkR = rRd.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
								// Rear colour indices use the same mark-then-fill rule as the
								// front.
								var fmRDirect = fmkR.OpenDirectData();
								for (var count = 0; count < fmRDirect.Length; ++count)
								{ if (fmRDirect[count].Key != Key16.Empty.Key) { tDirect[count] = NeedleTransparency.AllTransparent; } }
								// Perform command options.
								if (fRd != null
								    && !fRd.IsDefault(NeedleDataKind.ColorIndexRear))
								{
									Key16[] cols;
									fRd.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
									   .TryGetInternalBuffer(out cols);
									for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
									     overlayNeedle < designElControlData.NrOfNeedles
									     && retValNeedle < retVal.NrOfNeedles;
									     ++overlayNeedle, ++retValNeedle)
									{
										if (retValNeedle >= 0
										    && cols[overlayNeedle].Key != 0
										    && fmRDirect[retValNeedle].Key == 0 // Priority design element forms
										    && deleteFlags[retValNeedle] != DeleteFlags.Colors)
										{
											fmRDirect[retValNeedle] = cols[overlayNeedle];
										}
									}
								}

								fmkR.CloseDirectData(true);
								if (fmkR.IsModified)
								{ rRd.Set(NeedleDataKind.ColorIndexRear, fmkR); }

								// Transparency is written back only after all four precedence
								// steps, so the marks from each step survive. The IsModified check
								// keeps an unchanged map off the row.
								td.CloseDirectData(true);
								if (td.IsModified)
								{ rRd.Set(NeedleDataKind.Transparency, td); }

								// The remaining kinds are pure content merges and need an actual
								// form row. The transparency marks above still apply without one.
								if (fRd != null)
								{
									// SymbolId & KeKey & Offset X-Y
									if (!fRd.IsDefault(NeedleDataKind.SymbolId))
									{
										// Symbols are merged together with their key colour and X
										// and Y offsets, so the four arrays stay aligned per
										// needle. The form's key-colour and offset buffers are
										// indexed by the same needle as its symbols.
										SymbolId[] cols;
										fRd.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
										   .TryGetInternalBuffer(out cols);

										var src = rRd.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
										var dst = src.OpenDirectData();

										KeKey16[] keyColorsIn;
										fRd.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
										   .TryGetInternalBuffer(out keyColorsIn);
										// keyColors is the result row's writeable key-colour data;
										// keyColorsIn is the form row's buffer.
										var keyColors = rRd.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
										var keyColorsOut = keyColors.OpenDirectData();

										ushort[] offsetXIn;
										fRd.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
										   .TryGetInternalBuffer(out offsetXIn);
										var offsetX = rRd.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
										var offsetXOut = offsetX.OpenDirectData();

										ushort[] offsetYIn;
										fRd.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
										   .TryGetInternalBuffer(out offsetYIn);
										var offsetY = rRd.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
										var offsetYOut = offsetY.OpenDirectData();

										// These actions are read after the front-action merge
										// above, so actions the form just wrote count in the check
										// below.
										NeedleActionId[] needleActionFront;
										rRd.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
										   .TryGetInternalBuffer(out needleActionFront);

										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// A form symbol is placed only where the result has no
											// symbol, the result's front action is Not or Stitch,
											// and the needle is not deleted for colours. Example:
											// a result needle with Stitch, NoSymbol and no delete
											// flag takes the form's symbol, key colour and both
											// offsets in one step. A needle that already has a
											// symbol keeps all four values.
											if (retValNeedle >= 0
											    && cols[overlayNeedle] != SymbolId.NoSymbol
											    && dst[retValNeedle] == SymbolId.NoSymbol)
											{
												var naf = needleActionFront[retValNeedle];
												if (naf == NeedleActionId.Not
												    || naf == NeedleActionId.Stitch)
												{
													if (deleteFlags[retValNeedle] != DeleteFlags.Colors)
													{
														dst[retValNeedle] = cols[overlayNeedle];
														keyColorsOut[retValNeedle] = keyColorsIn[overlayNeedle];
														offsetXOut[retValNeedle] = offsetXIn[overlayNeedle];
														offsetYOut[retValNeedle] = offsetYIn[overlayNeedle];
													}
												}
											}
										}
										// All four kinds are closed and set back on the row, even
										// when no needle matched.
										src.CloseDirectData(true);
										rRd.Set(NeedleDataKind.SymbolId, src);
										keyColors.CloseDirectData(true);
										rRd.Set(NeedleDataKind.KeKey, keyColors);
										offsetX.CloseDirectData(true);
										rRd.Set(NeedleDataKind.KeOffsetX, offsetX);
										offsetY.CloseDirectData(true);
										rRd.Set(NeedleDataKind.KeOffsetY, offsetY);
									}

									// FormFlags
									if (!fRd.IsDefault(NeedleDataKind.FormFlags))
									{
										// FormFlags are copied only into needles that have no
										// flags yet. The OR therefore assigns the form's flags and
										// never combines two sources.
										var ff = rRd.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
										var ffDirect = ff.OpenDirectData();

										FormFlags[] colsIn;
										fRd.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags)
										   .TryGetInternalBuffer(out colsIn);

										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && colsIn[overlayNeedle] != 0
											    && ffDirect[retValNeedle] == 0
											    && deleteFlags[retValNeedle] != DeleteFlags.Colors)
											{ ffDirect[retValNeedle] |= colsIn[overlayNeedle]; }
										}
										ff.CloseDirectData(true);
										rRd.Set(NeedleDataKind.FormFlags, ff);
									}

									// FormModuleKey
									if (!fRd.IsDefault(NeedleDataKind.FormModuleKey))
									{
										KeKey16[] colsIn;
										fRd.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey)
										   .TryGetInternalBuffer(out colsIn);

										// Form-module keys fill only empty result slots on needles
										// that are not deleted for colours.
										var kk = rRd.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
										var kDirect = kk.OpenDirectData();

										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && colsIn[overlayNeedle].Key != 0
											    && kDirect[retValNeedle].Key == 0
											    && deleteFlags[retValNeedle] != DeleteFlags.Colors)
											{ kDirect[retValNeedle] = colsIn[overlayNeedle]; }
										}
										kk.CloseDirectData(true);
										rRd.Set(NeedleDataKind.FormModuleKey, kk);
									}

									// JacquardKey
									if (!fRd.IsDefault(NeedleDataKind.JacquardKey))
									{
										JKey16[] colsIn;
										fRd.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)
										   .TryGetInternalBuffer(out colsIn);

										// Jacquard keys follow the same fill-empty rule, so keys
										// from the overlay pass or from an earlier form are kept.
										var jkk = rRd.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
										var jkDirect = jkk.OpenDirectData();

										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && colsIn[overlayNeedle].Key != 0
											    && jkDirect[retValNeedle].Key == 0
											    && deleteFlags[retValNeedle] != DeleteFlags.Colors)
											{ jkDirect[retValNeedle] = colsIn[overlayNeedle]; }
										}
										jkk.CloseDirectData(true);
										rRd.Set(NeedleDataKind.JacquardKey, jkk);
									}

									// SystemModificationFront
									if (!fRd.IsDefault(NeedleDataKind.SystemModificationFront))
									{
										SystemModificationKind[] colsIn;
										fRd.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront)
										   .TryGetInternalBuffer(out colsIn);

										// Empty counts as unset, so only Empty slots on needles
										// not deleted for colours take the form's system
										// modification.
										var smf = rRd.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
										var smfDirect = smf.OpenDirectData();

										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && colsIn[overlayNeedle] != SystemModificationKind.Empty
											    && smfDirect[retValNeedle] == SystemModificationKind.Empty
											    && deleteFlags[retValNeedle] != DeleteFlags.Colors)
											{ smfDirect[retValNeedle] = colsIn[overlayNeedle]; }
										}
										smf.CloseDirectData(true);
										rRd.Set(NeedleDataKind.SystemModificationFront, smf);
									}
									// SystemModificationRear
									if (!fRd.IsDefault(NeedleDataKind.SystemModificationRear))
									{
										SystemModificationKind[] colsIn;
										fRd.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear)
										   .TryGetInternalBuffer(out colsIn);

										// The rear system modifications follow the same fill-empty
										// rule as the front.
										var smf = rRd.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
										var smfDirect = smf.OpenDirectData();

										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && colsIn[overlayNeedle] != SystemModificationKind.Empty
											    && smfDirect[retValNeedle] == SystemModificationKind.Empty
											    && deleteFlags[retValNeedle] != DeleteFlags.Colors)
											{ smfDirect[retValNeedle] = colsIn[overlayNeedle]; }
										}
										smf.CloseDirectData(true);
										rRd.Set(NeedleDataKind.SystemModificationRear, smf);
									}
									// FormFadeoutKey
									if (!fRd.IsDefault(NeedleDataKind.FormFadeoutKey))
									{
										Key16[] colsIn;
										fRd.GetOrDefault<INeedleDataFormFadeoutKey>(NeedleDataKind.FormFadeoutKey)
										   .TryGetInternalBuffer(out colsIn);

										var ffk = rRd.GetOrDefault<INeedleDataFormFadeoutKey>(NeedleDataKind.FormFadeoutKey).GetWriteable();
										var ffkDirect = ffk.OpenDirectData();

										// Fade-out keys overwrite whatever the result holds.
										// hasData records whether any needle was written and is
										// passed to CloseDirectData in place of true.
										var hasData = false;
										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && colsIn[overlayNeedle].Key != 0
											    && deleteFlags[retValNeedle] != DeleteFlags.Colors)
											{
												ffkDirect[retValNeedle] = colsIn[overlayNeedle];
												hasData = true;
											}
										}
										ffk.CloseDirectData(hasData);
										rRd.Set(NeedleDataKind.FormFadeoutKey, ffk);
									}

									// FormReferenceKey
									if (!fRd.IsDefault(NeedleDataKind.FormReferenceKey))
									{
										FKey32[] colsIn;
										fRd.GetOrDefault<INeedleDataFormReferenceKey>(NeedleDataKind.FormReferenceKey)
										   .TryGetInternalBuffer(out colsIn);

										var ffk = rRd.GetOrDefault<INeedleDataFormReferenceKey>(NeedleDataKind.FormReferenceKey).GetWriteable();
										var ffkDirect = ffk.OpenDirectData();

										// Reference keys use the same overwrite rule and hasData
										// flag as the fade-out keys.
										var hasData = false;
										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && colsIn[overlayNeedle].Key != 0
											    && deleteFlags[retValNeedle] != DeleteFlags.Colors)
											{
												ffkDirect[retValNeedle] = colsIn[overlayNeedle];
												hasData = true;
											}
										}
										ffk.CloseDirectData(hasData);
										rRd.Set(NeedleDataKind.FormReferenceKey, ffk);
									}

									// StitchLengthIndexFront
									if (!fRd.IsDefault(NeedleDataKind.StitchLengthIndexFront))
									{
										Key16[] cols;
										fRd.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront)
										   .TryGetInternalBuffer(out cols);
										// Stitch-length indices fill only empty slots on needles
										// that are not deleted for colours. The rear side below
										// does the same.
										var fmkS = rRd.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
										var fmSDirect = fmkS.OpenDirectData();
										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && cols[overlayNeedle].Key != 0
											    && fmSDirect[retValNeedle].Key == 0
											    && deleteFlags[retValNeedle] != DeleteFlags.Colors)
											{ fmSDirect[retValNeedle] = cols[overlayNeedle]; }
										}
										fmkS.CloseDirectData(true);
										rRd.Set(NeedleDataKind.StitchLengthIndexFront, fmkS);
									}

									// StitchLengthIndexRear
									if (!fRd.IsDefault(NeedleDataKind.StitchLengthIndexRear))
									{
										Key16[] cols;
										fRd.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear)
										   .TryGetInternalBuffer(out cols);
										var fmkS = rRd.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
										var fmSDirect = fmkS.OpenDirectData();
										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && cols[overlayNeedle].Key != 0
											    && fmSDirect[retValNeedle].Key == 0
											    && deleteFlags[retValNeedle] != DeleteFlags.Colors)
											{ fmSDirect[retValNeedle] = cols[overlayNeedle]; }
										}
										fmkS.CloseDirectData(true);
										rRd.Set(NeedleDataKind.StitchLengthIndexRear, fmkS);
									}

									// ShapeLineKeyLeft
									if (!fRd.IsDefault(NeedleDataKind.ShapeLineKeyLeft))
									{
										Key16[] cols;
										fRd.GetOrDefault<INeedleDataShapeLineKeyLeft>(NeedleDataKind.ShapeLineKeyLeft)
										   .TryGetInternalBuffer(out cols);
										// Shape-line keys fill only empty slots, but unlike the
										// kinds above these loops do not test deleteFlags. Needles
										// deleted for colours therefore still receive shape-line
										// keys, on all four sides.
										var fmkS = rRd.GetOrDefault<INeedleDataShapeLineKeyLeft>(NeedleDataKind.ShapeLineKeyLeft).GetWriteable();
										var fmSDirect = fmkS.OpenDirectData();
										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && cols[overlayNeedle].Key != 0
											    && fmSDirect[retValNeedle].Key == 0)
											{ fmSDirect[retValNeedle] = cols[overlayNeedle]; }
										}
										fmkS.CloseDirectData(true);
										rRd.Set(NeedleDataKind.ShapeLineKeyLeft, fmkS);
									}
									// ShapeLineKeyRight
									if (!fRd.IsDefault(NeedleDataKind.ShapeLineKeyRight))
									{
										Key16[] cols;
										fRd.GetOrDefault<INeedleDataShapeLineKeyRight>(NeedleDataKind.ShapeLineKeyRight)
										   .TryGetInternalBuffer(out cols);
										var fmkS = rRd.GetOrDefault<INeedleDataShapeLineKeyRight>(NeedleDataKind.ShapeLineKeyRight).GetWriteable();
										var fmSDirect = fmkS.OpenDirectData();
										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && cols[overlayNeedle].Key != 0
											    && fmSDirect[retValNeedle].Key == 0)
											{ fmSDirect[retValNeedle] = cols[overlayNeedle]; }
										}
										fmkS.CloseDirectData(true);
										rRd.Set(NeedleDataKind.ShapeLineKeyRight, fmkS);
									}
									// ShapeLineKeyTop
									if (!fRd.IsDefault(NeedleDataKind.ShapeLineKeyTop))
									{
										Key16[] cols;
										fRd.GetOrDefault<INeedleDataShapeLineKeyTop>(NeedleDataKind.ShapeLineKeyTop)
										   .TryGetInternalBuffer(out cols);
										var fmkS = rRd.GetOrDefault<INeedleDataShapeLineKeyTop>(NeedleDataKind.ShapeLineKeyTop).GetWriteable();
										var fmSDirect = fmkS.OpenDirectData();
										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && cols[overlayNeedle].Key != 0
											    && fmSDirect[retValNeedle].Key == 0)
											{ fmSDirect[retValNeedle] = cols[overlayNeedle]; }
										}
										fmkS.CloseDirectData(true);
										rRd.Set(NeedleDataKind.ShapeLineKeyTop, fmkS);
									}
									// ShapeLineKeyBottom
									if (!fRd.IsDefault(NeedleDataKind.ShapeLineKeyBottom))
									{
										Key16[] cols;
										fRd.GetOrDefault<INeedleDataShapeLineKeyBottom>(NeedleDataKind.ShapeLineKeyBottom)
										   .TryGetInternalBuffer(out cols);
										var fmkS = rRd.GetOrDefault<INeedleDataShapeLineKeyBottom>(NeedleDataKind.ShapeLineKeyBottom).GetWriteable();
										var fmSDirect = fmkS.OpenDirectData();
										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && cols[overlayNeedle].Key != 0
											    && fmSDirect[retValNeedle].Key == 0)
											{ fmSDirect[retValNeedle] = cols[overlayNeedle]; }
										}
										fmkS.CloseDirectData(true);
										rRd.Set(NeedleDataKind.ShapeLineKeyBottom, fmkS);
									}

									// ExpandFlag
									if (!fRd.IsDefault(NeedleDataKind.ExpandFlags))
									{
										ExpandFlags[] colsIn;
										fRd.GetOrDefault<INeedleDataExpandFlag>(NeedleDataKind.ExpandFlags)
										   .TryGetInternalBuffer(out colsIn);

										var ff = rRd.GetOrDefault<INeedleDataExpandFlag>(NeedleDataKind.ExpandFlags).GetWriteable();
										var ffDirect = ff.OpenDirectData();

										// Expand flags overwrite like the fade-out keys, and
										// hasData again tells CloseDirectData whether anything was
										// written.
										var hasData = false;
										for (int overlayNeedle = 0, retValNeedle = pendingForm.LeftBottomFormLocation.X;
										     overlayNeedle < designElControlData.NrOfNeedles
										     && retValNeedle < retVal.NrOfNeedles;
										     ++overlayNeedle, ++retValNeedle)
										{
											// Take only not over written by other commands.
											if (retValNeedle >= 0
											    && colsIn[overlayNeedle] != 0
											    && deleteFlags[retValNeedle] != DeleteFlags.Colors)
											{
												ffDirect[retValNeedle] = colsIn[overlayNeedle];
												hasData = true;
											}
										}
										ff.CloseDirectData(hasData);
										rRd.Set(NeedleDataKind.ExpandFlags, ff);
									}

									// Control data
									foreach (var controlDataKind in fRd.UsedControlData)
									{ rRd.Set(controlDataKind, fRd.GetOrDefault(controlDataKind).GetWriteable()); }
								}
							}
						}
					}
				}
			}

			// The result is returned whether or not either pass ran. With both flags false, it
			// holds only the defaults set at creation.
			return retVal;
		}
	}
}
