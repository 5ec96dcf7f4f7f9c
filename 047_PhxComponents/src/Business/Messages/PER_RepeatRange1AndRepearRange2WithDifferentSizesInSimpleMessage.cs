/*
 * Builds a PER evidence message reporting that RepeatRange1 and RepeatRange2 of a simple
 * repetition differ in size. Each constructor records the four dimensions twice: as string
 * parameters for the message text and as integer properties for code that inspects the message.
 * The three constructors then fill the back-references the same way as the sibling messages: one
 * query with an optional position, a query list with one required position, or a query list with
 * an optional sequence of typed pins. All three pass true as a third argument to the base
 * constructor.
 */
using System.Collections.Generic;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using EvidenceMessage = Phx.Components.Infrastructure.EvidenceMessage;
using Position = Phx.Components.Data.Position<uint>;

namespace Phx.Components.Business.Messages;

public sealed class PER_RepeatRange1AndRepearRange2WithDifferentSizesInSimpleMessage : EvidenceMessage
{
    public PER_RepeatRange1AndRepearRange2WithDifferentSizesInSimpleMessage(int WidthOfRepeatRange1, int HeightOfRepeatRange1,
        int WidthOfRepeatRange2, int HeightOfRepeatRange2, object context, string selectionQuery, Position? pinPosition)
    : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_RepeatRange1AndRepearRange2WithDifferentSizesInSimple, true)
    {
        // Parameters are added in the order rr1 width, rr1 height, rr2 width, rr2 height; for rr1
        // of 8×4 and rr2 of 8×6 they become "8", "4", "8", "6".
        AddParameter("WidthOfRepeatRange1", WidthOfRepeatRange1.ToString());
        AddParameter("HeightOfRepeatRange1", HeightOfRepeatRange1.ToString());
        AddParameter("WidthOfRepeatRange2", WidthOfRepeatRange2.ToString());
        AddParameter("HeightOfRepeatRange2", HeightOfRepeatRange2.ToString());
        this.WidthOfRepeatRange1 = WidthOfRepeatRange1;
        this.HeightOfRepeatRange1 = HeightOfRepeatRange1;
        this.WidthOfRepeatRange2 = WidthOfRepeatRange2;
        this.HeightOfRepeatRange2 = HeightOfRepeatRange2;

        // A pin is added only when the optional position has a value, and it gets no control-data
        // kind.
        if (pinPosition.HasValue) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));

        // The placeholders {0} to {3} follow the same order as the AddParameter calls, so change
        // the two together.
        DevelopmentMessage = "Different sizes of RepeatRange1 and RepeatRange2: rr1: w={0} h={1} " +
            "rr2: w={2} h={3}\nRepeatRange1 and RepeatRange2 must habe the same size.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PER_RepeatRange1AndRepearRange2WithDifferentSizesInSimpleMessage(int WidthOfRepeatRange1, int HeightOfRepeatRange1,
        int WidthOfRepeatRange2, int HeightOfRepeatRange2, object context, IEnumerable<string> selectionQueryList, Position pinPosition)
    : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_RepeatRange1AndRepearRange2WithDifferentSizesInSimple, true)
    {
        AddParameter("WidthOfRepeatRange1", WidthOfRepeatRange1.ToString());
        AddParameter("HeightOfRepeatRange1", HeightOfRepeatRange1.ToString());
        AddParameter("WidthOfRepeatRange2", WidthOfRepeatRange2.ToString());
        AddParameter("HeightOfRepeatRange2", HeightOfRepeatRange2.ToString());
        this.WidthOfRepeatRange1 = WidthOfRepeatRange1;
        this.HeightOfRepeatRange1 = HeightOfRepeatRange1;
        this.WidthOfRepeatRange2 = WidthOfRepeatRange2;
        this.HeightOfRepeatRange2 = HeightOfRepeatRange2;
        // This overload always stores the one required position as a pin.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Different sizes of RepeatRange1 and RepeatRange2: rr1: w={0} h={1} " +
            "rr2: w={2} h={3}\nRepeatRange1 and RepeatRange2 must habe the same size.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PER_RepeatRange1AndRepearRange2WithDifferentSizesInSimpleMessage(int WidthOfRepeatRange1, int HeightOfRepeatRange1,
        int WidthOfRepeatRange2, int HeightOfRepeatRange2, object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? Type)>? pinPositions)
    : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_RepeatRange1AndRepearRange2WithDifferentSizesInSimple, true)
    {
        AddParameter("WidthOfRepeatRange1", WidthOfRepeatRange1.ToString());
        AddParameter("HeightOfRepeatRange1", HeightOfRepeatRange1.ToString());
        AddParameter("WidthOfRepeatRange2", WidthOfRepeatRange2.ToString());
        AddParameter("HeightOfRepeatRange2", HeightOfRepeatRange2.ToString());
        this.WidthOfRepeatRange1 = WidthOfRepeatRange1;
        this.HeightOfRepeatRange1 = HeightOfRepeatRange1;
        this.WidthOfRepeatRange2 = WidthOfRepeatRange2;
        this.HeightOfRepeatRange2 = HeightOfRepeatRange2;

        DevelopmentMessage = "Different sizes of RepeatRange1 and RepeatRange2: rr1: w={0} h={1} " +
            "rr2: w={2} h={3}\nRepeatRange1 and RepeatRange2 must habe the same size.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A given pin sequence is copied tuple by tuple, keeping each nullable X and kind, and
        // ends the constructor; a null sequence clears the pin list.
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            return;
        }

        BackReferencePins.PinPositions.Clear();
    }

    /// <summary>
    /// The width and height properties are set only in the constructors and hold the raw integers;
    /// nothing here checks the sizes for sign or equality.
    /// </summary>
    public int WidthOfRepeatRange1 { get; private set; }

    public int HeightOfRepeatRange1 { get; private set; }

    public int WidthOfRepeatRange2 { get; private set; }

    public int HeightOfRepeatRange2 { get; private set; }
}
