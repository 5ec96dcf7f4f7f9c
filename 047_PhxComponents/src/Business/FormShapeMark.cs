/*
 * Writes one shape mark into the current form held by a DataReferences instance. WriteShapeMark is
 * the entry point. In raster-form mode it records a form-mark table item and stores that item's
 * key in the form's mark-key layer. Otherwise it resolves the mark's knitting element or pattern
 * element in the current allocation table and hands it to a draw method for a module, a needle
 * action or a pattern element. The draw methods shift the mark's Position by its anchor through
 * UpdatePositionWithAlignment and check the result against the form. They report problems by
 * adding messages to ErrorMessages and write into per-row arrays obtained from the form, guarded
 * by per-cell z-index arrays. Position must be assigned before WriteShapeMark runs, because every
 * path reads it.
 */
using System;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;


namespace Phx.Components.Business;

/// <summary>
/// Pairs one shape-mark table item with the shape line it belongs to, when there is one. All output
/// goes to the form, tables and message list reached through dataReferences. The result therefore
/// depends on which form, table and working mode are current when WriteShapeMark is called, not
/// when the object is built.
/// </summary>
internal class FormShapeMark
{
	/// <summary>
	/// Shared context for every draw path: the current form, the allocation table, the working
	/// mode, the target size, the 1x1 and KW switches, and the ErrorMessages list that collects
	/// every reported problem.
	/// </summary>
	readonly DataReferences dataReferences;

    /// <summary>
    /// The mark being drawn. WriteShapeMark can replace its KnittingElement or PatternElement
    /// reference when key localization is on, so this item is changed in place.
    /// </summary>
    private readonly ITableItemRefShapeMark  shapeMark;

	/// <summary>
	/// No argument is checked here. A null references or shapeMark only fails once a member that
	/// uses it runs.
	/// </summary>
	public FormShapeMark(DataReferences references, ITableItemRefShapeMark shapeMark, ITableItemRefShapeLine line)
	{
		dataReferences = references;
		this.shapeMark = shapeMark;
		this.ShapeLine = line;
	}

    public FormShapeMark(DataReferences references, ITableItemRefShapeMark shapeMark)
        : this(references, shapeMark, null)
    {
    }

	/// <summary>
	/// Reads dataReferences on every access, so it returns whatever shape is current at that moment
	/// rather than the one current at construction.
	/// </summary>
	public ISingleShapeData SingleShape
	{
		get { return this.dataReferences.CurrentSingleShape; }
	}

	/// <summary>
	/// Clamps the mark's stored z-index to at least 1. For example, 0 or -3 gives 1, and 5 stays 5.
	/// The draw methods compare with &lt;=, so a mark with the same z-index as an earlier one still
	/// overwrites it, and the mark drawn later wins on ties.
	/// </summary>
	public int ZIndex
	{
		get
		{
			int zIndex = this.ShapeMark.ZIndex;

			if (zIndex < 1)
				zIndex = 1;

			return zIndex;
		}
	}

	/// <summary>
	/// Anchor point in form cells, before the alignment shift. The draw methods copy X and Y into
	/// locals, so this value is never changed by drawing.
	/// </summary>
	public Position<int> Position { get; set; }

	public UnionKeKeyOrId KnittingElement
	{
		get { return this.shapeMark.KnittingElement; }
	}

    public ITableItemRefShapeMark ShapeMark
    {
        get { return this.shapeMark; }
    }

    /// <summary>
    /// Null when the object was built through the two-argument constructor.
    /// </summary>
    public ITableItemRefShapeLine ShapeLine { get; }

	/// <summary>
	/// Matters only in 1x1 technic (and in non-KW raster mode). When the anchored column is even, a
	/// left half moves one column right and a right half moves one column left. For example, column
	/// 4 becomes 5 for a left half and 3 for a right half, so the mark lands on an odd column.
	/// </summary>
	public bool IsLeftHalf { get; set; }

	/// <summary>
	/// Plain negation, so there is no third state: every mark that is not a left half counts as a
	/// right half.
	/// </summary>
	public bool IsRightHalf
	{
		get { return !this.IsLeftHalf; }
	}

	/// <summary>
	/// Raster-form mode goes straight to DrawFormMarking without any element lookup. Otherwise
	/// MarkContentKind picks the reference to use. A knitting-element reference is tried as a
	/// module first and then as a needle action. Any other kind uses the pattern-element reference.
	/// An empty reference draws nothing and reports nothing.
	/// </summary>
	public void WriteShapeMark()
	{
		if (this.dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForRasterForm)
		{
			this.DrawFormMarking();
            return;
		}

		if (this.shapeMark.MarkContentKind == MarkContentKind.KnittingElement)
		{
			if (this.shapeMark.KnittingElement.IsEmpty)
				return;

			// IsModule is tested before IsNeedleAction, so a reference that matches both is drawn
			// only as a module.
			FormAllocationTable table = this.dataReferences.CurrentKeAndNaTable;

			if (table.IsModule(this.shapeMark.KnittingElement))
			{
				this.DrawKnittingElement(this.shapeMark.KnittingElement);

				// Localization runs after drawing, so DrawKnittingElement still sees the original
				// reference. An id-based reference is then replaced by one built from the module's
				// Key16 key, keeping the knitting technology and mirror kind. A reference that is
				// already a key is left unchanged.
				if (this.dataReferences.IsLocalizeKnittingElementKeys)
				{
                    if (this.shapeMark.KnittingElement.IsId)
                        this.shapeMark.KnittingElement = new UnionKeKeyOrId(
                            (Key16)((IRegionizedModuleData)this.dataReferences.CurrentKeAndNaTable.GetModule(this.shapeMark.KnittingElement).Module).Key.Key,
                            this.shapeMark.KnittingElement.KnittingTechnology,
                            this.shapeMark.KnittingElement.MirrorKind);
                }
                return;
			}

			// Needle actions are looked up only by their Guid, so this test passes
			// KnittingElement.Id rather than the whole reference.
			if (table.IsNeedleAction(this.shapeMark.KnittingElement.Id))
			{
				this.DrawNeedleAction(this.shapeMark.KnittingElement.Id);
                return;
			}

			if (false /* other version: this.dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForPictureCreation */)
            {
                Phx.Components.Data.Position<uint> pattPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(this.Position.X, this.Position.Y);
                if (this.ShapeLine != null)
                    this.dataReferences.ErrorMessages.Add(new RAZ_KnittingElementorNeedleActionMissingMessage(this.ShapeMark.Name, pattPos));
                else
                    this.dataReferences.ErrorMessages.Add(new RAZ_KnittingElementorNeedleActionMissingMessage(this.ShapeMark.Name, pattPos));
                return;
			}
		}
		else
		{
            // Every MarkContentKind other than KnittingElement lands in this branch and uses the
            // pattern-element reference.
            if (this.shapeMark.PatternElement.IsEmpty)
                return;

            this.DrawPatternElement();

            // Same localization as for modules. An id reference is swapped for the pattern
            // element's key, but only when the table resolves the id. An unresolved id stays as it
            // is, after DrawPatternElement has already reported it as missing.
            if (this.dataReferences.IsLocalizeKnittingElementKeys)
            {
                if (this.shapeMark.PatternElement.IsId && dataReferences.CurrentKeAndNaTable.GetPatternElement(this.shapeMark.PatternElement) != null)
                    this.shapeMark.PatternElement = new UnionKeyOrId((Key16)this.dataReferences.CurrentKeAndNaTable.GetPatternElement(this.shapeMark.PatternElement).PatternElement.Key.Key);
            }
        }
	}

	/// <summary>
	/// Writes a needle action into one cell, or two cells in 1x1 technic. The steps run in this
	/// order: look up, shift by the anchor as a 1 × 1 element, range-check y and then x, clamp x to
	/// the target, move to the odd column in 1x1, reject cells whose front action is Not, then
	/// overwrite where the z-index allows. A needle action the table cannot resolve returns without
	/// any message.
	/// </summary>
	private void DrawNeedleAction(Guid id)
	{
		FormNeedleAction needleAction = this.dataReferences.CurrentKeAndNaTable.GetNeedleAction(id);

		if (needleAction == null)
			return;

		Form form = this.dataReferences.CurrentForm;
		int x = this.Position.X;
		int y = this.Position.Y;

		// With a size of 1 × 1, a right anchor moves x one to the left and a top anchor moves y
		// one down. For example, RightTop at (10, 20) gives (9, 19).
		this.UpdatePositionWithAlignment(ref x, ref y, 1, 1);

		// The y message is built with a null position. The x message below uses column 0 of row y
		// to look up its pattern position.
		if ((y < 0) || (y > this.dataReferences.CurrentForm.Height))
		{
			this.dataReferences.ErrorMessages.Add(new RAZ_MarkYPositionOutOfRangeMessage(this.ShapeMark.Name, null));
			return;
		}

        if ((x < 0) || (x > this.dataReferences.CurrentForm.Width))
        {
            Phx.Components.Data.Position<uint> pattPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(0, y);
            this.dataReferences.ErrorMessages.Add(new RAZ_MarkXPositionOutOfRangeMessage(this.ShapeMark.Name, pattPos));
            return;
        }

		// The x check uses >, so x may still equal Form.Width here, and TargetWidth can differ
		// from Width. Clamping keeps x inside the target rows. For example, with TargetWidth 200,
		// x 200 becomes 199.
		if (x >= this.dataReferences.TargetWidth)
			x = this.dataReferences.TargetWidth - 1;

		if (this.dataReferences.Is1x1Technic)
		{
			if ((x % 2) == 0)
				x += this.IsLeftHalf ? +1 : -1;
		}

		// Runs after the 1x1 shift, so it checks the final column. A front action of Not there
		// means the cell is outside the form: the message is added and nothing is written.
		if (this.dataReferences.CurrentForm.NeedleActionFront(y)[x] == NeedleActionId.Not)
        {
            Phx.Components.Data.Position<uint> pattPos = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(x, y);
            dataReferences.ErrorMessages.Add(new RAZ_MarkPositionOutsideFormMessage(this.ShapeMark.Name, pattPos));
            return;
        }

		int zIndex = this.ZIndex;

		// Every per-row layer of row y is fetched up front. The writes below touch only index x,
		// plus x + 1 in 1x1 technic.
		NeedleActionId[] frontBuferLayer = form.NeedleActionFront(y);
		NeedleActionId[] rearBufferLayer = form.NeedleActionRear(y);
		SystemModificationKind[] systemModificationFrontBuffer = form.SystemModificationFront(y);
		SystemModificationKind[] systemModificationRearBuffer = form.SystemModificationRear(y);
		SymbolId[] needleSymbolIdBufferLayer = form.NeedleSymbolId(y);
		KeKey16[] needleKeKeyBufferLayer = form.NeedleKeKey(y);
		ushort[] needleKeOffsetXBufferLayer = form.NeedleKeOffsetX(y);
		ushort[] needleKeOffsetYBufferLayer = form.NeedleKeOffsetY(y);
		int[] needleZIndexBufferLayer = form.NeedleActionZIndex(y);
		JKey16[] jacquardKeyBufferLayer = form.JacquardKey(y);

		// Outside 1x1 technic only column x is written, and only when its stored needle z-index is
		// at most the mark's. The write sets both bed actions from the needle action and clears
		// the symbol, system modifications and element key. It sets both element offsets to
		// ushort.MaxValue and the jacquard key to the special don't-insert key, then claims the
		// cell with this z-index.
		if (!this.dataReferences.Is1x1Technic)
		{
			if (needleZIndexBufferLayer[x] <= zIndex)
			{
				needleSymbolIdBufferLayer[x] = SymbolId.None;
				frontBuferLayer[x] = needleAction.Front;
				rearBufferLayer[x] = needleAction.Rear;
				systemModificationFrontBuffer[x] = SystemModificationKind.None;
				systemModificationRearBuffer[x] = SystemModificationKind.None;
				needleZIndexBufferLayer[x] = zIndex;
				needleKeKeyBufferLayer[x] = KeKey16.Empty;
				needleKeOffsetXBufferLayer[x] = ushort.MaxValue;
				needleKeOffsetYBufferLayer[x] = ushort.MaxValue;
				jacquardKeyBufferLayer[x] = JKey16.SpecialDontInsertFadeOutJacquardKey;
			}
		}
		else
		{
			// In 1x1 technic column x gets exactly the same write as in the branch above.
			if (needleZIndexBufferLayer[x] <= zIndex)
			{
				needleSymbolIdBufferLayer[x] = SymbolId.None;
				frontBuferLayer[x] = needleAction.Front;
				rearBufferLayer[x] = needleAction.Rear;
				systemModificationFrontBuffer[x] = SystemModificationKind.None;
				systemModificationRearBuffer[x] = SystemModificationKind.None;
				needleZIndexBufferLayer[x] = zIndex;
				needleKeKeyBufferLayer[x] = KeKey16.Empty;
				needleKeOffsetXBufferLayer[x] = ushort.MaxValue;
				needleKeOffsetYBufferLayer[x] = ushort.MaxValue;
				jacquardKeyBufferLayer[x] = JKey16.SpecialDontInsertFadeOutJacquardKey;
			}

			// The neighbour column x + 1 is also claimed when it lies inside the target and its
			// z-index allows. It receives the same clearing and z-index but keeps its own needle
			// actions and system modifications. For example, with x 5 and TargetWidth 6, 6 < 6
			// fails, so only column 5 is written.
			if (((x + 1) < dataReferences.TargetWidth) && (needleZIndexBufferLayer[x + 1] <= zIndex))
			{
				needleSymbolIdBufferLayer[x + 1] = SymbolId.None;
				// other version: frontBuferLayer[x + 1] = StateConsts.FadeOutOrProtectEh16bitConfiguration;
				// other version: rearBufferLayer[x + 1] = StateConsts.FadeOutOrProtectEh16bitConfiguration;
				needleZIndexBufferLayer[x + 1] = zIndex;
				needleKeKeyBufferLayer[x + 1] = KeKey16.Empty;
				needleKeOffsetXBufferLayer[x + 1] = ushort.MaxValue;
                needleKeOffsetYBufferLayer[x + 1] = ushort.MaxValue;
				jacquardKeyBufferLayer[x + 1] = JKey16.SpecialDontInsertFadeOutJacquardKey;
			}
		}
	}

	/// <summary>
	/// Copies a whole pattern element into the form. Source row i goes to form row targetY + i.
	/// Columns are clipped on both sides, and rows outside 0 to TargetHeight - 1 are skipped. An
	/// element the table cannot resolve is reported as missing at the mark's unshifted position.
	/// </summary>
	private void DrawPatternElement()
	{
		FormPatternElement formPatternElement = this.dataReferences.CurrentKeAndNaTable.GetPatternElement(this.ShapeMark.PatternElement);

        if (formPatternElement == null)
        {
            Phx.Components.Data.Position<uint> pattPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(this.Position.X, this.Position.Y);
            this.dataReferences.ErrorMessages.Add(new RAZ_KnittingElementorNeedleActionMissingMessage(this.ShapeMark.Name, pattPos));
            return;
		}

		IPatternElementData pe = formPatternElement.PatternElement;
		// Width is shrunk by the clipping below. Height is used only for the alignment shift; the
		// row loop runs over every source row regardless.
		int width = pe.StateData.NrOfNeedles;
		int height = pe.StateData.NrOfRows;

		// True only in yarn-calculation mode when the mark item asks for it. Cells that take this
		// element's color then also get the element's own key as their jacquard key.
		bool isPatternElementJacquardForYarnCalculation = ((ITableItemRefPositionInfoMarkBase)this.shapeMark).IsPatternElementJacquardForYarnCalculation && (this.dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForYarnCalculation);
		Form form = this.dataReferences.CurrentForm;
        int zIndex = this.ZIndex;
        int targetX = this.Position.X;
        int targetY = this.Position.Y;
        int startX = 0;

		// Alignment uses the element's full size. For example, a RightTop anchor at (50, 40) for a
		// 12 × 8 element starts at (38, 32).
		this.UpdatePositionWithAlignment(ref targetX, ref targetY, width, height);

		// Left clipping: source columns that would fall left of 0 are skipped by raising startX.
		// For example, targetX -3 with width 12 gives startX 3, width 9 and targetX 0.
		if (targetX < 0)
		{
			startX += Math.Abs(targetX);
			width -= Math.Abs(targetX);
			targetX = 0;
		}

		int exclusiveEndX = targetX + width;

		// Right clipping to TargetWidth. For example, targetX 195 with width 12 and TargetWidth
		// 200 gives end 207, so width becomes 5 and the end becomes 200. An exact fit (end 200)
		// enters the branch with no change.
		if (exclusiveEndX >= this.dataReferences.TargetWidth)
		{
			width -= (exclusiveEndX - this.dataReferences.TargetWidth);
			exclusiveEndX = targetX + width;
		}

        int y = targetY;

		// y is advanced for every source row, inside the target or not, so each source row always
		// maps to the same form row.
		foreach (IRowData row in pe.StateData.Rows)
		{
			if ((y >= 0) && (y < this.dataReferences.TargetHeight))
			{
				NeedleActionId[] needleActionBufferLayer = form.NeedleActionFront(y);
				NeedleActionId[] needleActionBufferLayerRear = form.NeedleActionRear(y);
				SystemModificationKind[] systemModificationBufferLayer = form.SystemModificationFront(y);
				SystemModificationKind[] systemModificationBufferLayerRear = form.SystemModificationRear(y);
				SymbolId[] needleSymbolIdBufferLayer = form.NeedleSymbolId(y);
				KeKey16[] needleKeKeyBufferLayer = form.NeedleKeKey(y);
				ushort[] needleKeOffsetXBufferLayer = form.NeedleKeOffsetX(y);
				ushort[] needleKeOffsetYBufferLayer = form.NeedleKeOffsetY(y);
				int[] needleZIndexBufferLayer = form.NeedleActionZIndex(y);
				Key16[] colorKeyBufferLayer = form.ColorIndexFront(y);
				Key16[] rearColorKeyBufferLayer = form.ColorIndexRear(y);
				int[] colorZIndexBufferLayer = form.ColorZIndex(y);
				Key16[] stitchLengthKeyBufferLayer = form.StitchLengthIndexFront(y);
				int[] stitchLengthFrontZIndex = form.StitchLengthFrontZIndex(y);
				Key16[] rearStitchLengthKeyBufferLayer = form.StitchLengthIndexRear(y);
				int[] stitchLengthRearZIndex = form.StitchLengthRearZIndex(y);
				JKey16[] jacquardKeyBufferLayer = form.JacquardKey(y);

				// Each source layer is fetched with GetOrDefault and its array taken through
				// TryGetInternalBuffer. The return values are not checked, so each row must supply
				// every layer read below, at least startX + width long.
				row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] internalSymbolBuffer);

				row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] internalNeedleActionFrontBuffer);

				row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] internalNeedleActionRearBuffer);

				row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).TryGetInternalBuffer(out SystemModificationKind[] internalSystemModificationFrontBuffer);

				row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).TryGetInternalBuffer(out SystemModificationKind[] internalSystemModificationRearBuffer);

				row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] internalKeBuffer);

				row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out ushort[] internalKeOffsetXBuffer);

				row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out ushort[] internalKeOffsetYBuffer);

				row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] internalColorFrontBuffer);

				row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] internalColorRearBuffer);

				row.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out Key16[] internalStitchLengthFrontBuffer);

				row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out Key16[] internalStitchLengthRearBuffer);

				row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out NeedleTransparency[] transparency);

				row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out JKey16[] internalJacquardKeyBuffer);

				// c walks form columns and ic the matching source columns. The loop also stops at
				// the form row's length.
				for (int c = targetX, ic = startX; (c < exclusiveEndX) && (c < needleZIndexBufferLayer.Length); c++, ic++)
				{
					if (c >= 0)
					{
						// InsideForm cells copy content; Transparent cells clear every layer they
						// win on z-order; any other transparency value leaves the form cell
						// untouched.
						if (transparency[ic] == NeedleTransparency.InsideForm)
						{
							// The needle layer group is replaced as a whole when the form cell's
							// needle z-index is at most the mark's.
							if (needleZIndexBufferLayer[c] <= zIndex)
							{
								if ((true /* other version: internalNeedleActionFrontBuffer[ic] != NeedleActionId.Fadeout */))
								{
									needleSymbolIdBufferLayer[c] = internalSymbolBuffer[ic];
									needleActionBufferLayer[c] = internalNeedleActionFrontBuffer[ic];
									needleActionBufferLayerRear[c] = internalNeedleActionRearBuffer[ic];
									systemModificationBufferLayer[c] = internalSystemModificationFrontBuffer[ic];
									systemModificationBufferLayerRear[c] = internalSystemModificationRearBuffer[ic];
									needleZIndexBufferLayer[c] = zIndex;
									needleKeKeyBufferLayer[c] = internalKeBuffer[ic];
									needleKeOffsetXBufferLayer[c] = internalKeOffsetXBuffer[ic];
									needleKeOffsetYBufferLayer[c] = internalKeOffsetYBuffer[ic];

									if ((internalJacquardKeyBuffer[ic].Key == 0)
										&& ((true /* other version: internalNeedleActionFrontBuffer[ic] != NeedleActionId.Fadeout */) || (true /* other version: internalNeedleActionRearBuffer[ic] != NeedleActionId.Fadeout */) || (internalKeBuffer[ic].Key != 0)))
									{
										jacquardKeyBufferLayer[c] = JKey16.SpecialDontInsertFadeOutJacquardKey;
									}
									else
									{
										jacquardKeyBufferLayer[c] = internalJacquardKeyBuffer[ic];
									}
								}
							}

							// Color, front stitch length and rear stitch length each have their
							// own z-index. Each is written only where the source key is not 0, so
							// other source cells leave what earlier marks put there. The rear
							// color is copied along with the front color, whatever its own key.
							if ((internalColorFrontBuffer[ic].Key != 0) && (colorZIndexBufferLayer[c] <= zIndex))
							{
								colorKeyBufferLayer[c] = internalColorFrontBuffer[ic];
								rearColorKeyBufferLayer[c] = internalColorRearBuffer[ic];
								colorZIndexBufferLayer[c] = zIndex;

								// Runs after the needle copy, so in yarn-calculation mode this key
								// replaces any jacquard key set for the same cell above.
								if (isPatternElementJacquardForYarnCalculation)
									jacquardKeyBufferLayer[c] = new JKey16 { Key = pe.Key.Key };
							}

							if ((internalStitchLengthFrontBuffer[ic].Key != 0) && (stitchLengthFrontZIndex[c] <= zIndex))
							{
								stitchLengthKeyBufferLayer[c] = internalStitchLengthFrontBuffer[ic];
								stitchLengthFrontZIndex[c] = zIndex;
							}

							if ((internalStitchLengthRearBuffer[ic].Key != 0) && (stitchLengthRearZIndex[c] <= zIndex))
							{
								rearStitchLengthKeyBufferLayer[c] = internalStitchLengthRearBuffer[ic];
								stitchLengthRearZIndex[c] = zIndex;
							}
						}
						else if (transparency[ic] == NeedleTransparency.Transparent)
						{
							// Needle actions become Not here. A later needle-action or raster form
							// mark that lands on such a cell is therefore reported as outside the
							// form.
							if (needleZIndexBufferLayer[c] <= zIndex)
							{
								needleSymbolIdBufferLayer[c] = SymbolId.None;
								needleActionBufferLayer[c] = NeedleActionId.Not;
								needleActionBufferLayerRear[c] = NeedleActionId.Not;
								systemModificationBufferLayer[c] = SystemModificationKind.None;
								systemModificationBufferLayerRear[c] = SystemModificationKind.None;
								needleZIndexBufferLayer[c] = zIndex;
								needleKeKeyBufferLayer[c] = KeKey16.Empty;
								needleKeOffsetXBufferLayer[c] = ushort.MaxValue;
								needleKeOffsetYBufferLayer[c] = ushort.MaxValue;
								jacquardKeyBufferLayer[c] = JKey16.Empty;
							}

							// Unlike the InsideForm case, color and stitch lengths are cleared
							// without any source-key test; only their z-indexes decide.
							if (colorZIndexBufferLayer[c] <= zIndex)
							{
								colorKeyBufferLayer[c] = Key16.Empty;
								rearColorKeyBufferLayer[c] = Key16.Empty;
								colorZIndexBufferLayer[c] = zIndex;
							}

							if (stitchLengthFrontZIndex[c] <= zIndex)
							{
								stitchLengthKeyBufferLayer[c] = Key16.Empty;
								stitchLengthFrontZIndex[c] = zIndex;
							}

							if (stitchLengthRearZIndex[c] <= zIndex)
							{
								rearStitchLengthKeyBufferLayer[c] = Key16.Empty;
								stitchLengthRearZIndex[c] = zIndex;
							}
						}
					}
				}

				// Control data is copied for every row inside the target height, even when none of
				// its columns fell inside the width.
				if (row.UsedControlData.Length != 0)
					row.CopyControlDataTo(form.GetRowByIndexForControlData(y));
			}

			y++; 
		}
    }

	/// <summary>
	/// An empty reference returns silently. A reference the table cannot resolve is reported as
	/// missing at the mark's unshifted position.
	/// </summary>
	private void DrawKnittingElement(UnionKeKeyOrId uik)
	{
		if (uik.IsEmpty)
			return;

		FormModule formModule = this.dataReferences.CurrentKeAndNaTable.GetModule(uik);

        if (formModule == null)
        {
            Phx.Components.Data.Position<uint> pattPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(this.Position.X, this.Position.Y);
            this.dataReferences.ErrorMessages.Add(new RAZ_KnittingElementorNeedleActionMissingMessage(this.ShapeMark.Name, pattPos));
            return;
        }

        switch (((IRegionizedModuleData)formModule.Module).ModuleType)
		{
			// other version: case ModuleTypes.Repeat:
			// other version: case ModuleTypes.Fillin:
			// other version: case ModuleTypes.DoubleFrontRepeat:
			// other version: case ModuleTypes.PicotElement:
			// other version: case ModuleTypes.MeshCellElement:
				// other version: break;
			default:
                Phx.Components.Data.Position<uint> wrongPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(this.Position.X, this.Position.Y);
                this.dataReferences.ErrorMessages.Add(new RAZ_MarkWrongTypeOfKnittingElementMessage(this.ShapeMark.Name, formModule.Module.MetaData.Name, wrongPos));
				return;
		}

		if (formModule.Module.MetaData.ValidOfVersion < 0)
		{
            Phx.Components.Data.Position<uint> invalidPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(this.Position.X, this.Position.Y);
            this.dataReferences.ErrorMessages.Add(new RAZ_MarkInvalidKnittingElementMessage(this.ShapeMark.Name, formModule.Module.MetaData.Name, invalidPos));
			return;
		}

		Form form = this.dataReferences.CurrentForm;
		int zIndex = this.ZIndex;
		int targetX = this.Position.X;
		int targetY = this.Position.Y;

        if (false /* other version: ((IRegionizedModuleData)formModule.Module).ModuleType == ModuleTypes.Repeat */)
		{
			bool isMirror = this.ShapeMark.MirrorKind == MirrorKind.Mirrored;
			IRegionizedModuleData regModuleData = formModule.GetRegionizedModuleDataByRule(uik, this.dataReferences.Is1x1Technic, isMirror, out ModuleRegionKind _);
			if (regModuleData == null)
			{
				Phx.Components.Data.Position<uint> wrongPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(this.Position.X, this.Position.Y);
				this.dataReferences.ErrorMessages.Add(new RAZ_MarkWrongTypeOfKnittingElementMessage(this.ShapeMark.Name, formModule.Module.MetaData.Name, wrongPos));
				return;
			}
			if (regModuleData.StateData.NrOfDesignRows < 1)
			{
				Phx.Components.Data.Position<uint> wrongPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(this.Position.X, this.Position.Y);
				this.dataReferences.ErrorMessages.Add(new RAZ_MarkWrongTypeOfKnittingElementMessage(this.ShapeMark.Name, formModule.Module.MetaData.Name, wrongPos));
				return;
			}

			IModuleStateData data = regModuleData.StateData;
			int width = data.NrOfNeedles;
			int height = data.NrOfDesignRows;
			int startX = 0;

			this.UpdatePositionWithAlignment(ref targetX, ref targetY, width, height);

			if (targetX < 0)
			{
				startX += Math.Abs(targetX);
				width -= Math.Abs(targetX);
				targetX = 0;
			}

			int exclusiveEndX = targetX + width;

			if (exclusiveEndX >= this.dataReferences.TargetWidth)
			{
				width -= (exclusiveEndX - this.dataReferences.TargetWidth);
				exclusiveEndX = targetX + width;
			}

			if ((targetY < 0) || (targetY > this.dataReferences.CurrentForm.Height))
			{
				this.dataReferences.ErrorMessages.Add(new RAZ_MarkYPositionOutOfRangeMessage(this.ShapeMark.Name, null));
				return;
			}

			if ((exclusiveEndX < 0) || (targetX > this.dataReferences.CurrentForm.Width))
			{
				Phx.Components.Data.Position<uint> pattPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(0, targetY);
				this.dataReferences.ErrorMessages.Add(new RAZ_MarkXPositionOutOfRangeMessage(this.ShapeMark.Name, pattPos));
				return;
			}

			// höhe beachten
			int y = targetY;

			foreach (IRowData row in data.DesignRows)
			{
				if ((y >= 0) && (y < this.dataReferences.TargetHeight))
				{
					NeedleActionId[] needleActionBufferLayer = form.NeedleActionFront(y);
					NeedleActionId[] needleActionBufferLayerRear = form.NeedleActionRear(y);
					SystemModificationKind[] systemModificationFrontBuffer = form.SystemModificationFront(y);
					SystemModificationKind[] systemModificationRearBuffer = form.SystemModificationRear(y);
					SymbolId[] needleSymbolIdBufferLayer = form.NeedleSymbolId(y);
					KeKey16[] needleKeKeyBufferLayer = form.NeedleKeKey(y);
					ushort[] needleKeOffsetXBufferLayer = form.NeedleKeOffsetX(y);
					ushort[] needleKeOffsetYBufferLayer = form.NeedleKeOffsetY(y);
					int[] needleZIndexBufferLayer = form.NeedleActionZIndex(y);
					Key16[] colorKeyBufferLayer = form.ColorIndexFront(y);
					Key16[] rearColorKeyBufferLayer = form.ColorIndexRear(y);
					int[] colorZIndexBufferLayer = form.ColorZIndex(y);
					Key16[] stitchLengthKeyBufferLayer = form.StitchLengthIndexFront(y);
					Key16[] rearStitchLengthKeyBufferLayer = form.StitchLengthIndexRear(y);
					int[] stitchLengthFrontZIndex = form.StitchLengthFrontZIndex(y);
					int[] stitchLengthRearZIndex = form.StitchLengthRearZIndex(y);
					JKey16[] jacquardKeyBufferLayer = form.JacquardKey(y);

					row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] internalSymbolBuffer);

					row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] internalNeedleActionFrontBuffer);

					row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] internalNeedleActionRearBuffer);

					row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).TryGetInternalBuffer(out SystemModificationKind[] internalSystemModificationFrontBuffer);

					row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).TryGetInternalBuffer(out SystemModificationKind[] internalSystemModificationRearBuffer);

					row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] internalColorFrontBuffer);

					row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] internalColorRearBuffer);

					row.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out Key16[] internalStitchLengthFrontBuffer);

					row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out Key16[] internalStitchLengthRearBuffer);

					for (int c = targetX, ic = startX; (c < exclusiveEndX) && (c < needleZIndexBufferLayer.Length); c++, ic++)
					{
						if (c >= 0)
						{
							if (needleZIndexBufferLayer[c] <= zIndex)
							{
								needleSymbolIdBufferLayer[c] = internalSymbolBuffer[ic];
								needleActionBufferLayer[c] = internalNeedleActionFrontBuffer[ic];
								needleActionBufferLayerRear[c] = internalNeedleActionRearBuffer[ic];
								systemModificationFrontBuffer[c] = internalSystemModificationFrontBuffer[ic];
								systemModificationRearBuffer[c] = internalSystemModificationRearBuffer[ic];
								needleZIndexBufferLayer[c] = zIndex;
								needleKeKeyBufferLayer[c] = regModuleData.Key;
								needleKeOffsetXBufferLayer[c] = (ushort)ic;
								needleKeOffsetYBufferLayer[c] = (ushort)(row.VisualRowNumber - 1);
								jacquardKeyBufferLayer[c] = JKey16.SpecialDontInsertFadeOutJacquardKey;
							}

							if (colorZIndexBufferLayer[c] <= zIndex)
							{
								if (internalColorFrontBuffer[ic].Key != 0)
								{
									colorKeyBufferLayer[c] = internalColorFrontBuffer[ic];
									rearColorKeyBufferLayer[c] = internalColorRearBuffer[ic];
									colorZIndexBufferLayer[c] = zIndex;
								}
							}

							if (stitchLengthFrontZIndex[c] <= zIndex)
							{
								if (internalStitchLengthFrontBuffer[ic].Key != 0)
								{
									stitchLengthKeyBufferLayer[c] = internalStitchLengthFrontBuffer[ic];
									stitchLengthFrontZIndex[c] = zIndex;
								}
							}

							if (stitchLengthRearZIndex[c] <= zIndex)
							{
								if (internalStitchLengthRearBuffer[ic].Key != 0)
								{
									rearStitchLengthKeyBufferLayer[c] = internalStitchLengthRearBuffer[ic];
									stitchLengthRearZIndex[c] = zIndex;
								}
							}
						}
					}

					if (row.UsedControlData.Length != 0)
						row.CopyControlDataTo(form.GetRowByIndexForControlData(y));
				}

				y++;
			}
        }
		else
		{
			this.UpdatePositionWithAlignment(ref targetX, ref targetY, 1, 1);

			if ((targetY < 0) || (targetY > this.dataReferences.CurrentForm.Height))
			{
				this.dataReferences.ErrorMessages.Add(new RAZ_MarkYPositionOutOfRangeMessage(this.ShapeMark.Name, null));
				return;
			}

			if ((targetX < 0) || (targetX > this.dataReferences.CurrentForm.Width))
			{
				Phx.Components.Data.Position<uint> pattPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(0, targetY);
				this.dataReferences.ErrorMessages.Add(new RAZ_MarkXPositionOutOfRangeMessage(this.ShapeMark.Name, pattPos));
				return;
			}

			if (targetX >= this.dataReferences.TargetWidth)
				targetX = this.dataReferences.TargetWidth - 1;

			if (this.dataReferences.Is1x1Technic)
			{
				if ((targetX % 2) == 0)
					targetX += this.IsLeftHalf ? +1 : -1;
			}

			if (this.dataReferences.CurrentForm.NeedleActionFront(targetY)[targetX] == NeedleActionId.Not)
			{
				Phx.Components.Data.Position<uint> pattPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(targetX, targetY);
				this.dataReferences.ErrorMessages.Add(new RAZ_MarkPositionOutsideFormMessage(this.ShapeMark.Name, pattPos));
				return;
			}

			bool isMirror = this.ShapeMark.MirrorKind == MirrorKind.Mirrored;
			IRegionizedModuleData regModuleData = formModule.GetRegionizedModuleDataByRule(uik, this.dataReferences.Is1x1Technic, isMirror, out ModuleRegionKind _);

			if (regModuleData == null)
			{
				Phx.Components.Data.Position<uint> pattPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(this.Position.X, this.Position.Y);
				this.dataReferences.ErrorMessages.Add(new RAZ_MarkWrongTypeOfKnittingElementMessage(this.ShapeMark.Name, formModule.Module.MetaData.Name, pattPos));
				return;
			}

			KeKey16[] formModuleKeyBufferLayer = form.FormModuleKey(targetY);
			formModuleKeyBufferLayer[targetX] = regModuleData.Key;
		}
	}

	/// <summary>
	/// Turns the anchor point into the element's starting corner. LeftBottom leaves the point as it
	/// is. A right anchor subtracts the width from x, and a top anchor subtracts the height from y.
	/// For example, RightBottom at (30, 10) with width 4 gives (26, 10). Any other Alignment throws
	/// NotSupportedException. No method in this class catches it, so it ends WriteShapeMark.
	/// </summary>
	private void UpdatePositionWithAlignment(ref int targetX, ref int targetY, int markElementWidth, int markElementHeight)
	{
		switch (this.shapeMark.Alignment)
		{
			case ShapeSideAnchor.LeftBottom:
				break;
			case ShapeSideAnchor.LeftTop:
				targetY -= markElementHeight;
				break;
			case ShapeSideAnchor.RightBottom:
				targetX -= markElementWidth;
				break;
			case ShapeSideAnchor.RightTop:
				targetX -= markElementWidth;
				targetY -= markElementHeight;
				break;
			default:
				throw new NotSupportedException("Invalid alignment");
		}
	}

    /// <summary>
    /// Raster-form path. Instead of drawing element content, it creates a form-mark table item that
    /// carries the mark's references, anchor and offsets, and stores that item's key in the form's
    /// mark-key layer at the resolved cell. It returns only when both references are empty; one
    /// non-empty reference is enough.
    /// </summary>
    private void DrawFormMarking()
    {
        if (ShapeMark.KnittingElement.IsEmpty)
        {
            if (shapeMark.PatternElement.IsEmpty)
                return;
        }

        // The source table comes from dataReferences and the target table from the current target
        // pattern element. When the two are different objects, the target also receives PhxClone
        // of the new item.
        Phx.Components.Data.PatternData.Tables.ITableRefFormMarks sourceTable = dataReferences.TableFormMarks;
        Phx.Components.Data.PatternData.Tables.ITableRefFormMarks targetTable = ((IFormDataTablePresenter)dataReferences.CurrentTargetPatternElement).TableFormMarks;

        Form form = dataReferences.CurrentForm;
        int x = Position.X;
        int y = Position.Y;
        UpdatePositionWithAlignment(ref x, ref y, 1, 1);

        if ((y < 0) || (y > dataReferences.CurrentForm.Height))
        {
            dataReferences.ErrorMessages.Add(new RAZ_MarkYPositionOutOfRangeMessage(ShapeMark.Name, null));
            return;
        }

        // As in DrawNeedleAction, the x check allows x == Width, which the clamp below brings back
        // to TargetWidth - 1.
        if ((x < 0) || (x > dataReferences.CurrentForm.Width))
        {
            Phx.Components.Data.Position<uint> pattPos = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(0, y);
            dataReferences.ErrorMessages.Add(new RAZ_MarkXPositionOutOfRangeMessage(ShapeMark.Name, pattPos));
            return;
        }

        if (x >= dataReferences.TargetWidth)
            x = dataReferences.TargetWidth - 1;

        // The column correction depends on IsKW. Without KW, the 1x1 odd-column rule applies. With
        // KW, the layer the rasterized shape's base element wants at x is compared with the form
        // column's layer. Wanting L0 on an L1 column moves one right, and wanting L1 on an L0
        // column moves one left. Any other combination keeps x.
        if (dataReferences.IsKW == false)
        {
            if (dataReferences.Is1x1Technic)
            {
                if ((x % 2) == 0)
                    x += IsLeftHalf ? +1 : -1;
            }
        }
        else
        {
            RasterFormMode maskMode = dataReferences.CurrentRasterizeSingleShape.BaseShapeElement.GetTargetKwLayerForPosition(x);

            if (maskMode == RasterFormMode.L0)
            {
                if (form.GetColumnKwLayer(x) == KwLayer.L1)
                    x++;
            }
            else if (maskMode == RasterFormMode.L1)
            {
                if (form.GetColumnKwLayer(x) == KwLayer.L0)
                    x--;
            }
        }

        // Checked after the column correction, so a shift onto a column whose front action is Not
        // is rejected.
        if (dataReferences.CurrentForm.NeedleActionFront(y)[x] == NeedleActionId.Not)
        {
            Phx.Components.Data.Position<uint> pattPos = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(x, y);
            dataReferences.ErrorMessages.Add(new RAZ_MarkPositionOutsideFormMessage(ShapeMark.Name, pattPos));
            return;
        }

        Key16[] internalFormMarkBuffer = form.FormMarkKey(y);

        // GetNextFreeKey is called before Add, so no other item may be added to sourceTable
        // between these calls.
        ITableItemRefFormMarks formMark = sourceTable.CreateItem();

        formMark.Key = sourceTable.GetNextFreeKey();
        formMark.KnittingElement = shapeMark.KnittingElement;
        formMark.PatternElement = shapeMark.PatternElement;

        // Only Free marks keep their stitch offset at the shape line, cast to short. Every other
        // kind stores the offset 0, 0.
        if (shapeMark.ShapeMarkKind == ShapeMarkKind.Free)
        {
            formMark.OffsetX = (short)shapeMark.OffsetInStitchesAtShapeLine.X;
            formMark.OffsetY = (short)shapeMark.OffsetInStitchesAtShapeLine.Y;
        }
        else
        {
            formMark.OffsetX = 0;
            formMark.OffsetY = 0;
        }
        formMark.Anchor = shapeMark.Alignment;
        sourceTable.Add(formMark);

        if (sourceTable != targetTable)
            targetTable.Add(formMark.PhxClone());

        // Written last, after the item is in the table, so the form cell only refers to a key that
        // already exists in sourceTable.
        internalFormMarkBuffer[x] = formMark.Key;
    }
}
