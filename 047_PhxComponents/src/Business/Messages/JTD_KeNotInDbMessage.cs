using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    ///     Class <see cref="JTD_KeNotInDbMessage" />.
    /// </summary>
    public sealed class JTD_KeNotInDbMessage : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_KeNotInDbMessage" /> class.
        /// </summary>
        /// <param name="Id">The Id.</param>
        /// <param name="pinPosition">The position of the pin.</param>
        public JTD_KeNotInDbMessage(Guid Id, Position<uint> pinPosition)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_KeNotInDb, false)
        {
            // Guid is a value type, so this call cannot throw on null. It uses the default "D"
            // format, for example 00000000-0000-0000-0000-000000000000 for an empty Guid.
            AddParameter("Id", Id.ToString());
            // The Guid is also kept typed so it can be compared without parsing.
            this.Id = Id;

            // Exactly one pin with no kind is recorded.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            // {0} is filled from the "Id" parameter.
            DevelopmentMessage = @"There is no net transition element defined: {0}";
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_KeNotInDbMessage" /> class.
        /// </summary>
        /// <param name="Id">The Id.</param>
        /// <param name="pinPositions">The positions of the pins.</param>
        public JTD_KeNotInDbMessage(Guid Id, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_KeNotInDb, false)
        {
            // The parameter is added the same way as in the single-pin overload, so both overloads
            // produce identical text.
            AddParameter("Id", Id.ToString());
            this.Id = Id;

            // An empty sequence passes this check and adds no pins. Only null reaches the else
            // branch.
            if (pinPositions is not null is true)
            {
                // Tuples are copied in order with their kinds.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Null input results in an empty pin list.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = @"There is no net transition element defined: {0}";
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Get the <see cref="Id" /> property.
        /// </summary>
        public Guid Id { get; private set; }

        #endregion Properties
    }
}
