using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Represents an evidence notification indicating that the width of a generated form exceeds the maximum allowed value
/// for Raster ShapeToFormValidation.
/// </summary>
/// <remarks>This message is typically used to communicate validation errors when a form's width exceeds the
/// maximum permitted value. It provides details about the required width, the maximum width, and the position of the
/// corresponding form pin. Use this message to inform users or trigger downstream processes when form size constraints
/// are violated.</remarks>
public sealed class RAZ_MaxFormWidthExceedMessage : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance for a single pin position.
    /// </summary>
    /// <param name="RequiredWidth">The width, in units, that is required for the generated form.</param>
    /// <param name="MaxWidth">The maximum allowed width, in units, for the form.</param>
    /// <param name="pinPosition">The position of the pin within the form where the width violation was detected.</param>
    public RAZ_MaxFormWidthExceedMessage(int RequiredWidth, int MaxWidth, Position<uint> pinPosition)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_MaxFormWidthExceed, true)
    {
        // Both values are stored as display parameters. int.ToString() uses the current culture,
        // so a width of 1200 is shown as "1200", with no group separators.
        AddParameter("RequiredWidth", RequiredWidth.ToString());
        AddParameter("MaxWidth", MaxWidth.ToString());
        // The raw ints are kept as well as the parameter text, so callers can compare the two
        // widths without parsing the display strings.
        this.RequiredWidth = RequiredWidth;
        this.MaxWidth = MaxWidth;
        // A single pin is stored with no control data kind. Its X is widened into the nullable
        // slot of the pin tuple, so it always carries a column here.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // This text is the developer-facing form of the message. Its placeholders are filled from
        // the required and maximum widths.
        DevelopmentMessage = "Die erzeugte Formbreite {0} überschreitet den maximal gültigen Wert {1}";
    }

    /// <summary>
    /// Initializes a new instance for several pin positions.
    /// </summary>
    public RAZ_MaxFormWidthExceedMessage(int RequiredWidth, int MaxWidth, IEnumerable<(uint? x, uint y, ControlDataKind? cdx)> pinPositions)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_MaxFormWidthExceed, true)
    {
        // The parameter names must match those of the single-pin constructor, so both constructors
        // render the same message text.
        AddParameter("RequiredWidth", RequiredWidth.ToString());
        AddParameter("MaxWidth", MaxWidth.ToString());
        this.RequiredWidth = RequiredWidth;
        this.MaxWidth = MaxWidth;
        // A null sequence is accepted and leaves the pin list empty rather than throwing.
        // Otherwise each tuple is added as given, including its control data kind and any null
        // column.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
        // This is the same developer text as the single-pin constructor, so the message reads the
        // same whichever constructor built it.
        DevelopmentMessage = "Die erzeugte Formbreite {0} überschreitet den maximal gültigen Wert {1}";
    }

    #region Properties

    /// <summary>
    /// Gets the required width value.
    /// </summary>
    public int RequiredWidth { get; private set; }

    /// <summary>
    /// Gets the max. form width.
    /// </summary>
    public int MaxWidth { get; private set; }

    #endregion
}
