/*
 * Checks the yarn carrier assignments of one pattern and returns evidence messages for each
 * problem, or a single OK message when no check fails. Run first builds collapsed color spans from
 * the recolor state, expands their colors, assigns carriage directions and creates knit-in and
 * knit-out before any check reads them. The checks then share the span rows and the color factory;
 * each appends to the messages list and reports success as a bool. The collision check hands each
 * row's spans to a YarnCarrierPositionProcessor, which tracks carrier needle positions row by row.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    // ReSharper disable once IdentifierTypo
    internal class FDFTrackAssignmentChecker
    {
        private readonly ISearchQueryBuilder searchSyntaxGenerator;
        private readonly ISinglePatternData pattern;


        /// <summary>
        /// Built from the pattern order. It holds every color entry the checks inspect and is
        /// passed into each span-building step in Run.
        /// </summary>
        private readonly ColorFactory colorFactory;

        /// <summary>
        /// Filled by Run. It is null until Run has been called, so the private checks only work
        /// when called through Run.
        /// </summary>
        SpansOfSinglePattern collapsedRows;

        /// <summary>
        /// Recreated on each Run, so messages from an earlier run are not carried over.
        /// </summary>
        List<EvidenceMessage> messages;

        /// <summary>
        /// Created once per checker. Its per-run state is rebuilt by SetStartPositions inside the
        /// collision check.
        /// </summary>
        private YarnCarrierPositionProcessor positionProcessor;

        internal FDFTrackAssignmentChecker(ISinglePatternData pattern)
        {
            this.pattern = pattern;
            this.searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
            this.colorFactory = new ColorFactory(this.pattern.Order /* , allowInOut: false - other version: the factory here has no knit-in/out option */);
            this.positionProcessor = new YarnCarrierPositionProcessor(this.pattern, this.searchSyntaxGenerator);
        }

        internal IEnumerable<Infrastructure.EvidenceMessage> Run()
        {
            bool overallSuccess = true;

            messages = new List<EvidenceMessage>();

            // Done before any span step, since each of them receives this same factory.
            this.colorFactory.StoreAssignedYarnCarriersAtTechnicColors();

            // -1 loads all rows in one call, and no order error list is passed.
            collapsedRows = YarnColorAndCarrierUtils.FindSpans(pattern.Order.RecolorSlimState,
            pattern.RowIndexsInRecolorSlimState,
            -1,
            colorFactory,
            null,
            YarnColorAndCarrierUtils.FindSpansInputRule.YCColorsDesignColors);

            YarnColorAndCarrierUtils.ExpandColorsOfSpans(collapsedRows, colorFactory, true, null); // Note: CheckWrongEntryAndExitDescriptions is TRUE

            YarnColorAndCarrierUtils.AssignCarriageDirections(collapsedRows, colorFactory);

            // Runs last in the pipeline, so the spans' per-color data is complete before the
            // checks below read it.
            YarnColorAndCarrierUtils.CreateKnitInAndOut(collapsedRows, -1, colorFactory, null);

            // The single & evaluates every check even after one fails, so all problems get their
            // messages. The OK message is added only when every check returns true.
            if (overallSuccess & CheckWrongColors() & CheckUnassignedTechnicColors() & CheckUnassignedPlatingColors() & CheckUnassignedMultisystemColors() & CheckColidingYarnCarriers())
            {
                var messageOK = new CTA_OKMessage(null);
                this.messages.Add(messageOK);
            }

            return this.messages;

        }

        /// <summary>
        /// Makes two passes per row. The first marks each span's knit-in and knit-out on the
        /// carriers; the second knits the spans in order. Marking first means an early span in the
        /// row already sees the fade state of carriers that knit in or out later in that row.
        /// </summary>
        private bool CheckColidingYarnCarriers()
        {
            bool overrallSuccess = true;



            // Resets tracks, carrier positions and the reported-pair sets, so each Run starts with
            // every carrier at its parking position.
            positionProcessor.SetStartPositions(colorFactory);


            for (int rowIndex = 0; rowIndex < collapsedRows.Length; rowIndex++)
            {
                var colorRow = collapsedRows.ColorRow(rowIndex);
                var formRow = collapsedRows.FormRow(rowIndex);

                // Clears the fade flags left over from the previous row before the new row's flags
                // are set.
                positionProcessor.StartNewRow();

                for (int j = 0; j < colorRow.Length; j++)
                {
                    var span = colorRow[j];

                    foreach (LinkedYarnSegmentSpan.PerColorData pcd in span.dataPerColor)
                    {
                        if ((pcd.PerColorFlags & ExpandedColorFlags.KnitingIn) != 0)
                        {
                            // FromColTimes2 and ToColTimes2 hold doubled columns, and integer
                            // division turns, for example, 41 into column 20.
                            positionProcessor.ColorIsKnittingIn(pcd.ExpandedColor.Color, span.FromColTimes2 / 2);
                        }

                        if ((pcd.PerColorFlags & ExpandedColorFlags.KnitingOut) != 0)
                        {
                            positionProcessor.ColorIsKnittingOut(pcd.ExpandedColor.Color, span.ToColTimes2 / 2);
                        }

                    }
                }



                for (int i = 0; i < colorRow.Length; i++)
                {
                    var span1 = colorRow[i];

                    bool tmp = positionProcessor.KnitSpan(span1, formRow, messages);

                    // Keeps going after a failure, so every colliding pair in every row is
                    // reported.
                    overrallSuccess &= tmp;
                }
            }

            return overrallSuccess;

        }

        /// <summary>
        /// For each technic color, collects the colors whose assigned technic index points at it.
        /// No match gives a no-carrier message and more than one gives a too-many message. Each
        /// assigned magazin or yarn color adds a further message, so one technic color can produce
        /// several. Every color is scanned for every technic color, so the cost grows with the
        /// square of the color count.
        /// </summary>
        private bool CheckUnassignedTechnicColors()
        {
            bool overallResult = true;



            foreach (ColorEntry ce in colorFactory.AllColors)
            {
                if (ce.IsTechnic)
                {
                    List<ColorEntry> assignedColors = new List<ColorEntry>();

                    foreach (ColorEntry ce2 in colorFactory.AllColors)
                    {
                        if (ce2.AssginedTechnicColorIndex == ce.ColorIndex)
                        {
                            assignedColors.Add(ce2);
                        }
                    }

                    if (assignedColors.Count == 0)
                    {
                        var m = new CTA_TechnicalColorHasNoYarnCarrierMessage(ce.ColorIndex, null);
                        this.messages.Add(m);
                        overallResult = false;
                    }
                    else if (assignedColors.Count > 1)
                    {
                        // Builds the list of assigned indices for the message; for example,
                        // indices 3, 7 and 12 become "3, 7, 12".
                        string tmp = string.Empty;
                        for (int i = 0; i < assignedColors.Count; i++)
                        {
                            if (i > 0)
                            {
                                tmp += ", ";
                            }
                            tmp += assignedColors[i].ColorIndex.ToString();
                        }

                        var m = new CTA_TechnicalColorIsAssgnedToTooManyColorsMessage(ce.ColorIndex, tmp, null);
                        this.messages.Add(m);
                        overallResult = false;
                    }

                    foreach (ColorEntry ace in assignedColors)
                    {
                        if (ace.IsMagazin)
                        {
                            var m = new CTA_TechnicalColorIsAssgnedToMagazinColorMessage(ce.ColorIndex, ace.ColorIndex, null);
                            this.messages.Add(m);
                            overallResult = false;
                        }
                        else if (ace.IsYarn)
                        {
                            var m = new CTA_TechnicalColorIsAssgnedToYarnColorMessage(ce.ColorIndex, ace.ColorIndex, null);
                            this.messages.Add(m);
                            overallResult = false;
                        }

                    }




                }
            }


            return overallResult;
        }

        /// <summary>
        /// A multisystem color fails when it has no members or when any member is a magazin or yarn
        /// color. A member that is both gets two messages.
        /// </summary>
        private bool CheckUnassignedMultisystemColors()
        {
            bool overallResult = true;

            foreach (ColorEntry ce in colorFactory.AllColors)
            {
                if (ce.IsMultiSystem)
                {
                    // Set only inside the loop, so it stays false only when MemberColors yields
                    // nothing.
                    bool hasMembers = false;
                    foreach (ColorEntry ace in ce.MemberColors)
                    {
                        hasMembers = true;

                        if (ace.IsMagazin)
                        {
                            var m = new CTA_MultisystemColorContainsMagazinColorMessage(ce.Name, ace.ColorIndex, null);
                            this.messages.Add(m);
                            overallResult = false;
                        }

                        if (ace.IsYarn)
                        {
                            var m = new CTA_MultisystemColorContainsYarnColorMessage(ce.Name, ace.ColorIndex, null);
                            this.messages.Add(m);
                            overallResult = false;
                        }
                    }

                    if (!hasMembers)
                    {
                        var m = new CTA_MultisystemColorIsEmptyMessage(ce.Name, null);
                        this.messages.Add(m);
                        overallResult = false;
                    }

                }
            }


            return overallResult;
        }


        /// <summary>
        /// Applies the same rules as the multisystem check to plating colors and their members,
        /// with the plating messages.
        /// </summary>
        private bool CheckUnassignedPlatingColors()
        {
            bool overallResult = true;

            foreach (ColorEntry ce in colorFactory.AllColors)
            {
                if (ce.IsPlating)
                {
                    bool hasMembers = false;
                    foreach (ColorEntry ace in ce.MemberColors)
                    {
                        hasMembers = true;

                        if (ace.IsMagazin)
                        {
                            var m = new CTA_PlatingColorContainsMagazinColorMessage(ce.Name, ace.ColorIndex, null);
                            this.messages.Add(m);
                            overallResult = false;
                        }

                        if (ace.IsYarn)
                        {
                            var m = new CTA_PlatingColorContainsYarnColorMessage(ce.Name, ace.ColorIndex, null);
                            this.messages.Add(m);
                            overallResult = false;
                        }
                    }

                    if (!hasMembers)
                    {
                        var m = new CTA_PlatingColorIsEmptyMessage(ce.Name, null);
                        this.messages.Add(m);
                        overallResult = false;
                    }

                }
            }


            return overallResult;
        }



        /// <summary>
        /// Check for the presence of a magazin or yarn colour.
        /// </summary>
        private bool CheckWrongColors()
        {
            // One set serves both kinds of color, so each color index is reported once, at its
            // first span in row order. Its row is shown one-based.
            HashSet<int> seenBefore = new HashSet<int>();
            bool result = true;

            foreach (var row in collapsedRows.ColorRows)
            {
                foreach (var span in row)
                {
                    // Spans without a color are skipped by this check.
                    if (span.Color != null)
                    {
                        if (span.Color.IsMagazin)
                        {
                            if (!seenBefore.Contains(span.Color.ColorIndex))
                            {
                                // The search rectangle covers the span's own row from its left to
                                // its right column, halving the doubled column values.
                                var m = new CTA_MagazinColorFoundMessage(span.Color.ColorIndex, (int)span.RowNumber + 1, this.pattern.Order.RecolorSlimState,
                                    searchSyntaxGenerator.SearchRectangleByIndex(span.LeftColTimes2 / 2, span.RowNumber, span.RightColTimes2 / 2, span.RowNumber)
                                    , null);
                                this.messages.Add(m);
                                seenBefore.Add(span.Color.ColorIndex);
                                result = false;
                            }
                        }

                        if (span.Color.IsYarn)
                        {
                            if (!seenBefore.Contains(span.Color.ColorIndex))
                            {
                                var m = new CTA_YarnColorFoundMessage(span.Color.ColorIndex, (int)span.RowNumber + 1, this.pattern.Order.RecolorSlimState,
                                    searchSyntaxGenerator.SearchRectangleByIndex(span.LeftColTimes2 / 2, span.RowNumber, span.RightColTimes2 / 2, span.RowNumber)
                                    , null);
                                this.messages.Add(m);
                                seenBefore.Add(span.Color.ColorIndex);
                                result = false;
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
