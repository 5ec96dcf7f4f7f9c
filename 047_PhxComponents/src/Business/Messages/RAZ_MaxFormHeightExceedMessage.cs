using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Represents an evidence notification indicating that the height of a generated form exceeds the maximum allowed value
/// for Raster ShapeToFormValidation.
/// </summary>
/// <remarks>This message is typically used to communicate validation errors when a form's height exceeds the
/// maximum permitted value. It provides details about the required height, the maximum height, and the position of the
/// corresponding form pin. Use this message to inform users or trigger downstream processes when form size constraints
/// are violated.</remarks>
public sealed class RAZ_MaxFormHeightExceedMessage : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance for a single pin position.
    /// </summary>
    /// <param name="RequiredHeight">The height, in units, that is required for the generated form.</param>
    /// <param name="MaxHeight">The maximum allowed height, in units, for the form.</param>
    /// <param name="pinPosition">The position of the pin within the form where the height violation was detected.</param>
    public RAZ_MaxFormHeightExceedMessage(int RequiredHeight, int MaxHeight, Position<uint> pinPosition)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_MaxFormHeightExceed, true)
    {
        // Both values are stored as display parameters. int.ToString() uses the current culture,
        // so a height of 850 is shown as "850".
        AddParameter("RequiredHeight", RequiredHeight.ToString());
        AddParameter("MaxHeight", MaxHeight.ToString());
        // The raw ints are kept beside the parameter text, so callers can compare the two heights
        // without parsing the display strings.
        this.RequiredHeight = RequiredHeight;
        this.MaxHeight = MaxHeight;
        // A single pin is stored with no control data kind. Its X is widened into the nullable
        // column slot, so a column is always present here.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // This is the developer-facing text. Its placeholders take the required and the maximum
        // height.
        DevelopmentMessage = "Die erzeugte Formhöhe {0} überschreitet den maximal gültigen Wert {1}";
    }

    /// <summary>
    /// Initializes a new instance for several pin positions.
    /// </summary>
    public RAZ_MaxFormHeightExceedMessage(int RequiredHeight, int MaxHeight, IEnumerable<(uint? x, uint y, ControlDataKind? cdx)> pinPositions)
        : base(EvidenceMessageKind.RAZ,
            ShapeToFormMessageKind.RAZ_MaxFormHeightExceed, true)
    {
        // The parameter keys must stay identical to those of the single-pin constructor so that
        // both render the same message.
        AddParameter("RequiredHeight", RequiredHeight.ToString());
        AddParameter("MaxHeight", MaxHeight.ToString());
        this.RequiredHeight = RequiredHeight;
        this.MaxHeight = MaxHeight;
        // A null sequence gives an empty pin list instead of an exception. Otherwise every tuple,
        // with its optional column and control data kind, is added unchanged.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
        // This text matches the single-pin constructor, so the message reads the same regardless
        // of how it was built.
        DevelopmentMessage = "Die erzeugte Formhöhe {0} überschreitet den maximal gültigen Wert {1}";
    }

    #region Properties

    /// <summary>
    /// Gets the required height value.
    /// </summary>
    public int RequiredHeight { get; private set; }

    /// <summary>
    /// Gets the max. form height.
    /// </summary>
    public int MaxHeight { get; private set; }

    #endregion
}
