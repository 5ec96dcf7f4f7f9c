using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// A message informing the user that an M1plus module is not supported.
/// </summary>
public sealed class KIO_UnsupportedM1ModuleMessage : EvidenceMessage
{
    /// <summary>
    /// Die Id des nicht unterstützten Moduls.
    /// </summary>
    public Guid Substitude { get; private set; }

    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="Substitude">Die Id des Moduls.</param>
    /// <param name="pinPosition">Die Position im Muster.</param>
    public KIO_UnsupportedM1ModuleMessage(Guid Substitude, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_UnsupportedM1Module, false)
    {
        // Guid.ToString() uses the default "D" format: 32 hex digits in groups of 8-4-4-4-12
        // joined by hyphens, 36 characters in all. The base's third argument is false here, as for
        // the wrong fabric type message.
        this.AddParameter("Substitude", Substitude.ToString());
        this.Substitude = Substitude;

        // A Guid cannot be null, so unlike the keName messages, ToString cannot throw on the id.
        // The pin's control data kind is null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "M1plus module {0} not supported";
    }

    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="Substitude">Die Id des Moduls.</param>
    /// <param name="pinPositions">Die Positionen im Muster.</param>
    public KIO_UnsupportedM1ModuleMessage(Guid Substitude, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_UnsupportedM1Module, false)
    {
        this.AddParameter("Substitude", Substitude.ToString());
        this.Substitude = Substitude;
        // Null empties the pin list; an empty sequence adds none.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "M1plus module {0} not supported";
    }
}
