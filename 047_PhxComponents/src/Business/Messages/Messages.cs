/*
 * Defines sealed EvidenceMessage types that report problems with a knitting start module in the
 * replace-start stage. Every constructor passes EvidenceMessageKind.RST, its own
 * ReplaceStartMessageKind and a flag to the base class. Each then records pin positions in
 * BackReferencePins and sets a DevelopmentMessage text. Constructors come in pairs: one takes a
 * single position and one takes a sequence of positions. The end-segment message also keeps a
 * weakly held context object and state selection queries.
 */
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
  /// <summary>
  /// Reports a start module with more knitting areas than the two the message text says are
  /// supported.
  /// </summary>
  public sealed class RST_MoreAreasAsSupportedMessage : EvidenceMessage
  {
    public RST_MoreAreasAsSupportedMessage(int noAreas, in Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MoreAreasAsSupported, true)
    {
      // The count is stored as a decimal string under the name noAreas, so 3 becomes "3". It is
      // the only parameter and pairs with the single {0} placeholder in DevelopmentMessage.
      AddParameter(nameof(noAreas), noAreas.ToString());

      this.noAreas = noAreas;
      // A single position becomes a tuple with a null Kind, because Data.Position carries no
      // control-data kind.
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = "There are {0} knitting areas found in start. Supported are only 2 areas.";
    }

    public RST_MoreAreasAsSupportedMessage(int noAreas, in IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
    : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MoreAreasAsSupported, true)
    {
      AddParameter(nameof(noAreas), noAreas.ToString());

      this.noAreas = noAreas;
      // Tuples are appended in enumeration order and duplicates are kept. A null sequence instead
      // empties the pin list, so the message ends up with no pins rather than throwing.
      if (pinPositions != null) { pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); }); }
      else { BackReferencePins.PinPositions.Clear(); }
      DevelopmentMessage = "There are {0} knitting areas found in start. Supported are only 2 areas.";
    }

    /// <summary>
    /// Holds the same count that was passed to AddParameter, so callers can read it as a number.
    /// </summary>
    public int noAreas { get; private set; }
  }

  public sealed class RST_MixedAreasNotSupportedMessage : EvidenceMessage
  {
    public RST_MixedAreasNotSupportedMessage(in Data.Position<uint> pinPosition )
      : base( EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MixedAreasNotSupported, true )
    {
      // A single position gives one pin whose Kind is null, as in the other single-position
      // constructors.
      BackReferencePins.PinPositions.Add( ( pinPosition.X, pinPosition.Y, null) );
      DevelopmentMessage = $"There are invalid combinations of separations and outside shape areas found in start.";
    }

    public RST_MixedAreasNotSupportedMessage(in IEnumerable< (uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind) > pinPositions)
    : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MixedAreasNotSupported, true)
    {
      // Same null handling as the sequence constructor above: a null sequence clears the pins and
      // a non-null one appends each tuple.
      if (pinPositions != null) { pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); }); }
      else { BackReferencePins.PinPositions.Clear(); }
      DevelopmentMessage = $"There are invalid combinations of separations and outside shape areas found in start.";
    }
  }

  public sealed class RST_StartWithWrongFabricTypeMessage : EvidenceMessage
  {
    public RST_StartWithWrongFabricTypeMessage(in Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_StartWithWrongFabricType, true)
    {
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = $"The start module has the wrong knitting technique.";
    }

    public RST_StartWithWrongFabricTypeMessage(in IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
    : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_StartWithWrongFabricType, true)
    {
      if (pinPositions != null) { pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); }); }
      else { BackReferencePins.PinPositions.Clear(); }
      DevelopmentMessage = $"The start module has the wrong knitting technique.";
    }
  }

  public sealed class RST_KwStartModulDoesNotMatchToPatternMessage : EvidenceMessage
  {
    public RST_KwStartModulDoesNotMatchToPatternMessage(in Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartModulDoesNotMatchToPattern, false)
    {
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = $"The kw start module does not match to the pattern.";
    }

    public RST_KwStartModulDoesNotMatchToPatternMessage(in IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
    : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartModulDoesNotMatchToPattern, false)

    {
      // A null sequence clears the pins, and a non-null sequence is copied in order.
      if (pinPositions != null) { pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); }); }
      else { BackReferencePins.PinPositions.Clear(); }
      DevelopmentMessage = $"The kw start module does not match to the pattern.";
    }
  }

  public sealed class RST_KwStartNoCompatibleEndSegmentMessage : EvidenceMessage
  {
    /// <summary>
    /// The position is nullable here, unlike in the other constructors, so this is the one form
    /// that can build a message with no pin.
    /// </summary>
    public RST_KwStartNoCompatibleEndSegmentMessage(int Width, object? context, string selectionQuery, in Data.Position<uint>? pinPosition)
        : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartNoCompatibleEndSegment, false)
    {
      // Width is stored as a decimal string, so 12 becomes "12", and it fills the {0} placeholder
      // in DevelopmentMessage.
      AddParameter(nameof(Width), Width.ToString());

      this.Width = Width;
      // The property pattern adds the pin only when pinPosition has a value and unwraps it into
      // pinPosCl. A null position adds nothing.
      if (pinPosition is { } pinPosCl) { BackReferencePins.PinPositions.Add((pinPosCl.X, pinPosCl.Y, null)); }
      DevelopmentMessage = "No suitable end segment with width {0} (without excess width) in start module found.";
      // The context is held through a WeakReference, so the message does not keep it alive. A null
      // context is stored as a weak reference to null.
      Context = new WeakReference<object?>(context);
      // Exactly one query is recorded for this constructor.
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public RST_KwStartNoCompatibleEndSegmentMessage(int Width, object? context, IEnumerable<string> selectionQueryList, in Data.Position<uint> pinPosition)
    : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartNoCompatibleEndSegment, false)
    {
      AddParameter(nameof(Width), Width.ToString());

      this.Width = Width;
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = "No suitable end segment with width {0} (without excess width) in start module found.";
      Context = new WeakReference<object?>(context);
      // Each query is appended in the order the sequence yields it.
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public RST_KwStartNoCompatibleEndSegmentMessage(int Width, object? context, IEnumerable<string> selectionQueryList, in IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
    : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartNoCompatibleEndSegment, false)
    {
      AddParameter(nameof(Width), Width.ToString());

      this.Width = Width;
      DevelopmentMessage = "No suitable end segment with width {0} (without excess width) in start module found.";
      Context = new WeakReference<object?>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
      // The pins are set after the queries. A null sequence clears the pin list, so the message
      // carries the queries but no pins.
      if (pinPositions != null) { pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); }); }
      else { BackReferencePins.PinPositions.Clear(); }
    }

    /// <summary>
    /// Holds the requested end-segment width for which no match was found.
    /// </summary>
    public int Width { get; private set; }
  }
}
