using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// Each message has two constructors: one takes a single Position, the other takes a ready list
    /// of pins that may also carry control data. Both record the same Line and the same development
    /// text, so a caller can use either one.
    /// </summary>
    public sealed class RSF_MSECKeyNotFoundMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        public RSF_MSECKeyNotFoundMessage(ushort Line, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_MSECKeyNotFound, true)
        {
            // The parameter name "Line" matches the {Line} placeholder in the enum's user text.
            // For example, a Line of 1234 is stored as the string "1234".
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;                                                                                                   // provides the named parameers for string format (ran into too many formater issues here)
            // A single Position carries no control data, so the third tuple element is always null
            // in this constructor.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // This development text uses the positional placeholder {0}, not the named {Line}
            // parameter.
            this.DevelopmentMessage = "Line {0}: Key not found in MSEC table";
        }

        public RSF_MSECKeyNotFoundMessage(ushort Line, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_MSECKeyNotFound, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;                                                                                                                // provides the named parameters for string format (ran into too many formater issues here)

            // A null sequence gives a message with an empty pin list instead of an exception.
            if (pinPositions != null)
            {
                // Each pin keeps its own X, Y and control data. Unlike in the single-position
                // form, X may be null here.
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Key not found in MSEC table";
        }

        /// <summary>
        /// Gets the line where the Error ocurred.
        /// </summary>
        public ushort Line
        {
            get;
            // Line is set only in the constructors, so it does not change after the message is
            // created.
            private set;
        }
    }

    /// <summary>
    /// This class has the same shape as the MSEC message but reports a key missing from the WMF
    /// table.
    /// </summary>
    public sealed class RSF_WMFKeyNotFoundMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        public RSF_WMFKeyNotFoundMessage(ushort Line, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_WMFKeyNotFound, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;                                                                                                   // provides the named parameers for string format (ran into too many formater issues here)
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Key not found in WMF table";
        }

        public RSF_WMFKeyNotFoundMessage(ushort Line, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_WMFKeyNotFound, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;                                                                                                                // provides the named parameters for string format (ran into too many formater issues here)

            // A null sequence gives an empty pin list, as in the MSEC message.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Key not found in WMF table";
        }

        /// <summary>
        /// Gets the line where the Error ocurred.
        /// </summary>
        public ushort Line
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// This class has the same shape as the MSEC message but reports a key missing from the cycle
    /// table.
    /// </summary>
    public sealed class RSF_CycleKeyNotFoundMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        public RSF_CycleKeyNotFoundMessage(ushort Line, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_CycleKeyNotFound, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;                                                                                                   // provides the named parameers for string format (ran into too many formater issues here)
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Key not found in cycle table";
        }

        public RSF_CycleKeyNotFoundMessage(ushort Line, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_CycleKeyNotFound, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;                                                                                                                    // provides the named parameters for string format (ran into too many formater issues here)

            // A null sequence gives an empty pin list, as in the other list constructors.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Key not found in cycle table";
        }
        /// <summary>
        /// Gets the line where the Error ocurred.
        /// </summary>
        public ushort Line
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// This class has the same shape as the other code-analysis errors and reports a key that is
    /// not followed by an equal sign.
    /// </summary>
    public sealed class RSF_EqualSignRequiredMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        public RSF_EqualSignRequiredMessage(ushort Line, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_EqualSignRequired, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;                                                                                                    // provides the named parameers for string format (ran into too many formater issues here)
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Equal sign required";
        }

        public RSF_EqualSignRequiredMessage(ushort Line, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_EqualSignRequired, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;                                                                                                                       // provides the named parameters for string format (ran into too many formater issues here)

            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Equal sign required";
        }

        /// <summary>
        /// Gets the line where the error ocurred.
        /// </summary>
        public ushort Line
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// This class has the same shape as the other code-analysis errors and reports a line that
    /// defines more than one key.
    /// </summary>
    public sealed class RSF_OnlyOneKeyDefinitionMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        public RSF_OnlyOneKeyDefinitionMessage(ushort Line, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_OnlyOneKeyDefinition, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;                                                                                                   // provides the named parameers for string format (ran into too many formater issues here)
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Only one key definintion in line allowed";
        }

        public RSF_OnlyOneKeyDefinitionMessage(ushort Line, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_OnlyOneKeyDefinition, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;                                                                                                             // provides the named parameters for string format (ran into too many formater issues here)

            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Only one key definintion in line allowed";
        }

        /// <summary>
        /// Gets the line where the error ocurred.
        /// </summary>
        public ushort Line
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// This class has the same shape as the other code-analysis errors and reports an invalid track
    /// number in the given line.
    /// </summary>
    public sealed class RSF_YcTrackNumberMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        public RSF_YcTrackNumberMessage(ushort Line, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_YcTrackNumber, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;                                                                                                   // provides the named parameers for string format (ran into too many formater issues here)
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Line {0}: Invalid tracknumber";
        }

        public RSF_YcTrackNumberMessage(ushort Line, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_YcTrackNumber, true)
        {
            this.AddParameter("Line", Line.ToString());
            this.Line = Line;                                                                                                                     // provides the named parameters for string format (ran into too many formater issues here)

            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Line {0}: Invalid tracknumber";
        }

        /// <summary>
        /// Gets the line where the error ocurred.
        /// </summary>
        public ushort Line
        {
            get;
            private set;
        }
    }
    /// <summary>
    /// This is the only message in this file without a Line. It is created from pin positions
    /// alone, and its development text has no placeholder.
    /// </summary>
    public sealed class RSF_NoFunctionFoundMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        public RSF_NoFunctionFoundMessage(Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_NoFunctionFound, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "No sintral function found";
        }

        public RSF_NoFunctionFoundMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.RSF, SintralFunctionsMessageKind.RSF_NoFunctionFound, true)
        {
            // As in the other list constructors, a null sequence gives an empty pin list rather
            // than an exception.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "No sintral function found";
        }
    }

}
