namespace Phx.Components.Infrastructure
{
    using JetBrains.Annotations;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.State;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// Represents an internal warning or error. A LMS message contains a <see cref="EvidenceMessageKind"/>,
    /// a message identifier (the error code), an indication whether this is an error or warning and a message
    /// that can be different from the other three things.
    /// The only use-case for the message id and error flag should be in the PCCEditor for filtering and writing
    /// warnings and errors into a file.
    /// </summary>
    [DebuggerDisplay("EvidenceMessage: {DevelopmentMessage}")]
    public class EvidenceMessage
    {
        /// <summary>
        /// The message is a thin wrapper: every property reads from or writes to this shared data
        /// object.
        /// </summary>
        internal IEvidenceMessageDataCreator data;

        #region Constructors 

        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessage"/> class,
        /// using a given <paramref name="source">message</paramref>.
        /// </summary>
        /// <param name="source"></param>
        public EvidenceMessage([NotNull()] EvidenceMessage source)
        {
            // Shares the source's data object instead of duplicating it. Later changes made
            // through either message are visible in both.
            this.data = source.data;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessage"/> class, using a given <paramref name="source">message</paramref>.
        /// </summary>
        /// <param name="source"></param>
        public EvidenceMessage([NotNull()] IEvidenceMessageData source)
        {
            // The source must also implement IEvidenceMessageDataCreator; otherwise this cast
            // throws InvalidCastException.
            this.data = (IEvidenceMessageDataCreator)source;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessage"/> class, using a message id.
        /// </summary>
        /// <param name="shortSign">A character representing the general kind of message.</param>
        /// <param name="messageId">A unique id identifying the message.</param>
        /// <param name="isError">A boolean indicating whether this is an error or not..</param>
        protected EvidenceMessage(EvidenceMessageKind shortSign, Enum messageId, bool isError = false)
        {
            // A fresh data instance is taken from the DI container for each message.
            this.data = Phx.DependencyInjectionFactory.GetInstance<IEvidenceMessageDataCreator>();
            // The numeric code is the enum's underlying value, and the name string is the enum
            // member's name. For example, an enum member with value 5 named Foo gives 5 and "Foo".
            this.data.Init(shortSign, (int)Convert.ChangeType(messageId, typeof(int)), messageId.ToString(), isError);
        }

        /// <summary>
        /// Used by the static factories after they have initialised the data themselves.
        /// </summary>
        internal EvidenceMessage(IEvidenceMessageDataCreator msg)
        {
            this.data = msg;
        }

        #endregion // !Constructors

        #region Properties 

        /// <summary>
        /// Gets the data part of the message. This is mostly data read from pattern by some unit, and maybe
        /// written back to IEvidenceMessageData by a QA component.
        /// </summary>
        public IEvidenceMessageData Data
        {
            get
            {
                return this.data;
            }
        }

        /// <summary>
        /// Gets the kind of evidence message.
        /// </summary>
        public EvidenceMessageKind ShortSign
        {
            get
            {
                return this.data.ShortSign;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the message is an error.
        /// <c>true</c> in case of error, <c>false</c> in case of warning.
        /// </summary>
        public bool IsError
        {
            get
            {
                return this.data.IsError;
            }
        }

        /// <summary>
        /// The error code.
        /// </summary>
        public int MessageCode
        {
            get
            {
                return this.data.MessageCode;
            }
        }
        /// <summary>
        /// Gets the state selections.
        /// </summary>
        [NotNull()]
        public IEvidenceMessageDataBackReferenceStateSelections BackReferenceStateSelections
        {
            get
            {
                return this.data.BackReferenceStateSelections;
            }
        }

        [NotNull()]
        public IEvidenceMessageDataBackReferenceTable BackReferenceTable
        {
            get
            {
                return this.data.BackReferenceTable;
            }
        }

        [NotNull()]
        public IEvidenceMessageDataBackReferencePins BackReferencePins { get { return this.data.BackReferencePins; } }


        /// <summary>
        /// Gets or sets the selection queries.
        /// </summary>
        [NotNull()]
        public IList<string> SelectionQueries
        {
            // This cast assumes the underlying collection also implements IList<string>.
            get
            {
                return (IList<string>)this.data.BackReferenceStateSelections.SelectionQueries;
            }
            // Replaces the contents of the existing collection rather than the collection object,
            // so references held elsewhere stay valid.
            protected set
            {
                var sq = this.data.BackReferenceStateSelections;
                sq.SelectionQueries.Clear();
                foreach (var v in value)
                {
                    sq.SelectionQueries.Add(v);
                }
            }
        }

        /// <summary>
        /// The value tupel is <!--
        /// -->[X/Y pin position all zero based <see cref="Data.Position{T}"/> (never <see langword="null"/>, but may be zero size)],<!--
        /// -->[view x/y position  <see cref="Data.Position{T}"/>. Pin offset for the given pin position,
        /// <see langword="null"/> for end of format item],<!--
        /// -->[view, <see cref="Data.PatternData.State.ControlDataKind"/> value)].
        /// </summary>
        [NotNull()]
        public IList<(uint? X, uint Y, ControlDataKind? ControlKind)> PinPositions
        {
            get
            {
                return this.data.BackReferencePins.PinPositions;
            }
            // Clears the list and then copies the new entries into the same list instance. A null
            // value throws once the list has already been cleared.
            protected set
            {
                var pins = this.data.BackReferencePins.PinPositions;
                pins.Clear();
                foreach (var v in value)
                {
                    pins.Add(v);
                }
            }
        }

        /// <summary>
        /// The value tupel is <!--
        /// -->[X/Y pin position all zero based <see cref="Data.Position{T}"/> (never <see langword="null"/>, but may be zero size)],<!--
        /// -->[view x/y position  <see cref="Data.Position{T}"/>. Pin offset for the given pin position,
        /// <see langword="null"/> for end of format item],<!--
        /// -->[view, <see cref="Data.PatternData.State.ControlDataKind"/> value)].
        /// </summary>
        [NotNull()]
        public IList<(int? X, int Y, ControlDataKind? ControlKind)> PinOffsets
        {
            get
            {
                return this.data.BackReferencePins.PinOffsets;
            }
            // The same in-place replacement as for PinPositions, applied to the offset list.
            protected set
            {
                var pins = this.data.BackReferencePins.PinOffsets;
                pins.Clear();
                foreach (var v in value)
                {
                    pins.Add(v);
                }
            }
        }

        /// <summary>
        /// Sets the parameters.
        /// </summary>
        [NotNull()]
        protected string[] Parameters
        {
            // Names are positional and one-based: a value of {"a", null} adds "#1"="a" and
            // "#2"="". Setting this again adds the parameters again rather than resetting them.
            set
            {
                int index = 0;
                foreach (var param in value)
                {
                    this.data.AddParameter($"#{index + 1}", param ?? string.Empty);
                    ++index;
                }
            }
        }

        /// <summary>
        /// Adds a specific parameter with a given name and value to the message.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        protected void AddParameter(string name, string value)
        {
            // Named counterpart of Parameters. The name is passed through without changes.
            this.data.AddParameter(name, value);
        }

        /// <summary>
        /// Context in which message shall be considered, a message is automatically filtered by the PCC Editor if
        /// context is given that the user does not take into account in the currently selected operational mode.
        /// <see langword="null"/> is the default, no automatic filtering will be applied.
        /// </summary>
        public WeakReference<object> Context
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets or sets a message which can be easily viewed in the TT Editor only, see TTMessage constructors.
        /// </summary>
        public string DevelopmentMessage
        {
            get
            {
                return this.data.DevelopmentMessage;
            }
            protected set
            {
                this.data.DevelopmentMessage = value;
            }
        }

        /// <summary>
        /// Gets the translated message.
        /// </summary>
        public string TranslatedMessage
        {
            get
            {
                return this.data.TranslatedMessage;
            }
        }
        #endregion // !Properties 

        /// <summary>
        /// Special message creator for exceptions.
        /// </summary>
        /// <returns></returns>
        public static EvidenceMessage CreateExceptionMessage(Exception e)
        {
            // Exception messages always use code 0 and are always errors. The stack trace is
            // appended directly after the message text.
            IEvidenceMessageDataCreator msgCtor = Phx.DependencyInjectionFactory.GetInstance<IEvidenceMessageDataCreator>();
            msgCtor.Init(EvidenceMessageKind.EXE, 0, SpecialMesssageKind.Exception.ToString(), true);
            msgCtor.DevelopmentMessage = e.Message + e.StackTrace;

            return new EvidenceMessage(msgCtor);
        }

        /// <summary>
        /// Wraps a plain text as a file I/O error with code 0.
        /// </summary>
        public static EvidenceMessage CreateFileIoMessage(string message)
        {
            IEvidenceMessageDataCreator msgCtor = Phx.DependencyInjectionFactory.GetInstance<IEvidenceMessageDataCreator>();

            msgCtor.Init(EvidenceMessageKind.FIO, 0, SpecialMesssageKind.Fileio.ToString(), true);
            msgCtor.DevelopmentMessage = message;

            return new EvidenceMessage(msgCtor);
        }
        #region Enumerations

        /// <summary>
        /// Only the names of these members are used, as message identifiers for the special
        /// messages.
        /// </summary>
        private enum SpecialMesssageKind
        {
            jniSeparator,
            Exception,
            Fileio
        }
        #endregion
    }
}
