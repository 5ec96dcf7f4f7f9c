/*
 * Defines four sealed evidence messages reported under EvidenceMessageKind.KOS. Each one tags its
 * base EvidenceMessage with one ProcessUnitKnitToOppositeSideMessageKind value and passes true as
 * the third base argument. Every class has two constructors: one records a single pin position,
 * the other copies a sequence of pin tuples that can carry a control data kind. Positions go into
 * BackReferencePins.PinPositions, which the base class owns, and each constructor sets a fixed
 * DevelopmentMessage text. The two classes that take a module name also store it in Module and
 * register it as the "Module" parameter.
 */
namespace Phx.Components.Technic.Messages
{
	#region Using Namespaces

	using Phx.Components.Data;
	using Phx.Components.Data.PatternData.State;
	using Phx.Components.Infrastructure;
	using Phx.Extensions;
    using System.Collections.Generic;

	#endregion Using Namespaces

	#region

	/// <summary>
	/// Raised with the name of the module whose variant could not be found; its DevelopmentMessage
	/// template has one placeholder, and "Module" is the only parameter this class adds.
	/// </summary>
	public sealed class KOS_KnittingElementRegionNotFoundMessage : EvidenceMessage
	{
		#region Properties

		#region Public

		/// <summary>
		/// Read-only outside the class; set once in either constructor to the same string that is
		/// passed to AddParameter.
		/// </summary>
		public string Module
		{
			get;
			private set;
		}

		#endregion Public

		#endregion Properties

		#region Constructors

		#region Public

        /// <summary>
        /// The single position is widened into the tuple form with the control data kind left null;
        /// for example X=5, Y=12 becomes (5, 12, null).
        /// </summary>
        public KOS_KnittingElementRegionNotFoundMessage(
            string Module, Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS,
            ProcessUnitKnitToOppositeSideMessageKind.KOS_KnittingElementRegionNotFound, true)
        {
            // ToString is called on the argument, so a null Module throws NullReferenceException
            // before anything is recorded.
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Variant in knitting element ‘{0}’ not found!";
        }

        /// <summary>
        /// A non-null but empty sequence adds nothing and leaves any positions the base already
        /// holds.
        /// </summary>
        public KOS_KnittingElementRegionNotFoundMessage(
            string Module, IEnumerable<(uint? X, uint Y, ControlDataKind? controlData )> pinPositions)
            : base(EvidenceMessageKind.KOS,
            ProcessUnitKnitToOppositeSideMessageKind.KOS_KnittingElementRegionNotFound, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            // Null means no positions at all: instead of throwing, the list is cleared, so even
            // pins set up by the base are dropped.
            if (pinPositions != null)
            {
                // Tuples are appended as given, control data kind included, through the ForEach
                // extension.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Variant in knitting element ‘{0}’ not found!";
        }

        #endregion Public

        #endregion Constructors
    }

	/// <summary>
	/// Same shape as the region-not-found message but tagged KOS_LocalizeFailed, for a module that
	/// could not be localized.
	/// </summary>
	public sealed class KOS_LocalizeFailedMessage : EvidenceMessage
	{
		#region Properties

		#region Public

		public string Module
		{
			get;
			private set;
		}

		#endregion Public

		#endregion Properties

		#region Constructors

		#region Public

        public KOS_LocalizeFailedMessage(
            string Module, Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS,
            ProcessUnitKnitToOppositeSideMessageKind.KOS_LocalizeFailed, true)
        {
            // As in the other named message, a null Module throws here because of the ToString
            // call.
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Knitting element ‘{0}’ could not be localized!";
        }

        /// <summary>
        /// Null and empty sequences behave as in the region-not-found message: null clears the list
        /// and empty adds nothing.
        /// </summary>
        public KOS_LocalizeFailedMessage(
            string Module, IEnumerable<(uint? X, uint Y, ControlDataKind? controlData )> pinPositions)
            : base(EvidenceMessageKind.KOS,
            ProcessUnitKnitToOppositeSideMessageKind.KOS_LocalizeFailed, true)
        {
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Knitting element ‘{0}’ could not be localized!";
        }

        #endregion Public

		#endregion Constructors
	}

	/// <summary>
	/// Carries no module name, so no parameter is added; only the pin positions identify where the
	/// element was missing.
	/// </summary>
	public sealed class KOS_KnittingElementForKnitToOppositeSideNotFoundMessage : EvidenceMessage
	{
		#region Constructors

		#region Public

        public KOS_KnittingElementForKnitToOppositeSideNotFoundMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS,
            ProcessUnitKnitToOppositeSideMessageKind.KOS_KnittingElementForKnitToOppositeSideNotFound, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Knitting element for knit to opposite side not found!";
		}

        /// <summary>
        /// Null pinPositions clears the list; otherwise the tuples are appended through ForEach.
        /// </summary>
        public KOS_KnittingElementForKnitToOppositeSideNotFoundMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? controlData )> pinPositions)
            : base(EvidenceMessageKind.KOS,
            ProcessUnitKnitToOppositeSideMessageKind.KOS_KnittingElementForKnitToOppositeSideNotFound, true)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Knitting element for knit to opposite side not found!";
        }

        #endregion Public

        #endregion Constructors
    }

	/// <summary>
	/// Reported when no attribute row was found; the text states that knitting-in to empty space
	/// modules need one.
	/// </summary>
	public sealed class KOS_NoAttributeRowFoundMessage : EvidenceMessage
	{
		#region Constructors

		#region Public

        public KOS_NoAttributeRowFoundMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS,
            ProcessUnitKnitToOppositeSideMessageKind.KOS_NoAttributeRowFound, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Knitting-in to empty space modules require an attribute row";
		}

        /// <summary>
        /// Same null handling as the other sequence constructors: null clears, an empty sequence
        /// adds nothing.
        /// </summary>
        public KOS_NoAttributeRowFoundMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? controlData )> pinPositions)
            : base(EvidenceMessageKind.KOS,
            ProcessUnitKnitToOppositeSideMessageKind.KOS_NoAttributeRowFound, true)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Knitting-in to empty space modules require an attribute row";
        }

        #endregion Public

        #endregion Constructors
    }

	#endregion
}
