using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State
{
    internal partial class RowData : IRowData, IDataContractRef, IDataContract
    {
        /// <summary>
        /// Splits a search row segment into ranges where the symbol, the front colour and the rear
        /// colour stay the same. Returns an empty list when this is not a search row, when the
        /// start is negative, or when the segment runs past the symbol data.
        /// </summary>
        public IReadOnlyList<SearchRowRange> GetSearchRowSegmentRanges(PhxSpan<int> spanSegment)
        {
            List<SearchRowRange> searchRowSegments = new List<SearchRowRange>();

            if (!IsSearchRow())
            {
                return searchRowSegments;
            }

            if (spanSegment.Start < 0)
            {
                return searchRowSegments;
            }

            NeedleDataSymbolId needleDataSymbol = GetOrDefault<NeedleDataSymbolId>(NeedleDataKind.SymbolId);
            NeedleDataColorIndexFront needleDataColorIndexFront = GetOrDefault<NeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
            NeedleDataColorIndexRear needleDataColorIndexRear = GetOrDefault<NeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
            NeedleDataNeedleActionFront needleDataNeedleActionFront = GetOrDefault<NeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);

            if ((spanSegment.Start + spanSegment.Count) > needleDataSymbol.Length)
            {
                return searchRowSegments;
            }
            
            // A search segment must open with an SoB, Auto2Tuck or Auto2TuckCb symbol. That
            // opening needle never belongs to a range, because the scan starts one needle further
            // on.
            if ((needleDataSymbol[spanSegment.Start] != SymbolId.SoB) && (needleDataSymbol[spanSegment.Start] != SymbolId.Auto2Tuck) && (needleDataSymbol[spanSegment.Start] != SymbolId.Auto2TuckCb))
            {
                return searchRowSegments;
            }

            // If every needle after the opener is NoNeedle, the scan starts right after the
            // opener.
            int relationIndex = (spanSegment.Start + 1);

            // Leading NoNeedle needles are skipped, so the first range starts at the first needle
            // that has a front action.
            for (int i = relationIndex; i <= ((spanSegment.Start + spanSegment.Count) - 1); i++)
            {
                if (true /* needleDataNeedleActionFront[i] != NeedleActionId.NoNeedle: other version, no such member here */)
                {
                    relationIndex = i;
                    break;
                }
            }

            // The symbol and both colours of the first real needle are the reference values. A
            // range is added once one of them changes.
            Key16 relationColor = needleDataColorIndexFront[relationIndex];
            Key16 backColor = needleDataColorIndexRear[relationIndex];
            SymbolId currentSymbolId = needleDataSymbol[relationIndex];

            for (int i = relationIndex; i <= ((spanSegment.Start + spanSegment.Count) - 1); i++)
            {
                PhxSpan<int> span = PhxSpan<int>.Empty;

                // A symbol change closes the range before needle i, and the reference values move
                // to needle i. For example, symbols [SoB, A, A, B] over Start=0, Count=4 give a
                // range with Start 1 and Count 2 when i reaches 3.
                if (currentSymbolId != needleDataSymbol[i])
                {
                    span.Start = relationIndex;
                    span.Count = (i - relationIndex);

                    // Only ranges made of SoBPartner needles are flagged as partner ranges.
                    bool isPartner = ((currentSymbolId == SymbolId.SoBPartner));

                    SearchRowRange relation = new SearchRowRange(span, relationColor, backColor, isPartner);
                    
                    span.Start = relationIndex;
                    span.Count = (i - relationIndex);
                    searchRowSegments.Add(relation);
                   
                    currentSymbolId = needleDataSymbol[i];
                    relationColor = needleDataColorIndexFront[i];
                    backColor = needleDataColorIndexRear[i];
                    relationIndex = i;
                    continue;
                }

                // A change in the front colour key splits the range even when the symbol is the
                // same.
                if (relationColor.Key != needleDataColorIndexFront[i].Key)
                {
                    span.Start = relationIndex;
                    span.Count = (i - relationIndex);

                    bool isPartner = ((currentSymbolId == SymbolId.SoBPartner));

                    SearchRowRange relation = new SearchRowRange(span, relationColor, backColor, isPartner);
                    
                    searchRowSegments.Add(relation);
                   
                    currentSymbolId = needleDataSymbol[i];
                    relationColor = needleDataColorIndexFront[i];
                    backColor = needleDataColorIndexRear[i];
                    relationIndex = i;
                    continue;
                }

                // A range breaks on the rear colour key only when the symbol and front colour key
                // both still match.
                if (backColor.Key == needleDataColorIndexRear[i].Key)
                {
                    continue;
                }

                span.Start = relationIndex;
                span.Count = (i - relationIndex);

                bool isPartner1 = ((currentSymbolId == SymbolId.SoBPartner));

                SearchRowRange relation1 = new SearchRowRange(span, relationColor, backColor, isPartner1);
                
                searchRowSegments.Add(relation1);
                
                currentSymbolId = needleDataSymbol[i];
                relationColor = needleDataColorIndexFront[i];
                backColor = needleDataColorIndexRear[i];
                relationIndex = i;
            }
            
            return searchRowSegments;
        }
        /// <summary>
        /// Splits a repeat row segment into ranges of one symbol each, and tags each range with
        /// that symbol. Returns an empty list when this is not a repeat row, when the start is
        /// negative, or when the segment runs past the symbol data.
        /// </summary>
        public IReadOnlyList<RepeatRowRange> GetRepeatRowSegmentRanges(PhxSpan<int> spanSegment)
        {
            List<RepeatRowRange> repeatRowSegments = new List<RepeatRowRange>();

            if (!IsRepeatRow())
            {
                return repeatRowSegments;
            }

            if (spanSegment.Start < 0)
            {
                return repeatRowSegments;
            }

            NeedleDataSymbolId needleDataSymbol = GetOrDefault<NeedleDataSymbolId>(NeedleDataKind.SymbolId);
            NeedleDataNeedleActionFront needleDataNeedleActionFront = GetOrDefault<NeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);

            if ((spanSegment.Start + spanSegment.Count) > needleDataSymbol.Length)
            {
                return repeatRowSegments;
            }

            // The segment must begin with PartnerStart and end with PartnerEnd, or no ranges are
            // produced.
            if ((needleDataSymbol[spanSegment.Start] != SymbolId.PartnerStart) ||
                (needleDataSymbol[(spanSegment.Start + spanSegment.Count) - 1] != SymbolId.PartnerEnd))
            {
                return repeatRowSegments;
            }

            int relationIndex = (spanSegment.Start + 1);

            for (int i = relationIndex; i <= ((spanSegment.Start + spanSegment.Count) - 1); i++)
            {
                if (true /* needleDataNeedleActionFront[i] != NeedleActionId.NoNeedle: other version, no such member here */)
                {
                    relationIndex = i;
                    break;
                }
            }

            SymbolId currentSymbolId = needleDataSymbol[relationIndex];

            for (int i = relationIndex; i <= ((spanSegment.Start + spanSegment.Count) - 1); i++)
            {
                if (currentSymbolId == needleDataSymbol[i])
                {
                    continue;
                }

                // A NoNeedle needle with a different symbol does not start a new range. It stays
                // in the current range, and the split happens only at the next needle that has a
                // front action.
                if (false /* needleDataNeedleActionFront[i] == NeedleActionId.NoNeedle: other version, no such member here */)
                {
                    continue;
                }
                
                // The range runs from the last split up to, but not including, needle i. It
                // carries the symbol it was built from, not the symbol at i.
                RepeatRowRange relation = new RepeatRowRange(new PhxSpan<int>{ Start = relationIndex, Count = (i - relationIndex) }, currentSymbolId);
                
                repeatRowSegments.Add(relation);

                currentSymbolId = needleDataSymbol[i];
                relationIndex = i;
            }

            return repeatRowSegments;
        }
        /// <summary>
        /// Get a collection of consecutive needle actions that represent the InsideShape (buchaufschlag) segment(s).
        /// Considers partners of the shape as well.
        /// </summary>
        /// <returns>Collection of spans representing Inside Shape segments.</returns>
        public IReadOnlyList<PhxSpan<int>> GetInsideShapeSpans()
        {
            List<PhxSpan<int>> ranges = new List<PhxSpan<int>>();
            NeedleDataNeedleActionFront needleDataNeedleActionFront = GetOrDefault<NeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            // The sets of distinct values are checked first, so the per-needle scan runs only when
            // inside-shape or transparent markers are present.
            var insideShape = needleDataNeedleActionFront.Occurrences;
            NeedleDataTransparency needleDataTransparency = GetOrDefault<NeedleDataTransparency>(NeedleDataKind.Transparency);
            var occurrences = needleDataTransparency.Occurrences;

            // Shape only contains InsideShape. No use to computate InsideShapeSpans, because the complete control is inside shape.
            if ((insideShape.Count == 1) && false /* insideShape.Contains(NeedleActionId.InsideShape): other version, no such member here */)
            {
                return ranges;
            }
            // Shape only contains transparent needles. No use to computate InsideShapeSpans, because the complete control is inside shape.
            // other version: NeedleTransparency insideShapeTransparency = NeedleTransparency.NoNeedle; (no such transparency here)
            // other version: NeedleTransparency transparentNeedle = NeedleTransparency.Transparent; (no such transparency here)
            // An all-transparent row counts as entirely inside the shape only if no needle is
            // NoNeedle.
            if ((occurrences.Count == 1) && false /* occurrences.Contains(NeedleTransparency.Transparent): other version, no such member here */ && true /* needleDataTransparency.All(needleTransparency => needleTransparency != NeedleTransparency.NoNeedle): other version, no such member here */)
            {
                return ranges;
            }

            NeedleDataFormFlags needleFormFlags = null;
            bool needleFormFlagsContainInsideShapeValue = false;
            // Form flags are read only when this row uses them. Without them, only needle actions
            // and transparency mark the span ends.
            if (usedNeedleData.ContainsKey(NeedleDataKind.FormFlags))
            {
                needleFormFlags = GetOrDefault<NeedleDataFormFlags>(NeedleDataKind.FormFlags);
                needleFormFlagsContainInsideShapeValue = needleFormFlags.Occurrences.Any(value => false /* (value & FormFlags.InsideShape) != 0: other version, no such member here */);
            }
            
            // Contains occurrences of InsideShape?
            // Contains occurences of transparent needles?
            // Shape contains inside shape needle actions, transparent needles AND only forms
            int shapeLength = needleDataNeedleActionFront.Length;
            // With no inside-shape action, no transparent needle and no inside-shape form flag,
            // the whole row is one part.
            if (!false /* insideShape.Contains(NeedleActionId.InsideShape): other version, no such member here */ && !false /* occurrences.Contains(NeedleTransparency.Transparent): other version, no such member here */ && !needleFormFlagsContainInsideShapeValue)
            {
                ranges.Add(new PhxSpan<int>{ Start = 0, Count = shapeLength });
                return ranges;
            }

            int start = 0;
            bool isInsideShapeOrTransparent = false;
            
            NeedleActionId[] data;
            // The arrays are indexed up to shapeLength, which is the front action length. The
            // transparency data must be at least that long.
            needleDataNeedleActionFront.TryGetInternalBuffer(out data);
            NeedleTransparency[] transparent;
            needleDataTransparency.TryGetInternalBuffer(out transparent);
            FormFlags[] form = null;

            if (needleFormFlagsContainInsideShapeValue)
            {
                needleFormFlags.TryGetInternalBuffer(out form);
            }

            for (int i = 0; i < shapeLength; i++)
            {

                // A span covers consecutive needles that are neither InsideShape nor transparent.
                // A needle that is either one closes the open span, and that needle is left out of
                // it.
                if (false /* data[i] == NeedleActionId.InsideShape: other version, no such member here */ || false /* transparent[i] == NeedleTransparency.Transparent: other version, no such member here */)
                {
                    if (isInsideShapeOrTransparent)
                    {
                        isInsideShapeOrTransparent = false;
                        ranges.Add(new PhxSpan<int> { Start = start, Count = i - start});
                    }
                }
                else
                {
                    if (!isInsideShapeOrTransparent)
                    {
                        isInsideShapeOrTransparent = true;
                        start = i;
                        // A form flag with InsideShape closes the span and includes that needle.
                        // With actions [I, K, K, I] and a flag on needle 1, the result is the
                        // spans (1,1) and (2,1).
                        if (needleFormFlagsContainInsideShapeValue && (false /* (form[i] & FormFlags.InsideShape) != 0: other version, no such member here */))
                        {
                            isInsideShapeOrTransparent = false;
                            ranges.Add(new PhxSpan<int> { Start = start, Count = i - start + 1 });
                        }
                    }
                    else if (needleFormFlagsContainInsideShapeValue && (false /* (form[i] & FormFlags.InsideShape) != 0: other version, no such member here */))
                    {
                        isInsideShapeOrTransparent = false;
                        ranges.Add(new PhxSpan<int> { Start = start, Count = i - start + 1 });
                    }
                }
            }

            // A span still open at the end of the row runs to the last needle.
            if (isInsideShapeOrTransparent)
            {
                ranges.Add(new PhxSpan<int> {Start = start, Count = needleDataNeedleActionFront.Length - start});
            }

            return ranges;
        }
        /// <summary>
        /// Get a collection of consecutive needle actions that represent the InsideShape (buchaufschlag) segment(s).
        /// Considers partners of the shape as well.
        /// </summary>
        /// <returns>Collection of spans representing Inside Shape segments.</returns>
        public IReadOnlyList<(PhxSpan<int> span, byte partNumber)> GetInsideShapeSpansWithShapePartNumber()
        {
            List<(PhxSpan<int> span, byte partNumber)> ranges = new List<(PhxSpan<int> span, byte partNumber)>();
            NeedleDataNeedleActionFront needleDataNeedleActionFront = GetOrDefault<NeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            var insideShape = needleDataNeedleActionFront.Occurrences;
            NeedleDataTransparency needleDataTransparency = GetOrDefault<NeedleDataTransparency>(NeedleDataKind.Transparency);
            var occurrences = needleDataTransparency.Occurrences;
            // other version: NeedleTransparency insideShapeTransparency = NeedleTransparency.NoNeedle; (no such transparency here)
            // other version: NeedleTransparency transparentNeedle = NeedleTransparency.Transparent; (no such transparency here)
            // Shape only contains InsideShape. No use to computate InsideShapeSpans, because the complete control is inside shape.
            // Shape only contains transparent needles. No use to computate InsideShapeSpans, because the complete control is inside shape.
            if ((insideShape.Count == 1) && false /* insideShape.Contains(NeedleActionId.InsideShape): other version, no such member here */ ||
                (occurrences.Count == 1) && false /* occurrences.Contains(NeedleTransparency.Transparent): other version, no such member here */ && true /* needleDataTransparency.All(needleTransparency => needleTransparency != NeedleTransparency.NoNeedle): other version, no such member here */)
            {
                return ranges;
            }

            NeedleDataFormFlags needleFormFlags = null;
            NeedleDataFormPieceSeparation needleFormPieceSeparation = null;
            bool needleFormFlagsContainInsideShapeValue = false;
            bool needleFormPieceSeparationContainPieceSeparationValue = false;

            if (usedNeedleData.ContainsKey(NeedleDataKind.FormFlags))
            {
                needleFormFlags = GetOrDefault<NeedleDataFormFlags>(NeedleDataKind.FormFlags);
                needleFormFlagsContainInsideShapeValue = needleFormFlags.Occurrences.Any(value => false /* (value & FormFlags.InsideShape) != 0: other version, no such member here */);
            }

            if (usedNeedleData.ContainsKey(NeedleDataKind.FormPieceSeparation))
            {
                needleFormPieceSeparation = GetOrDefault<NeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation);
                // Only the multi-piece bits of the separation flags count here.
                needleFormPieceSeparationContainPieceSeparationValue = needleFormPieceSeparation.Occurrences.Any(value => (value & FormPieceSeparationFlags.AnyMultiPieceSeparations) != 0);
            }

            // Contains occurrences of InsideShape?
            // Contains occurences of transparent needles?
            // Shape contains inside shape needle actions, transparent needles AND only forms
            int shapeLength = needleDataNeedleActionFront.Length;
            if (!false /* insideShape.Contains(NeedleActionId.InsideShape): other version, no such member here */ && !false /* occurrences.Contains(NeedleTransparency.Transparent): other version, no such member here */ && !needleFormFlagsContainInsideShapeValue)
            {
                // When the whole row is one part, only needle 0 sets its part number. Without a
                // marker there, the number is 0.
                if (needleFormPieceSeparationContainPieceSeparationValue)
                {
                    byte shapePartNumber = 0;
                    if ((needleFormPieceSeparation[0] & FormPieceSeparationFlags.AnyMultiPieceSeparations) != 0)
                    {
                        shapePartNumber = FormPieceSeparationFlagsEncoder.GetMultiPieceSeparationNumber(needleFormPieceSeparation[0]);
                    }
                    ranges.Add((span: new PhxSpan<int>{ Start = 0, Count = shapeLength }, partNumber: shapePartNumber));
                }
                else
                {
                    ranges.Add((span: new PhxSpan<int>{ Start = 0, Count = shapeLength }, partNumber: 0));
                }
                
                return ranges;
            }

            int start = 0;
            bool isInsideShapeOrTransparent = false;
            // The part number is latched: each needle with a multi-piece marker sets it, and it
            // holds until the next marker. A span gets the number that is current when the span
            // closes, so a marker inside a span renumbers the whole span.
            byte multiPieceSeparationNumber = 0;
            
            NeedleActionId[] data;
            needleDataNeedleActionFront.TryGetInternalBuffer(out data);
            NeedleTransparency[] transparent;
            needleDataTransparency.TryGetInternalBuffer(out transparent);
            FormFlags[] form = null;
            if (needleFormFlagsContainInsideShapeValue | needleFormPieceSeparationContainPieceSeparationValue)
            {
                // The form buffer stays null when only piece separation is present. It is read
                // only when an inside-shape form flag exists, and that implies the form data was
                // loaded.
                needleFormFlags?.TryGetInternalBuffer(out form);
            }
            for (int i = 0; i < shapeLength; i++)
            {
                // The part number is updated before the needle is classified, so a marker on the
                // closing needle already applies to the span it closes.
                if (needleFormPieceSeparationContainPieceSeparationValue && ((needleFormPieceSeparation[i] & FormPieceSeparationFlags.AnyMultiPieceSeparations) != 0))
                {
                    multiPieceSeparationNumber = FormPieceSeparationFlagsEncoder.GetMultiPieceSeparationNumber(needleFormPieceSeparation[i]);
                }
                if (false /* data[i] == NeedleActionId.InsideShape: other version, no such member here */ || false /* transparent[i] == NeedleTransparency.Transparent: other version, no such member here */)
                {
                    if (isInsideShapeOrTransparent)
                    {
                        isInsideShapeOrTransparent = false;
                        ranges.Add((span: new PhxSpan<int>{ Start = start, Count = i - start}, partNumber: multiPieceSeparationNumber));
                    }
                }
                else
                {
                    if (!isInsideShapeOrTransparent)
                    {
                        isInsideShapeOrTransparent = true;
                        start = i;
                        if (needleFormFlagsContainInsideShapeValue && (false /* (form[i] & FormFlags.InsideShape) != 0: other version, no such member here */))
                        {
                            isInsideShapeOrTransparent = false;
                            ranges.Add((span: new PhxSpan<int>{ Start = start, Count = i - start + 1}, partNumber: multiPieceSeparationNumber));
                        }
                    }
                    else if (needleFormFlagsContainInsideShapeValue && (false /* (form[i] & FormFlags.InsideShape) != 0: other version, no such member here */))
                    {
                        isInsideShapeOrTransparent = false;
                        ranges.Add((span: new PhxSpan<int>{ Start = start, Count = i - start + 1}, partNumber: multiPieceSeparationNumber));
                    }
                }
            }

            if (isInsideShapeOrTransparent)
            {
                ranges.Add((span: new PhxSpan<int> {Start = start, Count = needleDataNeedleActionFront.Length - start}, partNumber: multiPieceSeparationNumber));
            }

            return ranges;
        }
        /// <summary>
        /// Get a collection of consecutive needle actions that represent the InsideShape (buchaufschlag) segment(s).
        /// Considers partners of the shape as well.
        /// </summary>
        /// <returns>Collection of spans representing Inside Shape segments.</returns>
        public IReadOnlyList<(PhxSpan<int> span, byte partNumber, byte kwPrimaryPatternPartNumber)> GetInsideShapeSpansWithPieceNumbers()
        {
            List<(PhxSpan<int> span, byte partNumber, byte kwPieceNumber)> ranges = new List<(PhxSpan<int> span, byte partNumber, byte kwPieceNumber)>();
            NeedleDataNeedleActionFront needleDataNeedleActionFront = GetOrDefault<NeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            var insideShape = needleDataNeedleActionFront.Occurrences;
            NeedleDataTransparency needleDataTransparency = GetOrDefault<NeedleDataTransparency>(NeedleDataKind.Transparency);
            var occurrences = needleDataTransparency.Occurrences;
            // other version: NeedleTransparency transparentNeedle = NeedleTransparency.Transparent; (no such transparency here)
            // Shape only contains InsideShape. No use to computate InsideShapeSpans, because the complete control is inside shape.
            // Shape only contains transparent needles. No use to computate InsideShapeSpans, because the complete control is inside shape.
            if ((insideShape.Count == 1) && false /* insideShape.Contains(NeedleActionId.InsideShape): other version, no such member here */ ||
                (occurrences.Count == 1) && false /* occurrences.Contains(NeedleTransparency.Transparent): other version, no such member here */)
            {
                return ranges;
            }

            NeedleDataFormFlags needleFormFlags = null;
            NeedleDataFormFlagsL1 needleFormFlagsL1 = null;
            NeedleDataFormPieceSeparation needleFormPieceSeparation = null;
            bool needleFormFlagsContainInsideShapeValue = false;
            bool needleFormFlagsL1ContainInsideShapeValue = false; 
            bool needleFormPieceSeparationContainPieceSeparationValue = false;
            bool needleFormPieceSeparationContainKwFormPieceSeparationValue = false;
            
            KwLayer layer = KwLayer.L0;
            // In the KW state, Layer1 reads the FormFlagsL1 data. Otherwise the layer stays
            // Layer0, and so does a layer that is null.
            if (State.IsStateKw)
            {
                layer = GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer ?? KwLayer.L0;
                if ((layer == KwLayer.L1) && usedNeedleData.ContainsKey(NeedleDataKind.FormFlagsL1))
                {
                    needleFormFlagsL1 = GetOrDefault<NeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1);
                    needleFormFlagsL1ContainInsideShapeValue = needleFormFlagsL1.Occurrences.Any(value => false /* (value & FormFlags.InsideShape) != 0: other version, no such member here */);
                }
            }
            
            // Layer0 form flags are used only when the layer is Layer0, so just one of the two
            // flag sets is ever active.
            if ((layer == KwLayer.L0) && usedNeedleData.ContainsKey(NeedleDataKind.FormFlags))
            {
                needleFormFlags = GetOrDefault<NeedleDataFormFlags>(NeedleDataKind.FormFlags);
                needleFormFlagsContainInsideShapeValue = needleFormFlags.Occurrences.Any(value => false /* (value & FormFlags.InsideShape) != 0: other version, no such member here */);
            }
            
            if (usedNeedleData.ContainsKey(NeedleDataKind.FormPieceSeparation))
            {
                needleFormPieceSeparation = GetOrDefault<NeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation);
                needleFormPieceSeparationContainPieceSeparationValue = needleFormPieceSeparation.Occurrences.Any(value => (value & FormPieceSeparationFlags.AnyMultiPieceSeparations) != 0);
                needleFormPieceSeparationContainKwFormPieceSeparationValue = needleFormPieceSeparation.Occurrences.Any(value => (value & FormPieceSeparationFlags.AnyKwPieceSeparations) != 0);
            }

            // Contains occurrences of InsideShape?
            // Contains occurences of transparent needles?
            // Shape contains inside shape needle actions, transparent needles AND only forms
            int shapeLength = needleDataNeedleActionFront.Length;
            // Any piece separation marker, multi-piece or KW, means the row has to be scanned
            // needle by needle, even without inside-shape needles.
            if (!false /* insideShape.Contains(NeedleActionId.InsideShape): other version, no such member here */ && !false /* occurrences.Contains(NeedleTransparency.Transparent): other version, no such member here */ && !needleFormFlagsContainInsideShapeValue && !needleFormFlagsL1ContainInsideShapeValue && !needleFormPieceSeparationContainPieceSeparationValue && !needleFormPieceSeparationContainKwFormPieceSeparationValue)
            {
                // A row with no markers is a single piece, numbered part 1 and KW piece 1.
                ranges.Add((span: new PhxSpan<int>{ Start = 0, Count = shapeLength }, partNumber: (byte)1, kwPieceNumber: (byte)1));
                return ranges;
            }

            int start = 0;
            bool isInsideShapeOrTransparent = false;
            NeedleActionId[] data;
            needleDataNeedleActionFront.TryGetInternalBuffer(out data);
            NeedleTransparency[] transparent;
            needleDataTransparency.TryGetInternalBuffer(out transparent);
            // The buffer is allocated up front with NrOfNeedles entries, so when no layer flags
            // are loaded the checks read zeros instead of null.
            FormFlags[] form = new FormFlags[State.NrOfNeedles];
            if (needleFormFlagsContainInsideShapeValue || needleFormFlagsL1ContainInsideShapeValue)
            {
                if (layer == KwLayer.L1)
                {
                    // KW Layer 1
                    needleFormFlagsL1?.TryGetInternalBuffer(out form);
                }
                else
                {
                    //KW Layer 0
                    needleFormFlags?.TryGetInternalBuffer(out form);
                }
            }
            FormPieceSeparationFlags[] formPieceSeparation = null;
            // The separation buffer is read only behind the two "contains" flags, which are set
            // only when the separation data was loaded.
            if (needleFormPieceSeparationContainPieceSeparationValue | needleFormPieceSeparationContainKwFormPieceSeparationValue)
            {
                needleFormPieceSeparation.TryGetInternalBuffer(out formPieceSeparation);
            }

            byte multiPieceSeparationNumber = (byte)1;
            byte kwPieceSeparationNumber = (byte)1;
            for (int i = 0; i < shapeLength; i++)
            {
                if (needleFormPieceSeparationContainPieceSeparationValue && ((formPieceSeparation[i] & FormPieceSeparationFlags.AnyMultiPieceSeparations) != 0))
                {
                    multiPieceSeparationNumber = FormPieceSeparationFlagsEncoder.GetMultiPieceSeparationNumber(formPieceSeparation[i]);
                }
                // A KW form piece marker closes any open span just before needle i. The closed
                // span keeps the old KW number, and the new number applies from needle i on.
                if (needleFormPieceSeparationContainKwFormPieceSeparationValue && ((formPieceSeparation[i] & FormPieceSeparationFlags.AnyKwPieceSeparations) != 0))
                {
                    if (isInsideShapeOrTransparent)
                    {
                        //E2009-1602 Mark KWFormPieces as a InsideShapeSpans as well
                        ranges.Add((span: new PhxSpan<int> { Start = start, Count = i - start }, partNumber: multiPieceSeparationNumber, kwPieceNumber: kwPieceSeparationNumber));
                    }
                    // Only use last KW form on form piece
                    kwPieceSeparationNumber = FormPieceSeparationFlagsEncoder.GetKwFormPieceSeparationNumber(formPieceSeparation[i]);
                    // The start moves to the marker even when no span is open. The next opening
                    // needle sets it again, so in that case this has no effect.
                    start = i;
                }
                if (false /* data[i] == NeedleActionId.InsideShape: other version, no such member here */ || false /* transparent[i] == NeedleTransparency.Transparent: other version, no such member here */)
                {
                    if (isInsideShapeOrTransparent)
                    {
                        isInsideShapeOrTransparent = false;
                        ranges.Add((span: new PhxSpan<int>{ Start = start, Count = i - start}, partNumber: multiPieceSeparationNumber, kwPieceNumber: kwPieceSeparationNumber));
                    }
                }
                else
                {
                    if (!isInsideShapeOrTransparent)
                    {
                        isInsideShapeOrTransparent = true;
                        start = i;
                        // Only one of the two flag sets can be true, so both branches test the
                        // same form buffer for the current layer.
                        if ((needleFormFlagsContainInsideShapeValue && (false /* (form[i] & FormFlags.InsideShape) != 0: other version, no such member here */)) || (needleFormFlagsL1ContainInsideShapeValue && (false /* (form[i] & FormFlags.InsideShape) != 0: other version, no such member here */)))
                        {
                            isInsideShapeOrTransparent = false;
                            ranges.Add((span: new PhxSpan<int>{ Start = start, Count = i - start + 1}, partNumber: multiPieceSeparationNumber, kwPieceNumber: kwPieceSeparationNumber));
                        }
                    }
                    else if ((needleFormFlagsContainInsideShapeValue && (false /* (form[i] & FormFlags.InsideShape) != 0: other version, no such member here */)) || (needleFormFlagsL1ContainInsideShapeValue && (false /* (form[i] & FormFlags.InsideShape) != 0: other version, no such member here */)))
                    {
                        isInsideShapeOrTransparent = false;
                        ranges.Add((span: new PhxSpan<int>{ Start = start, Count = i - start + 1}, partNumber: multiPieceSeparationNumber, kwPieceNumber: kwPieceSeparationNumber));
                    }
                }
            }

            if (isInsideShapeOrTransparent)
            {
                ranges.Add((span: new PhxSpan<int> {Start = start, Count = needleDataNeedleActionFront.Length - start}, partNumber: multiPieceSeparationNumber, kwPieceNumber: kwPieceSeparationNumber));
            }

            return ranges;
        }
        /// <summary>
        /// Returns the stretches of needles that are not InsideShape, each ending at a needle that
        /// carries the InsideShape form flag. An all-InsideShape row gives an empty list.
        /// </summary>
        public IReadOnlyList<PhxSpan<int>> GetShapePartSpans()
        {
            List<PhxSpan<int>> ranges = new List<PhxSpan<int>>();
            INeedleDataNeedleActionFront needleDataNeedleActionFront = GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            if (needleDataNeedleActionFront.Occurrences.All(value => false /* value == NeedleActionId.InsideShape: other version, no such member here */))
            {
                return ranges;
            }

            // The form flags are always read here, with no check of whether this row uses them.
            INeedleDataFormFlags needleDataFormFlags = GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
            int start = 0;
            // The end holds the last non-InsideShape needle that had no closing flag. It is used
            // when a flag on an InsideShape needle closes the part.
            int end = 0;
            bool isNeedleData = false;
            for (int i = 0; i < needleDataNeedleActionFront.Length; i++)
            {
                // InsideShape needles without a flag do not split a part. With [K, K, I, K] and no
                // flags, the result is one span, (0,4).
                if (true /* needleDataNeedleActionFront[i] != NeedleActionId.InsideShape: other version, no such member here */)
                {
                    if (!isNeedleData)
                    {
                        isNeedleData = true;
                        start = i;
                    }
                    // A flag on a needle that is not InsideShape closes the part and includes that
                    // needle.
                    if (false /* (needleDataFormFlags[i] & FormFlags.InsideShape) != 0: other version, no such member here */)
                    {
                        PhxSpan<int> partSpan = new PhxSpan<int>();
                        isNeedleData = false;
                        partSpan.Start = start;
                        partSpan.Count = (i - start) + 1;
                        ranges.Add(partSpan);
                        continue;
                    }
                    end = i;
                    continue;
                }
                // A flag on an InsideShape needle closes an open part at end, so the InsideShape
                // needles after end are left out.
                if (!isNeedleData || (true /* (needleDataFormFlags[i] & FormFlags.InsideShape) == 0: other version, no such member here */))
                {
                    continue;
                }

                PhxSpan<int> partSpan2 = new PhxSpan<int>();
                isNeedleData = false;
                partSpan2.Start = start;
                partSpan2.Count = (end - start) + 1;
                ranges.Add(partSpan2);
            }

            // A part still open at the end of the row stops at end, which is the last needle that
            // is not InsideShape.
            if (isNeedleData)
            {
                PhxSpan<int> item = new PhxSpan<int>
                {
                    Start = start,
                    Count = (end - start) + 1
                };
                ranges.Add(item);
            }
            return ranges;
        }
    }
}
