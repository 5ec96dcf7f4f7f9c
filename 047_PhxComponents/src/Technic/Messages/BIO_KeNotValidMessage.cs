using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Represents a message indicating that a binding-off module is not valid.
    /// </summary>
    public sealed class BIO_KeNotValidMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_KeNotValidMessage"/> class.
        /// </summary>
        /// <param name="Name">The name of the binding-off module.</param>
        /// <param name="pinPosition">The pin position associated with the message.</param>
        public BIO_KeNotValidMessage(string Name, Position<uint> pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_KeNotValid, true)
        {
            // Name must not be null, because calling ToString on a null string throws
            // NullReferenceException here. The parameter key is "Name" through nameof.
            AddParameter(nameof(Name), Name.ToString());
            this.Name = Name;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // There is one placeholder, {0}, for the Name parameter. No Context or selection
            // queries are set.
            DevelopmentMessage = "The BindOff Modul {0} is not valid.";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_KeNotValidMessage"/> class.
        /// </summary>
        /// <param name="Name">The name of the binding-off module.</param>
        /// <param name="pinPositions">The pin positions associated with the message, if any.</param>
		public BIO_KeNotValidMessage(string Name, IEnumerable<(uint? PinPicture, uint PinPlacement, ControlDataKind? TypePin)>? pinPositions) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_KeNotValid, true)
        {
            AddParameter(nameof(Name), Name.ToString());
			this.Name = Name;
			// Null leaves the message without pins. Otherwise each tuple is added unchanged.
			if (pinPositions != null)
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();

			DevelopmentMessage = "The BindOff Modul {0} is not valid.";
		}

        /// <summary>
        /// Assigned only in the constructors.
        /// </summary>
        public string Name { get; private set; }
    }
}
