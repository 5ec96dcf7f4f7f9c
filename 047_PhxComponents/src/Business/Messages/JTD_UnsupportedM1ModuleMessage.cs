using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    ///     Class <see cref="JTD_UnsupportedM1ModuleMessage" />.
    /// </summary>
    public sealed class JTD_UnsupportedM1ModuleMessage : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_UnsupportedM1ModuleMessage" /> class.
        /// </summary>
        /// <param name="Substitude">The Substitude.</param>
        /// <param name="pinPosition">The position of the pin.</param>
        public JTD_UnsupportedM1ModuleMessage(Guid Substitude, Position<uint> pinPosition)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_UnsupportedM1Module, false)
        {
            // The parameter key is spelled "Substitude" and must match the name that readers of
            // the parameters use.
            AddParameter("Substitude", Substitude.ToString());
            // The Guid is also kept typed, not only as text.
            this.Substitude = Substitude;

            // Exactly one pin with no kind is recorded.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            // {0} is filled from the "Substitude" parameter.
            DevelopmentMessage = @"M1plus module {0} not supported";
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_UnsupportedM1ModuleMessage" /> class.
        /// </summary>
        /// <param name="Substitude">The Substitude.</param>
        /// <param name="pinPositions">The positions of the pins.</param>
        public JTD_UnsupportedM1ModuleMessage(Guid Substitude, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_UnsupportedM1Module, false)
        {
            // Uses the same key and format as the single-pin overload, so the rendered text
            // matches.
            AddParameter("Substitude", Substitude.ToString());
            this.Substitude = Substitude;

            // An empty sequence passes this check and adds no pins. Only null takes the else
            // branch.
            if (pinPositions is not null is true)
            {
                // Tuples are added in order, including nullable X values and kinds.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Null input leaves the pin list empty.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = @"M1plus module {0} not supported";
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Get the <see cref="Substitude" /> property.
        /// </summary>
        public Guid Substitude { get; private set; }

        #endregion Properties
    }
}
