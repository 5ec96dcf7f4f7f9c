namespace Phx.Components.Business.Messages
{
    using Phx.Extensions;
    using Infrastructure;

    using Phx.Components.Data;
    using System.Collections.Generic;

    using Phx.Components.Data.PatternData.State;

    /// <summary>
    /// The following RAZMessage has a back reference to pin positions.
    /// </summary>
    public sealed class RAZ_KeMissingMessage : EvidenceMessage
    {

        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public System.Guid Id
        {
            // Set only by the constructors, so it always equals the Id that was formatted into the
            // "Id" parameter.
            get; private set;
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="Id">The operation id. This is required to find all associated ids.</param>
        /// <param name="pinPosition">A pin position.</param>
        public RAZ_KeMissingMessage(System.Guid Id, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_KeMissing, false)
        {
            
            // The Guid is formatted by Guid.ToString in its default form: 32 hex digits in
            // hyphen-separated groups.
            this.AddParameter("Id", Id.ToString());
            this.Id = Id;
            // These messages take no context and no selection query, so the pin is their only back
            // reference. They are built with the Development kind, while the start messages use
            // Error.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The single placeholder matches the one "Id" parameter added above.
            this.DevelopmentMessage = "Knitting element {0} cannot be found";
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="Id">The operation id. This is required to find all associated ids.</param>
        /// <param name="pinPositions">A list of pin positions.</param>
        public RAZ_KeMissingMessage(System.Guid Id, IEnumerable<(uint? pinNo, uint pinRow, ControlDataKind? terminalControl)> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_KeMissing, false)
        {
            this.AddParameter("Id", Id.ToString());
            this.Id = Id;
            // A null sequence is accepted and leaves no pin references, the same as an empty one.
            if (pinPositions != null)
            {
                // Tuples are copied whole in sequence order, terminal control included.
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Knitting element {0} cannot be found";
        }
    }

    /// <summary>
    /// The following RAZMessage has a back reference to pin positions.
    /// </summary>
    public sealed class RAZ_NaMissingMessage : EvidenceMessage
    {

        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public System.Guid Id
        {
            get; private set;
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="Id">The operation id. This is required to find all associated ids.</param>
        /// <param name="pinPosition">A pin position.</param>
        public RAZ_NaMissingMessage(System.Guid Id, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_NaMissing, false)
        {
            this.AddParameter("Id", Id.ToString());
            this.Id = Id;
            // This overload always adds exactly one pin, with a null terminal control.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Needle action {0} cannot be found";
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="Id">The operation id. This is required to find all associated ids.</param>
        /// <param name="pinPositions">A list of pin positions.</param>
        public RAZ_NaMissingMessage(System.Guid Id, IEnumerable<(uint? pinNo, uint pinRow, ControlDataKind? terminalControl)> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_NaMissing, false)
        {
            this.AddParameter("Id", Id.ToString());
            this.Id = Id;
            // A null sequence gives no pin references; otherwise every tuple is kept as given.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Needle action {0} cannot be found";
        }
    }

    /// <summary>
    /// The following RAZMessage has a back reference to pin positions.
    /// </summary>
    public sealed class RAZ_NoBaseElementMessage : EvidenceMessage
    {

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="pinPosition">A pin position.</param>
        public RAZ_NoBaseElementMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_NoBaseElement, true)
        {
            // Only this message passes the third argument true to the base constructor, and it
            // does so in both overloads. Keep them matching.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text has no placeholder, matching that this message adds no parameter.
            this.DevelopmentMessage = "There is no base element inside single shape";
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="pinPositions">A list of pin positions.</param>
        public RAZ_NoBaseElementMessage(IEnumerable<(uint? pinNo, uint pinRow, ControlDataKind? terminalControl)> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_NoBaseElement, true)
        {
            // A null sequence is accepted and leaves the message with no pin references.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "There is no base element inside single shape";
        }
    }

    /// <summary>
    /// The following RAZMessage has a back reference to pin positions.
    /// </summary>
    public sealed class RAZ_MarkYPositionOutOfRangeMessage : EvidenceMessage
    {

        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public string ShapeMark
        {
            get; private set;
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="ShapeMark">shapemark information identifying form Start or End shape</param>
        /// <param name="pinPosition">A pin position.</param>
        public RAZ_MarkYPositionOutOfRangeMessage(string ShapeMark, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MarkYPositionOutOfRange, false)
        {
            
            // ShapeMark must not be null, since ToString is called on it.
            this.AddParameter("ShapeMark", ShapeMark.ToString());
            this.ShapeMark = ShapeMark;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text does not use the ShapeMark parameter. The value reaches readers only
            // through the parameter and the property.
            this.DevelopmentMessage = "ShapeMark: Vertical position of mark with needle action is outside the pattern element";
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="ShapeMark">shapemark information identifying form Start or End shape</param>
        /// <param name="pinPositions">A list of pin positions.</param>
        public RAZ_MarkYPositionOutOfRangeMessage(string ShapeMark, IEnumerable<(uint? pinNo, uint pinRow, ControlDataKind? terminalControl)> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MarkYPositionOutOfRange, false)
        {
            this.AddParameter("ShapeMark", ShapeMark.ToString());
            this.ShapeMark = ShapeMark;
            // A null sequence leaves no pin references; otherwise the tuples are added in order,
            // terminal control included.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "ShapeMark: Vertical position of mark with needle action is outside the pattern element";
        }
    }

    /// <summary>
    /// The following RAZMessage has a back reference to pin positions.
    /// </summary>
    public sealed class RAZ_MarkXPositionOutOfRangeMessage : EvidenceMessage
    {

        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public string ShapeMark
        {
            get; private set;
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="ShapeMark">shapemark information identifying form Start or End shape</param>
        /// <param name="pinPosition">A pin position.</param>
        public RAZ_MarkXPositionOutOfRangeMessage(string ShapeMark, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MarkXPositionOutOfRange, false)
        {
            
            // ShapeMark must not be null, since ToString is called on it.
            this.AddParameter("ShapeMark", ShapeMark.ToString());
            this.ShapeMark = ShapeMark;

            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // This message differs from the vertical variant only in its kind and text. The
            // parameters and back references are built the same way.
            this.DevelopmentMessage = "ShapeMark: Horizontal position of mark with needle action is outside the pattern element";
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="ShapeMark">shapemark information identifying form Start or End shape</param>
        /// <param name="pinPositions">A list of pin positions.</param>
        public RAZ_MarkXPositionOutOfRangeMessage(string ShapeMark, IEnumerable<(uint? pinNo, uint pinRow, ControlDataKind? terminalControl)> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MarkXPositionOutOfRange, false)
        {
            this.AddParameter("ShapeMark", ShapeMark.ToString());
            this.ShapeMark = ShapeMark;
            // A null sequence gives no pin references; an empty one gives the same result.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "ShapeMark: Horizontal position of mark with needle action is outside the pattern element";
        }
    }

    /// <summary>
    /// The following RAZMessage has a back reference to pin positions.
    /// </summary>
    public sealed class RAZ_InvalidNarrowPositionMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="pinPosition">A pin position.</param>
        public RAZ_InvalidNarrowPositionMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_InvalidNarrowPosition, false)
        {
            // This overload always adds exactly one pin, with a null terminal control.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text has no placeholder, matching that this message adds no parameter.
            this.DevelopmentMessage = "Die Mindermarkierung kann nicht platziert werden";
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="pinPositions">A list of pin positions.</param>
        public RAZ_InvalidNarrowPositionMessage(IEnumerable<(uint? pinNo, uint pinRow, ControlDataKind? terminalControl)> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_InvalidNarrowPosition, false)
        {
            // A null sequence is accepted and leaves the message with no pin references.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Die Mindermarkierung kann nicht platziert werden";
        }
    }

    /// <summary>
    /// The following RAZMessage has a back reference to pin positions.
    /// </summary>
    public sealed class RAZ_KnittingElementorNeedleActionMissingMessage : EvidenceMessage
    {

        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public string ShapeMark
        {
            get; private set;
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="ShapeMark">shapemark information identifying form Start or End shape</param>
        /// <param name="pinPosition">A pin position.</param>
        public RAZ_KnittingElementorNeedleActionMissingMessage(string ShapeMark, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_KnittingElementorNeedleActionMissing, false)
        {
            
            // ShapeMark must not be null, since ToString is called on it.
            this.AddParameter("ShapeMark", ShapeMark.ToString());
            this.ShapeMark = ShapeMark;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "ShapeMark: ShapeMark {0} => KE/NA not found";
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="ShapeMark">shapemark information identifying form Start or End shape</param>
        /// <param name="pinPositions">A list of pin positions.</param>
        public RAZ_KnittingElementorNeedleActionMissingMessage(string ShapeMark, IEnumerable<(uint? pinNo, uint pinRow, ControlDataKind? terminalControl)> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_KnittingElementorNeedleActionMissing, false)
        {
            this.AddParameter("ShapeMark", ShapeMark.ToString());
            this.ShapeMark = ShapeMark;
            // A null sequence leaves no pin references; otherwise the tuples are copied whole in
            // sequence order.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "ShapeMark: ShapeMark {0} => KE/NA not found";
        }
    }
}
