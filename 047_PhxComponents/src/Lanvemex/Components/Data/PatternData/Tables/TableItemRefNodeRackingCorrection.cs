/*
 * Holds one set of racking-correction settings tied to one pattern key. Each setting is a nullable
 * value with its own bool "empty" flag, and the settings cover the rear needle bed and the
 * additional beds: rear, front, left, right and a shared divided speed. A public setter that
 * changes a value does five things in order: it records old and new value with the transaction
 * manager, assigns the field, marks the owning table item modified, raises NodeChanged and
 * publishes a TableItemModifyMessage. Process replays recorded changes for undo or redo through
 * those same setters. InitDefaults, Load and Relocate write fields directly, so they cause none of
 * those effects. Save and Load map every field to a short attribute name under storage version 1,
 * and the copy and comparison methods cover either all fields or only the beds selected by two
 * needle-bed flags.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Phx.Components.Data.PatternData.Tables
{
	[SuppressMessage("ReSharper", "RedundantCheckBeforeAssignment")]
	internal class TableItemRefNodeRackingCorrection : TableItemRefNodeBase, ITableItemRefNodeRackingCorrection
	{
		#region TableItemData ----------------------------------------------------

		/// <summary>
		/// Holds the NodeChanged subscribers. FireChangedEvent raises it with the enum value of the
		/// property that changed, so one handler can serve every field and tell them apart.
		/// </summary>
		[NotNull]
		private readonly WeakEvent changedEvent = new WeakEvent();
		/// <summary>
		/// The owning table item. It can be null (its accessor is marked CanBeNull), which is why
		/// every setter calls SetModified through "?." and why FindSinglePattern and PatternProject
		/// return null when it is missing. Relocate replaces it after construction.
		/// </summary>
		private TableItemRefRackingCorrection tableItemRackingCorrection;
		/// <summary>
		/// Description text. Save writes it only when non-empty. The one-argument
		/// IsDifferentToMainNode passes both sides through TranslationManager.GetTextByGID before
		/// comparing, while IsEqualInternal uses TableItemCompareExtension.CompareDescriptions
		/// instead.
		/// </summary>
		private string description;
		/// <summary>
		/// From here on each setting is a nullable value followed by its own empty flag. The flag
		/// is stored and compared independently of whether the value is null: a value may be
		/// present while flagged empty, and a null value may have a clear flag. The comparison
		/// methods rely on that split.
		/// </summary>
		private sbyte? correctionNeedleBedRear;
		private bool isCorrectionNeedleBedRearEmpty;
		/// <summary>
		/// Corrections for the additional beds (rear, front, left, right) are signed bytes, so they
		/// range from -128 to 127 like the rear needle-bed correction above.
		/// </summary>
		private sbyte? correctionAdditionalBedRear;
		private bool isCorrectionAdditionalBedRearEmpty;
		private sbyte? correctionAdditionalBedFront;
		private bool isCorrectionAdditionalBedFrontEmpty;
		private sbyte? correctionAdditionalBedLeft;
		private bool isCorrectionAdditionalBedLeftEmpty;
		private sbyte? correctionAdditionalBedRight;
		private bool isCorrectionAdditionalBedRightEmpty;
		/// <summary>
		/// Directions use DirectionType. InitDefaults sets all five to Left, Save writes them by
		/// enum member name and Load reads them back with Enum.TryParse.
		/// </summary>
		private DirectionType? directionNeedleBedRear;
		private bool isDirectionNeedleBedRearEmpty;
		private DirectionType? directionAdditionalBedRear;
		private bool isDirectionAdditionalBedRearEmpty;
		private DirectionType? directionAdditionalBedFront;
		private bool isDirectionAdditionalBedFrontEmpty;
		private DirectionType? directionAdditionalBedLeft;
		private bool isDirectionAdditionalBedLeftEmpty;
		private DirectionType? directionAdditionalBedRight;
		private bool isDirectionAdditionalBedRightEmpty;
		/// <summary>
		/// Speeds are unsigned bytes (0 to 255) and have no left or right entry. The divided
		/// additional bed has one speed field instead, which the layout-aware methods use in place
		/// of per-side speeds.
		/// </summary>
		private byte? speedNeedleBedRear;
		private bool isSpeedNeedleBedRearEmpty;
		private byte? speedAdditionalBedRear;
		private bool isSpeedAdditionalBedRearEmpty;
		private byte? speedAdditionalBedFront;
		private bool isSpeedAdditionalBedFrontEmpty;
		/// <summary>
		/// The single speed shared by the left and right halves of a divided additional bed. It is
		/// copied and compared only in the divided branch of the layout-aware methods.
		/// </summary>
		private byte? speedAdditionalBedDivided;
		private bool isSpeedAdditionalBedDividedEmpty;
		/// <summary>
		/// Overracking values are signed bytes like the corrections and cover the same five beds:
		/// the rear needle bed plus the additional rear, front, left and right.
		/// </summary>
		private sbyte? overrackingNeedleBedRear;
		private bool isOverrackingNeedleBedRearEmpty;
		private sbyte? overrackingAdditionalBedRear;
		private bool isOverrackingAdditionalBedRearEmpty;
		private sbyte? overrackingAdditionalBedFront;
		private bool isOverrackingAdditionalBedFrontEmpty;
		private sbyte? overrackingAdditionalBedLeft;
		private bool isOverrackingAdditionalBedLeftEmpty;
		private sbyte? overrackingAdditionalBedRight;
		private bool isOverrackingAdditionalBedRightEmpty;

		#endregion

		/// <summary>
		/// Stores only the owner and the pattern key. Every setting stays null and every empty flag
		/// false until InitDefaults, Load, a CopyTo onto this node, or individual setters fill them
		/// in. Because the fields are written directly, construction records no transaction and
		/// raises no event.
		/// </summary>
		public TableItemRefNodeRackingCorrection(TableItemRefRackingCorrection tableItemRackingCorrection, Key16 singlePatternKey)
		{
			this.tableItemRackingCorrection = tableItemRackingCorrection;
			this.singlePatternKey = singlePatternKey;
		}

		/// <summary>
		/// Handlers registered here are called by FireChangedEvent once per changed property. The
		/// call happens after the field has been assigned, so a handler that reads the property
		/// back sees the new value.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefNodeRackingCorrectionProperties>> NodeChanged
		{
			add => this.changedEvent.Add(value);
			remove => this.changedEvent.Remove(value);
		}

		/// <summary>
		/// Exposes the owner to code in the same assembly. It is null for a node built without an
		/// owner, and after Relocate it returns the new owner.
		/// </summary>
		[CanBeNull]
		internal TableItemRefRackingCorrection TableItemRackingCorrection => this.tableItemRackingCorrection;

		#region TableItem Interface

		/// <summary>
		/// Writes starting values straight into the fields: zero for corrections and overracking,
		/// Left for directions, 32 for every speed, and an empty description. It bypasses the
		/// setters, so it records no undo step, does not mark the owner modified and raises no
		/// events. The empty flags are not touched and keep whatever they held.
		/// </summary>
		internal void InitDefaults()
		{
			correctionNeedleBedRear = (sbyte)0;
			correctionAdditionalBedRear = (sbyte)0;
			correctionAdditionalBedFront = (sbyte)0;
			correctionAdditionalBedLeft = (sbyte)0;
			correctionAdditionalBedRight = (sbyte)0;
			directionNeedleBedRear = DirectionType.Left;
			directionAdditionalBedRear = DirectionType.Left;
			directionAdditionalBedFront = DirectionType.Left;
			directionAdditionalBedLeft = DirectionType.Left;
			directionAdditionalBedRight = DirectionType.Left;
			speedNeedleBedRear = (byte)32;
			speedAdditionalBedRear = (byte)32;
			speedAdditionalBedFront = (byte)32;
			speedAdditionalBedDivided = (byte)32;
			overrackingNeedleBedRear = (sbyte)0;
			overrackingAdditionalBedRear = (sbyte)0;
			overrackingAdditionalBedFront = (sbyte)0;
			overrackingAdditionalBedLeft = (sbyte)0;
			overrackingAdditionalBedRight = (sbyte)0;
			// The description becomes an empty string rather than null. Save then omits the k1
			// attribute, but the one-argument IsDifferentToMainNode still compares descriptions,
			// because it skips that comparison only when this node's description is null.
			description = string.Empty;
		}

        /// <summary>
        /// Every setter in this class follows this sequence. An unchanged value returns
        /// immediately. Otherwise the old and new values go to AddTransactionTask while the field
        /// still holds the old one; then the field is assigned, the owner (if any) is marked
        /// modified, NodeChanged fires with this property's enum value, and a
        /// TableItemModifyMessage for this node is published. Undo through Process calls the same
        /// setter, so a replayed change also notifies listeners.
        /// </summary>
        public string Description
		{
			get => this.description;
			set
			{
				// The != operator on strings compares content, so assigning an equal string does
				// nothing. Null and the empty string count as different, so switching between them
				// is a recorded change.
				if (this.description != value)
                {
	                // The old value must come first. Process takes OldValue on undo and NewValue
	                // otherwise, so swapping these two arguments would make undo reapply the
	                // change instead of reverting it.
	                this.AddTransactionTask(this.description, value, TableItemRefNodeRackingCorrectionProperties.Description);

	                this.description = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.Description);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Rear needle-bed correction, saved as attribute t0 with its empty flag as m0. It is one
        /// of the four rear values that both CopyTo overloads and both IsDifferentToMainNode
        /// overloads include, whatever the needle-bed flags say.
        /// </summary>
        public sbyte? CorrectionNeedleBedRear
		{
			get => this.correctionNeedleBedRear;
			set
			{
				// This comparison on nullables treats null as equal to null and different from any
				// value. Changing 0 to null is therefore a real change: it is recorded and raises
				// events.
				if (this.correctionNeedleBedRear != value)
                {
	                this.AddTransactionTask(this.correctionNeedleBedRear, value, TableItemRefNodeRackingCorrectionProperties.CorrectionNeedleBedRear);

	                this.correctionNeedleBedRear = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.CorrectionNeedleBedRear);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Saved as m0, and only when true. On load, an absent m0 leaves the field as it was (false
        /// on a fresh node). In IsDifferentToMainNode a mismatch of this flag alone makes the node
        /// count as different, even when both correction values match.
        /// </summary>
        public bool IsCorrectionNeedleBedRearEmpty
		{
			get => this.isCorrectionNeedleBedRearEmpty;
			set
			{
				if (this.isCorrectionNeedleBedRearEmpty != value)
                {
	                this.AddTransactionTask(this.isCorrectionNeedleBedRearEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsCorrectionNeedleBedRearEmpty);

	                this.isCorrectionNeedleBedRearEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsCorrectionNeedleBedRearEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Additional rear-bed correction, saved as t1 with flag m1. The layout-aware CopyTo and
        /// IsDifferentToMainNode include it only when additional needle beds are present and not
        /// divided.
        /// </summary>
        public sbyte? CorrectionAdditionalBedRear
		{
			get => this.correctionAdditionalBedRear;
			set
			{
				if (this.correctionAdditionalBedRear != value)
                {
	                this.AddTransactionTask(this.correctionAdditionalBedRear, value, TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedRear);

	                this.correctionAdditionalBedRear = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedRear);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the additional rear-bed correction, saved as m1 when true. Like every
        /// flag it runs the full setter sequence, so toggling only the flag is an undoable,
        /// notified change.
        /// </summary>
        public bool IsCorrectionAdditionalBedRearEmpty
		{
			get => this.isCorrectionAdditionalBedRearEmpty;
			set
			{
				if (this.isCorrectionAdditionalBedRearEmpty != value)
                {
	                this.AddTransactionTask(this.isCorrectionAdditionalBedRearEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsCorrectionAdditionalBedRearEmpty);

	                this.isCorrectionAdditionalBedRearEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsCorrectionAdditionalBedRearEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Additional front-bed correction, saved as t2 with flag m2. In the layout-aware methods
        /// it belongs to the undivided branch together with the additional rear bed.
        /// </summary>
        public sbyte? CorrectionAdditionalBedFront
		{
			get => this.correctionAdditionalBedFront;
			set
			{
				if (this.correctionAdditionalBedFront != value)
                {
	                this.AddTransactionTask(this.correctionAdditionalBedFront, value, TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedFront);

	                this.correctionAdditionalBedFront = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedFront);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the additional front-bed correction, saved as m2 when true; it is checked
        /// in the undivided branch of the layout-aware comparison.
        /// </summary>
        public bool IsCorrectionAdditionalBedFrontEmpty
		{
			get => this.isCorrectionAdditionalBedFrontEmpty;
			set
			{
				if (this.isCorrectionAdditionalBedFrontEmpty != value)
                {
	                this.AddTransactionTask(this.isCorrectionAdditionalBedFrontEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsCorrectionAdditionalBedFrontEmpty);

	                this.isCorrectionAdditionalBedFrontEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsCorrectionAdditionalBedFrontEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Left additional-bed correction, saved as t3 with flag m3. The layout-aware methods use
        /// it only in the divided branch, alongside the right side.
        /// </summary>
        public sbyte? CorrectionAdditionalBedLeft
		{
			get => this.correctionAdditionalBedLeft;
			set
			{
				if (this.correctionAdditionalBedLeft != value)
                {
	                this.AddTransactionTask(this.correctionAdditionalBedLeft, value, TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedLeft);

	                this.correctionAdditionalBedLeft = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedLeft);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the left additional-bed correction, saved as m3 when true; it belongs to
        /// the divided branch.
        /// </summary>
        public bool IsCorrectionAdditionalBedLeftEmpty
		{
			get => this.isCorrectionAdditionalBedLeftEmpty;
			set
			{
				if (this.isCorrectionAdditionalBedLeftEmpty != value)
                {
	                this.AddTransactionTask(this.isCorrectionAdditionalBedLeftEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsCorrectionAdditionalBedLeftEmpty);

	                this.isCorrectionAdditionalBedLeftEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsCorrectionAdditionalBedLeftEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Right additional-bed correction, saved as t4 with flag m4; it is used only in the
        /// divided branch of the layout-aware methods.
        /// </summary>
        public sbyte? CorrectionAdditionalBedRight
		{
			get => this.correctionAdditionalBedRight;
			set
			{
				if (this.correctionAdditionalBedRight != value)
                {
	                this.AddTransactionTask(this.correctionAdditionalBedRight, value, TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedRight);

	                this.correctionAdditionalBedRight = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedRight);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the right additional-bed correction, saved as m4 when true.
        /// </summary>
        public bool IsCorrectionAdditionalBedRightEmpty
		{
			get => this.isCorrectionAdditionalBedRightEmpty;
			set
			{
				if (this.isCorrectionAdditionalBedRightEmpty != value)
                {
	                this.AddTransactionTask(this.isCorrectionAdditionalBedRightEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsCorrectionAdditionalBedRightEmpty);

	                this.isCorrectionAdditionalBedRightEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsCorrectionAdditionalBedRightEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Rear needle-bed direction, saved as t5 using the enum member name, with flag m5.
        /// InitDefaults sets it to Left, and every copy and comparison includes it.
        /// </summary>
        public DirectionType? DirectionNeedleBedRear
		{
			get => this.directionNeedleBedRear;
			set
			{
				if (this.directionNeedleBedRear != value)
                {
	                this.AddTransactionTask(this.directionNeedleBedRear, value, TableItemRefNodeRackingCorrectionProperties.DirectionNeedleBedRear);

	                this.directionNeedleBedRear = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.DirectionNeedleBedRear);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the rear needle-bed direction, saved as m5 when true. In
        /// IsDifferentToMainNode it is checked after the value rather than before. That order does
        /// not change the result, because either mismatch returns true.
        /// </summary>
        public bool IsDirectionNeedleBedRearEmpty
		{
			get => this.isDirectionNeedleBedRearEmpty;
			set
			{
				if (this.isDirectionNeedleBedRearEmpty != value)
                {
	                this.AddTransactionTask(this.isDirectionNeedleBedRearEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsDirectionNeedleBedRearEmpty);

	                this.isDirectionNeedleBedRearEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsDirectionNeedleBedRearEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Additional rear-bed direction, saved as t6 with flag m6; it is part of the undivided
        /// branch of the layout-aware methods.
        /// </summary>
        public DirectionType? DirectionAdditionalBedRear
		{
			get => this.directionAdditionalBedRear;
			set
			{
				if (this.directionAdditionalBedRear != value)
                {
	                this.AddTransactionTask(this.directionAdditionalBedRear, value, TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedRear);

	                this.directionAdditionalBedRear = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedRear);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the additional rear-bed direction, saved as m6 when true.
        /// </summary>
        public bool IsDirectionAdditionalBedRearEmpty
		{
			get => this.isDirectionAdditionalBedRearEmpty;
			set
			{
				if (this.isDirectionAdditionalBedRearEmpty != value)
                {
	                this.AddTransactionTask(this.isDirectionAdditionalBedRearEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsDirectionAdditionalBedRearEmpty);

	                this.isDirectionAdditionalBedRearEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsDirectionAdditionalBedRearEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Additional front-bed direction, saved as t7 with flag m7; it is part of the undivided
        /// branch.
        /// </summary>
        public DirectionType? DirectionAdditionalBedFront
		{
			get => this.directionAdditionalBedFront;
			set
			{
				if (this.directionAdditionalBedFront != value)
                {
	                this.AddTransactionTask(this.directionAdditionalBedFront, value, TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedFront);

	                this.directionAdditionalBedFront = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedFront);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the additional front-bed direction, saved as m7 when true.
        /// </summary>
        public bool IsDirectionAdditionalBedFrontEmpty
		{
			get => this.isDirectionAdditionalBedFrontEmpty;
			set
			{
				if (this.isDirectionAdditionalBedFrontEmpty != value)
                {
	                this.AddTransactionTask(this.isDirectionAdditionalBedFrontEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsDirectionAdditionalBedFrontEmpty);

	                this.isDirectionAdditionalBedFrontEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsDirectionAdditionalBedFrontEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Left additional-bed direction, saved as t8 with flag m8; it is part of the divided
        /// branch.
        /// </summary>
        public DirectionType? DirectionAdditionalBedLeft
		{
			get => this.directionAdditionalBedLeft;
			set
			{
				if (this.directionAdditionalBedLeft != value)
                {
	                this.AddTransactionTask(this.directionAdditionalBedLeft, value, TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedLeft);

	                this.directionAdditionalBedLeft = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedLeft);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the left additional-bed direction, saved as m8 when true.
        /// </summary>
        public bool IsDirectionAdditionalBedLeftEmpty
		{
			get => this.isDirectionAdditionalBedLeftEmpty;
			set
			{
				if (this.isDirectionAdditionalBedLeftEmpty != value)
                {
	                this.AddTransactionTask(this.isDirectionAdditionalBedLeftEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsDirectionAdditionalBedLeftEmpty);

	                this.isDirectionAdditionalBedLeftEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsDirectionAdditionalBedLeftEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Right additional-bed direction, saved as t9 with flag m9; it is part of the divided
        /// branch.
        /// </summary>
        public DirectionType? DirectionAdditionalBedRight
		{
			get => this.directionAdditionalBedRight;
			set
			{
				if (this.directionAdditionalBedRight != value)
                {
	                this.AddTransactionTask(this.directionAdditionalBedRight, value, TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedRight);

	                this.directionAdditionalBedRight = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedRight);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the right additional-bed direction, saved as m9 when true; m9 is the last
        /// of the "m" flag attributes.
        /// </summary>
        public bool IsDirectionAdditionalBedRightEmpty
		{
			get => this.isDirectionAdditionalBedRightEmpty;
			set
			{
				if (this.isDirectionAdditionalBedRightEmpty != value)
                {
	                this.AddTransactionTask(this.isDirectionAdditionalBedRightEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsDirectionAdditionalBedRightEmpty);

	                this.isDirectionAdditionalBedRightEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsDirectionAdditionalBedRightEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Rear needle-bed speed, an unsigned byte saved as u0 with flag p0. InitDefaults sets it
        /// to 32, and every copy and comparison includes it.
        /// </summary>
        public byte? SpeedNeedleBedRear
		{
			get => this.speedNeedleBedRear;
			set
			{
				if (this.speedNeedleBedRear != value)
                {
	                this.AddTransactionTask(this.speedNeedleBedRear, value, TableItemRefNodeRackingCorrectionProperties.SpeedNeedleBedRear);

	                this.speedNeedleBedRear = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.SpeedNeedleBedRear);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the rear needle-bed speed, saved as p0 when true. The "p" series holds
        /// the speed and overracking flags.
        /// </summary>
        public bool IsSpeedNeedleBedRearEmpty
		{
			get => this.isSpeedNeedleBedRearEmpty;
			set
			{
				if (this.isSpeedNeedleBedRearEmpty != value)
                {
	                this.AddTransactionTask(this.isSpeedNeedleBedRearEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsSpeedNeedleBedRearEmpty);

	                this.isSpeedNeedleBedRearEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsSpeedNeedleBedRearEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Additional rear-bed speed, saved as u1 with flag p1; it is used only in the undivided
        /// branch.
        /// </summary>
        public byte? SpeedAdditionalBedRear
		{
			get => this.speedAdditionalBedRear;
			set
			{
				if (this.speedAdditionalBedRear != value)
                {
	                this.AddTransactionTask(this.speedAdditionalBedRear, value, TableItemRefNodeRackingCorrectionProperties.SpeedAdditionalBedRear);

	                this.speedAdditionalBedRear = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.SpeedAdditionalBedRear);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the additional rear-bed speed, saved as p1 when true.
        /// </summary>
        public bool IsSpeedAdditionalBedRearEmpty
		{
			get => this.isSpeedAdditionalBedRearEmpty;
			set
			{
				if (this.isSpeedAdditionalBedRearEmpty != value)
                {
	                this.AddTransactionTask(this.isSpeedAdditionalBedRearEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsSpeedAdditionalBedRearEmpty);

	                this.isSpeedAdditionalBedRearEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsSpeedAdditionalBedRearEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Additional front-bed speed, saved as u2 with flag p2; it is used only in the undivided
        /// branch.
        /// </summary>
        public byte? SpeedAdditionalBedFront
		{
			get => this.speedAdditionalBedFront;
			set
			{
				if (this.speedAdditionalBedFront != value)
                {
	                this.AddTransactionTask(this.speedAdditionalBedFront, value, TableItemRefNodeRackingCorrectionProperties.SpeedAdditionalBedFront);

	                this.speedAdditionalBedFront = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.SpeedAdditionalBedFront);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the additional front-bed speed, saved as p2 when true.
        /// </summary>
        public bool IsSpeedAdditionalBedFrontEmpty
		{
			get => this.isSpeedAdditionalBedFrontEmpty;
			set
			{
				if (this.isSpeedAdditionalBedFrontEmpty != value)
                {
	                this.AddTransactionTask(this.isSpeedAdditionalBedFrontEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsSpeedAdditionalBedFrontEmpty);

	                this.isSpeedAdditionalBedFrontEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsSpeedAdditionalBedFrontEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// The divided bed's shared speed, saved as u3 with flag p3. In the divided branch it is
        /// the only speed copied or compared, standing in for both the left and right sides.
        /// </summary>
        public byte? SpeedAdditionalBedDivided
		{
			get => this.speedAdditionalBedDivided;
			set
			{
				if (this.speedAdditionalBedDivided != value)
                {
	                this.AddTransactionTask(this.speedAdditionalBedDivided, value, TableItemRefNodeRackingCorrectionProperties.SpeedAdditionalBedDivided);

	                this.speedAdditionalBedDivided = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.SpeedAdditionalBedDivided);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the divided-bed speed, saved as p3 when true.
        /// </summary>
        public bool IsSpeedAdditionalBedDividedEmpty
		{
			get => this.isSpeedAdditionalBedDividedEmpty;
			set
			{
				if (this.isSpeedAdditionalBedDividedEmpty != value)
                {
	                this.AddTransactionTask(this.isSpeedAdditionalBedDividedEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsSpeedAdditionalBedDividedEmpty);

	                this.isSpeedAdditionalBedDividedEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsSpeedAdditionalBedDividedEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Rear needle-bed overracking, a signed byte saved as u4 with flag p4. The "u" attribute
        /// series runs on from the speeds into the overracking values, and every copy and
        /// comparison includes this one.
        /// </summary>
        public sbyte? OverrackingNeedleBedRear
		{
			get => this.overrackingNeedleBedRear;
			set
			{
				if (this.overrackingNeedleBedRear != value)
                {
	                this.AddTransactionTask(this.overrackingNeedleBedRear, value, TableItemRefNodeRackingCorrectionProperties.OverrackingNeedleBedRear);

	                this.overrackingNeedleBedRear = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.OverrackingNeedleBedRear);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the rear needle-bed overracking, saved as p4 when true.
        /// </summary>
        public bool IsOverrackingNeedleBedRearEmpty
		{
			get => this.isOverrackingNeedleBedRearEmpty;
			set
			{
				if (this.isOverrackingNeedleBedRearEmpty != value)
                {
	                this.AddTransactionTask(this.isOverrackingNeedleBedRearEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsOverrackingNeedleBedRearEmpty);

	                this.isOverrackingNeedleBedRearEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsOverrackingNeedleBedRearEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Additional rear-bed overracking, saved as u5 with flag p5; it is part of the undivided
        /// branch.
        /// </summary>
        public sbyte? OverrackingAdditionalBedRear
		{
			get => this.overrackingAdditionalBedRear;
			set
			{
				if (this.overrackingAdditionalBedRear != value)
                {
	                this.AddTransactionTask(this.overrackingAdditionalBedRear, value, TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedRear);

	                this.overrackingAdditionalBedRear = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedRear);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the additional rear-bed overracking, saved as p5 when true.
        /// </summary>
        public bool IsOverrackingAdditionalBedRearEmpty
		{
			get => this.isOverrackingAdditionalBedRearEmpty;
			set
			{
				if (this.isOverrackingAdditionalBedRearEmpty != value)
                {
	                this.AddTransactionTask(this.isOverrackingAdditionalBedRearEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsOverrackingAdditionalBedRearEmpty);

	                this.isOverrackingAdditionalBedRearEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsOverrackingAdditionalBedRearEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Additional front-bed overracking, saved as u6 with flag p6; it is part of the undivided
        /// branch.
        /// </summary>
        public sbyte? OverrackingAdditionalBedFront
		{
			get => this.overrackingAdditionalBedFront;
			set
			{
				if (this.overrackingAdditionalBedFront != value)
                {
	                this.AddTransactionTask(this.overrackingAdditionalBedFront, value, TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedFront);

	                this.overrackingAdditionalBedFront = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedFront);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the additional front-bed overracking, saved as p6 when true.
        /// </summary>
        public bool IsOverrackingAdditionalBedFrontEmpty
		{
			get => this.isOverrackingAdditionalBedFrontEmpty;
			set
			{
				if (this.isOverrackingAdditionalBedFrontEmpty != value)
                {
	                this.AddTransactionTask(this.isOverrackingAdditionalBedFrontEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsOverrackingAdditionalBedFrontEmpty);

	                this.isOverrackingAdditionalBedFrontEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsOverrackingAdditionalBedFrontEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Left additional-bed overracking, saved as u7 with flag p7; it is part of the divided
        /// branch.
        /// </summary>
        public sbyte? OverrackingAdditionalBedLeft
		{
			get => this.overrackingAdditionalBedLeft;
			set
			{
				if (this.overrackingAdditionalBedLeft != value)
                {
	                this.AddTransactionTask(this.overrackingAdditionalBedLeft, value, TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedLeft);

	                this.overrackingAdditionalBedLeft = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedLeft);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the left additional-bed overracking, saved as p7 when true.
        /// </summary>
        public bool IsOverrackingAdditionalBedLeftEmpty
		{
			get => this.isOverrackingAdditionalBedLeftEmpty;
			set
			{
				if (this.isOverrackingAdditionalBedLeftEmpty != value)
                {
	                this.AddTransactionTask(this.isOverrackingAdditionalBedLeftEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsOverrackingAdditionalBedLeftEmpty);

	                this.isOverrackingAdditionalBedLeftEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsOverrackingAdditionalBedLeftEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Right additional-bed overracking, saved as u8 with flag p8; it is part of the divided
        /// branch.
        /// </summary>
        public sbyte? OverrackingAdditionalBedRight
		{
			get => this.overrackingAdditionalBedRight;
			set
			{
				if (this.overrackingAdditionalBedRight != value)
                {
	                this.AddTransactionTask(this.overrackingAdditionalBedRight, value, TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedRight);

	                this.overrackingAdditionalBedRight = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedRight);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Empty flag for the right additional-bed overracking, saved as p8 when true; it is the
        /// last field handled by Save, Load and Process.
        /// </summary>
        public bool IsOverrackingAdditionalBedRightEmpty
		{
			get => this.isOverrackingAdditionalBedRightEmpty;
			set
			{
				if (this.isOverrackingAdditionalBedRightEmpty != value)
                {
	                this.AddTransactionTask(this.isOverrackingAdditionalBedRightEmpty, value, TableItemRefNodeRackingCorrectionProperties.IsOverrackingAdditionalBedRightEmpty);

	                this.isOverrackingAdditionalBedRightEmpty = value;

	                this.tableItemRackingCorrection?.SetModified();
	                this.FireChangedEvent(TableItemRefNodeRackingCorrectionProperties.IsOverrackingAdditionalBedRightEmpty);
	                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

        /// <summary>
        /// Follows the chain owner, Table, PatternProject, PatternCollection and returns null at
        /// the first missing link. It then scans SinglePatternsOfAllOrders for the first pattern
        /// whose Key.Key equals this node's stored key, and returns null when none matches.
        /// </summary>
        public ISinglePatternData FindSinglePattern()
		{
			var patternProject = this.tableItemRackingCorrection?.Table?.PatternProject;
			if (patternProject == null)
				return null;

			var pc = patternProject.PatternCollection;
			if (pc == null)
				return null;

			// Only the inner Key values are compared. If several patterns share that key, the
			// first one in enumeration order is returned.
			return pc.SinglePatternsOfAllOrders.FirstOrDefault(singlePatternData => singlePatternData.Key.Key == this.singlePatternKey.Key);
		}

		/// <summary>
		/// Resolves the project through the same owner and Table chain as FindSinglePattern; it is
		/// null when either link is missing, for example before Relocate gives an ownerless node an
		/// owner.
		/// </summary>
		public override PatternProjectData PatternProject => this.tableItemRackingCorrection?.Table?.PatternProject;

		#endregion

		/// <summary>
		/// Copies every setting and every empty flag onto target through the interface setters, so
		/// each assignment runs the target's own change handling. When target is this class,
		/// unchanged fields are skipped by its setter guards, and only real differences create undo
		/// entries and events.
		/// </summary>
		public void CopyTo(ITableItemRefNodeRackingCorrection target, bool withEmptyDescription)
        {
            // The description is copied only when it is non-empty or when withEmptyDescription is
            // true. For example, with description "" and withEmptyDescription false, the target
            // keeps its own description; with true, it is overwritten with "" (or null).
            if (!string.IsNullOrEmpty(this.description) || withEmptyDescription)
            {
                target.Description = this.description;
            }

            // Each value is copied immediately before its flag, so the pair stays together. The
            // order of pairs is irrelevant to the result because each setter affects only its own
            // field.
            target.CorrectionNeedleBedRear = this.correctionNeedleBedRear;
            target.IsCorrectionNeedleBedRearEmpty = this.isCorrectionNeedleBedRearEmpty;
            target.CorrectionAdditionalBedRear = this.correctionAdditionalBedRear;
            target.IsCorrectionAdditionalBedRearEmpty = this.isCorrectionAdditionalBedRearEmpty;
            target.CorrectionAdditionalBedFront = this.correctionAdditionalBedFront;
            target.IsCorrectionAdditionalBedFrontEmpty = this.isCorrectionAdditionalBedFrontEmpty;
            target.CorrectionAdditionalBedLeft = this.correctionAdditionalBedLeft;
            target.IsCorrectionAdditionalBedLeftEmpty = this.isCorrectionAdditionalBedLeftEmpty;
            target.CorrectionAdditionalBedRight = this.correctionAdditionalBedRight;
            target.IsCorrectionAdditionalBedRightEmpty = this.isCorrectionAdditionalBedRightEmpty;
            target.DirectionNeedleBedRear = this.directionNeedleBedRear;
            target.IsDirectionNeedleBedRearEmpty = this.isDirectionNeedleBedRearEmpty;
            target.DirectionAdditionalBedRear = this.directionAdditionalBedRear;
            target.IsDirectionAdditionalBedRearEmpty = this.isDirectionAdditionalBedRearEmpty;
            target.DirectionAdditionalBedFront = this.directionAdditionalBedFront;
            target.IsDirectionAdditionalBedFrontEmpty = this.isDirectionAdditionalBedFrontEmpty;
            target.DirectionAdditionalBedLeft = this.directionAdditionalBedLeft;
            target.IsDirectionAdditionalBedLeftEmpty = this.isDirectionAdditionalBedLeftEmpty;
            target.DirectionAdditionalBedRight = this.directionAdditionalBedRight;
            target.IsDirectionAdditionalBedRightEmpty = this.isDirectionAdditionalBedRightEmpty;
            target.SpeedNeedleBedRear = this.speedNeedleBedRear;
            target.IsSpeedNeedleBedRearEmpty = this.isSpeedNeedleBedRearEmpty;
            target.SpeedAdditionalBedRear = this.speedAdditionalBedRear;
            target.IsSpeedAdditionalBedRearEmpty = this.isSpeedAdditionalBedRearEmpty;
            target.SpeedAdditionalBedFront = this.speedAdditionalBedFront;
            target.IsSpeedAdditionalBedFrontEmpty = this.isSpeedAdditionalBedFrontEmpty;
            target.SpeedAdditionalBedDivided = this.speedAdditionalBedDivided;
            target.IsSpeedAdditionalBedDividedEmpty = this.isSpeedAdditionalBedDividedEmpty;
            target.OverrackingNeedleBedRear = this.overrackingNeedleBedRear;
            target.IsOverrackingNeedleBedRearEmpty = this.isOverrackingNeedleBedRearEmpty;
            target.OverrackingAdditionalBedRear = this.overrackingAdditionalBedRear;
            target.IsOverrackingAdditionalBedRearEmpty = this.isOverrackingAdditionalBedRearEmpty;
            target.OverrackingAdditionalBedFront = this.overrackingAdditionalBedFront;
            target.IsOverrackingAdditionalBedFrontEmpty = this.isOverrackingAdditionalBedFrontEmpty;
            target.OverrackingAdditionalBedLeft = this.overrackingAdditionalBedLeft;
            target.IsOverrackingAdditionalBedLeftEmpty = this.isOverrackingAdditionalBedLeftEmpty;
            target.OverrackingAdditionalBedRight = this.overrackingAdditionalBedRight;
            target.IsOverrackingAdditionalBedRightEmpty = this.isOverrackingAdditionalBedRightEmpty;
        }

        /// <summary>
        /// Copies the description under the same rule as the first overload and the four rear
        /// needle-bed pairs unconditionally. It then copies the additional-bed settings chosen by
        /// the two flags. When hasAdditionalNeedleBeds is false, every additional-bed field on the
        /// target is left unchanged, and hasAdditionalNeedleBedDevided is read only when that first
        /// flag is true.
        /// </summary>
        public void CopyTo(ITableItemRefNodeRackingCorrection target, bool withEmptyDescription,
            bool hasAdditionalNeedleBeds, bool hasAdditionalNeedleBedDevided)
        {
            if (!string.IsNullOrEmpty(this.description) || withEmptyDescription)
            {
                target.Description = this.description;
            }

            // The rear needle-bed correction, direction, speed and overracking are copied in every
            // case, matching the fields the one-argument IsDifferentToMainNode compares.
            target.CorrectionNeedleBedRear = this.correctionNeedleBedRear;
            target.IsCorrectionNeedleBedRearEmpty = this.isCorrectionNeedleBedRearEmpty;
            target.DirectionNeedleBedRear = this.directionNeedleBedRear;
            target.IsDirectionNeedleBedRearEmpty = this.isDirectionNeedleBedRearEmpty;
            target.SpeedNeedleBedRear = this.speedNeedleBedRear;
            target.IsSpeedNeedleBedRearEmpty = this.isSpeedNeedleBedRearEmpty;
            target.OverrackingNeedleBedRear = this.overrackingNeedleBedRear;
            target.IsOverrackingNeedleBedRearEmpty = this.isOverrackingNeedleBedRearEmpty;

            if (hasAdditionalNeedleBeds)
            {
                // Divided branch: left and right direction, correction and overracking, plus the
                // single divided speed. The per-side speeds and the front and rear additional-bed
                // fields stay as they were on the target.
                if (hasAdditionalNeedleBedDevided)
                {
                    target.DirectionAdditionalBedLeft = this.directionAdditionalBedLeft;
                    target.IsDirectionAdditionalBedLeftEmpty = this.isDirectionAdditionalBedLeftEmpty;
                    target.CorrectionAdditionalBedLeft = this.correctionAdditionalBedLeft;
                    target.IsCorrectionAdditionalBedLeftEmpty = this.isCorrectionAdditionalBedLeftEmpty;
                    target.OverrackingAdditionalBedLeft = this.overrackingAdditionalBedLeft;
                    target.IsOverrackingAdditionalBedLeftEmpty = this.isOverrackingAdditionalBedLeftEmpty;

                    target.DirectionAdditionalBedRight = this.directionAdditionalBedRight;
                    target.IsDirectionAdditionalBedRightEmpty = this.isDirectionAdditionalBedRightEmpty;
                    target.CorrectionAdditionalBedRight = this.correctionAdditionalBedRight;
                    target.IsCorrectionAdditionalBedRightEmpty = this.isCorrectionAdditionalBedRightEmpty;
                    target.OverrackingAdditionalBedRight = this.overrackingAdditionalBedRight;
                    target.IsOverrackingAdditionalBedRightEmpty = this.isOverrackingAdditionalBedRightEmpty;

                    target.SpeedAdditionalBedDivided = this.speedAdditionalBedDivided;
                    target.IsSpeedAdditionalBedDividedEmpty = this.isSpeedAdditionalBedDividedEmpty;
                }
                else
                {
                    // Undivided branch: direction, correction, speed and overracking for both the
                    // front and rear additional beds. The left, right and divided-speed fields on
                    // the target are left alone.
                    target.DirectionAdditionalBedFront = this.directionAdditionalBedFront;
                    target.IsDirectionAdditionalBedFrontEmpty = this.isDirectionAdditionalBedFrontEmpty;
                    target.CorrectionAdditionalBedFront = this.correctionAdditionalBedFront;
                    target.IsCorrectionAdditionalBedFrontEmpty = this.isCorrectionAdditionalBedFrontEmpty;
                    target.SpeedAdditionalBedFront = this.speedAdditionalBedFront;
                    target.IsSpeedAdditionalBedFrontEmpty = this.isSpeedAdditionalBedFrontEmpty;
                    target.OverrackingAdditionalBedFront = this.overrackingAdditionalBedFront;
                    target.IsOverrackingAdditionalBedFrontEmpty = this.isOverrackingAdditionalBedFrontEmpty;

                    target.DirectionAdditionalBedRear = this.directionAdditionalBedRear;
                    target.IsDirectionAdditionalBedRearEmpty = this.isDirectionAdditionalBedRearEmpty;
                    target.CorrectionAdditionalBedRear = this.correctionAdditionalBedRear;
                    target.IsCorrectionAdditionalBedRearEmpty = this.isCorrectionAdditionalBedRearEmpty;
                    target.SpeedAdditionalBedRear = this.speedAdditionalBedRear;
                    target.IsSpeedAdditionalBedRearEmpty = this.isSpeedAdditionalBedRearEmpty;
                    target.OverrackingAdditionalBedRear = this.overrackingAdditionalBedRear;
                    target.IsOverrackingAdditionalBedRearEmpty = this.isOverrackingAdditionalBedRearEmpty;
                }
            }
        }

        /// <summary>
        /// Decides whether this node differs from the main node, looking only at the description
        /// and the four rear needle-bed settings; additional beds are left to the three-argument
        /// overload. For each setting, a mismatch in the empty flag means "different". The value is
        /// compared only when this node's flag is clear and its value is non-null, so only this
        /// node's side gates the value check.
        /// </summary>
        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
		{
			// A direct cast, so mainNodeBase must be a TableItemRefNodeRackingCorrection or an
			// InvalidCastException is thrown. A null argument passes the cast but then fails on
			// the first field access.
			var tableItem = (TableItemRefNodeRackingCorrection)mainNodeBase;

			// Descriptions are compared only when this node's description is non-null. Both sides
			// are passed through TranslationManager.GetTextByGID and compared ordinally, which
			// means case-sensitive and culture-independent. When this node's description is null,
			// description differences are ignored.
			if (this.description != null)
            {
	            if (string.CompareOrdinal(TranslationManager.GetTextByGID(this.description), TranslationManager.GetTextByGID(tableItem.description)) != 0)
		            return true;
            }

            // Worked cases: this has correction 3 with a clear flag and the main node has 5, so
            // the result is true. If this value is null instead, the value check is skipped and
            // the main node's 5 makes no difference. If both flags are set, 3 against 7 is also no
            // difference.
            if (this.isCorrectionNeedleBedRearEmpty != tableItem.isCorrectionNeedleBedRearEmpty)
				return true;
			if (!this.isCorrectionNeedleBedRearEmpty && this.correctionNeedleBedRear.HasValue)
			{
				if (this.correctionNeedleBedRear != tableItem.correctionNeedleBedRear)
					return true;
			}

			// The same rule applied to direction. Here the value is checked before the flag, which
			// gives the same result because either mismatch alone returns true.
			if (!this.isDirectionNeedleBedRearEmpty && this.directionNeedleBedRear.HasValue)
			{
				if (this.directionNeedleBedRear != tableItem.directionNeedleBedRear)
					return true;
			}
			if (this.isDirectionNeedleBedRearEmpty != tableItem.isDirectionNeedleBedRearEmpty)
				return true;
			
			// The rear needle-bed speed uses the same gated value check followed by the flag
			// check. Nullable != makes 32 against null count as a mismatch once this side passes
			// the gate.
			if (!this.isSpeedNeedleBedRearEmpty && this.speedNeedleBedRear.HasValue)
			{
				if (this.speedNeedleBedRear != tableItem.speedNeedleBedRear)
					return true;
			}
			if (this.isSpeedNeedleBedRearEmpty != tableItem.isSpeedNeedleBedRearEmpty)
				return true;
			
			// Rear needle-bed overracking is the last setting checked; the same gating applies as
			// for the other three.
			if (!this.isOverrackingNeedleBedRearEmpty && this.overrackingNeedleBedRear.HasValue)
			{
				if (this.overrackingNeedleBedRear != tableItem.overrackingNeedleBedRear)
					return true;
			}
			if (this.isOverrackingNeedleBedRearEmpty != tableItem.isOverrackingNeedleBedRearEmpty)
				return true;

			// Reached only when the description (if compared) and all four rear needle-bed
			// settings passed their checks.
			return false;
		}

		/// <summary>
		/// A strict field-by-field equality that includes the description. See IsEqualInternal for
		/// how it differs from IsDifferentToMainNode.
		/// </summary>
		public bool IsEqual(ITableItemRefNodeBase other)
		{
			return this.IsEqualInternal(other, true);
		}

		/// <summary>
		/// The same strict comparison with the description skipped, for callers that treat a text
		/// change as irrelevant.
		/// </summary>
		public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
		{
			return this.IsEqualInternal(other, false);
		}

		/// <summary>
		/// Runs the one-argument check first, then compares the additional-bed settings selected by
		/// the flags, using the same rule: a flag mismatch means "different", and a value is
		/// compared only when this node's flag is clear and its value is non-null. The fields
		/// covered per branch match those copied by the layout-aware CopyTo.
		/// </summary>
		public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool hasAdditionalNeedleBeds,
			bool hasAdditionalNeedleBedDevided)
		{
			// The cast runs before the delegated call, so a wrong node type throws here first.
			var tableItem = (TableItemRefNodeRackingCorrection)mainNodeBase;

			if (this.IsDifferentToMainNode(mainNodeBase))
				return true;

			// With no additional needle beds, the result is exactly the one-argument result.
			if (hasAdditionalNeedleBeds)
			{
				// Divided layout: left and right direction, correction and overracking, then the
				// shared divided speed. The front and rear additional-bed fields are not looked
				// at.
				if (hasAdditionalNeedleBedDevided)
				{
					if (!this.isDirectionAdditionalBedLeftEmpty && this.directionAdditionalBedLeft.HasValue)
					{
						if (this.directionAdditionalBedLeft != tableItem.directionAdditionalBedLeft)
							return true;
					}
					if (this.isDirectionAdditionalBedLeftEmpty != tableItem.isDirectionAdditionalBedLeftEmpty)
						return true;

					if (!this.isCorrectionAdditionalBedLeftEmpty && this.correctionAdditionalBedLeft.HasValue)
					{
						if (this.correctionAdditionalBedLeft != tableItem.correctionAdditionalBedLeft)
							return true;
					}
					if (this.isCorrectionAdditionalBedLeftEmpty != tableItem.isCorrectionAdditionalBedLeftEmpty)
						return true;

					if (!this.isOverrackingAdditionalBedLeftEmpty && this.overrackingAdditionalBedLeft.HasValue)
					{
						if (this.overrackingAdditionalBedLeft != tableItem.overrackingAdditionalBedLeft)
							return true;
					}
					if (this.isOverrackingAdditionalBedLeftEmpty != tableItem.isOverrackingAdditionalBedLeftEmpty)
						return true;

					if (!this.isDirectionAdditionalBedRightEmpty && this.directionAdditionalBedRight.HasValue)
					{
						if (this.directionAdditionalBedRight != tableItem.directionAdditionalBedRight)
							return true;
					}
					if (this.isDirectionAdditionalBedRightEmpty != tableItem.isDirectionAdditionalBedRightEmpty)
						return true;

					if (!this.isCorrectionAdditionalBedRightEmpty && this.correctionAdditionalBedRight.HasValue)
					{
						if (this.correctionAdditionalBedRight != tableItem.correctionAdditionalBedRight)
							return true;
					}
					if (this.isCorrectionAdditionalBedRightEmpty != tableItem.isCorrectionAdditionalBedRightEmpty)
						return true;

					if (!this.isOverrackingAdditionalBedRightEmpty && this.overrackingAdditionalBedRight.HasValue)
					{
						if (this.overrackingAdditionalBedRight != tableItem.overrackingAdditionalBedRight)
							return true;
					}
					if (this.isOverrackingAdditionalBedRightEmpty != tableItem.isOverrackingAdditionalBedRightEmpty)
						return true;

					if (!this.isSpeedAdditionalBedDividedEmpty && this.speedAdditionalBedDivided.HasValue)
					{
						if (this.speedAdditionalBedDivided != tableItem.speedAdditionalBedDivided)
							return true;
					}
					if (this.isSpeedAdditionalBedDividedEmpty != tableItem.isSpeedAdditionalBedDividedEmpty)
						return true;
				}
				else
				{
					// Undivided layout: correction, direction, speed and overracking for the
					// additional rear and front beds, eight value and flag pairs in all. The left,
					// right and divided-speed fields are not looked at.
					if (!this.isCorrectionAdditionalBedRearEmpty && this.correctionAdditionalBedRear.HasValue)
					{
						if (this.correctionAdditionalBedRear != tableItem.correctionAdditionalBedRear)
							return true;
					}
					if (this.isCorrectionAdditionalBedRearEmpty != tableItem.isCorrectionAdditionalBedRearEmpty)
						return true;

					if (!this.isCorrectionAdditionalBedFrontEmpty && this.correctionAdditionalBedFront.HasValue)
					{
						if (this.correctionAdditionalBedFront != tableItem.correctionAdditionalBedFront)
							return true;
					}
					if (this.isCorrectionAdditionalBedFrontEmpty != tableItem.isCorrectionAdditionalBedFrontEmpty)
						return true;

					if (!this.isDirectionAdditionalBedRearEmpty && this.directionAdditionalBedRear.HasValue)
					{
						if (this.directionAdditionalBedRear != tableItem.directionAdditionalBedRear)
							return true;
					}
					if (this.isDirectionAdditionalBedRearEmpty != tableItem.isDirectionAdditionalBedRearEmpty)
						return true;

					if (!this.isDirectionAdditionalBedFrontEmpty && this.directionAdditionalBedFront.HasValue)
					{
						if (this.directionAdditionalBedFront != tableItem.directionAdditionalBedFront)
							return true;
					}
					if (this.isDirectionAdditionalBedFrontEmpty != tableItem.isDirectionAdditionalBedFrontEmpty)
						return true;

					if (!this.isSpeedAdditionalBedRearEmpty && this.speedAdditionalBedRear.HasValue)
					{
						if (this.speedAdditionalBedRear != tableItem.speedAdditionalBedRear)
							return true;
					}
					if (this.isSpeedAdditionalBedRearEmpty != tableItem.isSpeedAdditionalBedRearEmpty)
						return true;

					if (!this.isSpeedAdditionalBedFrontEmpty && this.speedAdditionalBedFront.HasValue)
					{
						if (this.speedAdditionalBedFront != tableItem.speedAdditionalBedFront)
							return true;
					}
					if (this.isSpeedAdditionalBedFrontEmpty != tableItem.isSpeedAdditionalBedFrontEmpty)
						return true;

					if (!this.isOverrackingAdditionalBedRearEmpty && this.overrackingAdditionalBedRear.HasValue)
					{
						if (this.overrackingAdditionalBedRear != tableItem.overrackingAdditionalBedRear)
							return true;
					}
					if (this.isOverrackingAdditionalBedRearEmpty != tableItem.isOverrackingAdditionalBedRearEmpty)
						return true;

					if (!this.isOverrackingAdditionalBedFrontEmpty && this.overrackingAdditionalBedFront.HasValue)
					{
						if (this.overrackingAdditionalBedFront != tableItem.overrackingAdditionalBedFront)
							return true;
					}
					if (this.isOverrackingAdditionalBedFrontEmpty != tableItem.isOverrackingAdditionalBedFrontEmpty)
						return true;
				}
			}

			// Reached only when the base check and every pair in the chosen branch found no
			// difference.
			return false;
		}

		/// <summary>
		/// Points the node at a different owner by writing the field directly, with no transaction
		/// task or event. Later setter calls mark the new owner modified, and FindSinglePattern and
		/// PatternProject resolve through it.
		/// </summary>
		internal void Relocate(TableItemRefRackingCorrection modifyEnqueue)
		{
			this.tableItemRackingCorrection = modifyEnqueue;
		}

		/// <summary>
		/// Wraps the property's enum value in EventArgs and raises it through changedEvent with
		/// this node as sender. Setters call it only after the field has been assigned.
		/// </summary>
		private void FireChangedEvent(TableItemRefNodeRackingCorrectionProperties property)
		{
			this.changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeRackingCorrectionProperties>(property));
		}

		/// <summary>
		/// Generic, so the task keeps each property's own type: string, sbyte?, byte?,
		/// DirectionType? or bool. Process later casts the task to IDataTaskRef of that same type,
		/// so the type used here and the cast there must match for every property. When
		/// TransactionManagerAccess.Instance is null, nothing is recorded.
		/// </summary>
		private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
		{
			TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
		}

		/// <summary>
		/// Returns false at the first mismatch. Unlike IsDifferentToMainNode, it compares raw
		/// values whatever the empty flags say, treats null as a value, and covers every bed.
		/// Example: both nodes flagged empty with corrections 1 and 2 are unequal here, yet not
		/// different under IsDifferentToMainNode.
		/// </summary>
		private bool IsEqualInternal(ITableItemRefNodeBase other, bool withDescription)
		{
			// The type pattern fails for null or any other node type, so those inputs return false
			// instead of throwing.
			if (!(other is TableItemRefNodeRackingCorrection tableItem))
				return false;

			if (tableItem.correctionNeedleBedRear != this.correctionNeedleBedRear)
				return false;
			if (tableItem.isCorrectionNeedleBedRearEmpty != this.isCorrectionNeedleBedRearEmpty)
				return false;
			if (tableItem.correctionAdditionalBedRear != this.correctionAdditionalBedRear)
				return false;
			if (tableItem.isCorrectionAdditionalBedRearEmpty != this.isCorrectionAdditionalBedRearEmpty)
				return false;
			if (tableItem.correctionAdditionalBedFront != this.correctionAdditionalBedFront)
				return false;
			if (tableItem.isCorrectionAdditionalBedFrontEmpty != this.isCorrectionAdditionalBedFrontEmpty)
				return false;
			if (tableItem.correctionAdditionalBedLeft != this.correctionAdditionalBedLeft)
				return false;
			if (tableItem.isCorrectionAdditionalBedLeftEmpty != this.isCorrectionAdditionalBedLeftEmpty)
				return false;
			if (tableItem.correctionAdditionalBedRight != this.correctionAdditionalBedRight)
				return false;
			if (tableItem.isCorrectionAdditionalBedRightEmpty != this.isCorrectionAdditionalBedRightEmpty)
				return false;
			if (tableItem.directionNeedleBedRear != this.directionNeedleBedRear)
				return false;
			if (tableItem.isDirectionNeedleBedRearEmpty != this.isDirectionNeedleBedRearEmpty)
				return false;
			if (tableItem.directionAdditionalBedRear != this.directionAdditionalBedRear)
				return false;
			if (tableItem.isDirectionAdditionalBedRearEmpty != this.isDirectionAdditionalBedRearEmpty)
				return false;
			if (tableItem.directionAdditionalBedFront != this.directionAdditionalBedFront)
				return false;
			if (tableItem.isDirectionAdditionalBedFrontEmpty != this.isDirectionAdditionalBedFrontEmpty)
				return false;
			if (tableItem.directionAdditionalBedLeft != this.directionAdditionalBedLeft)
				return false;
			if (tableItem.isDirectionAdditionalBedLeftEmpty != this.isDirectionAdditionalBedLeftEmpty)
				return false;
			if (tableItem.directionAdditionalBedRight != this.directionAdditionalBedRight)
				return false;
			if (tableItem.isDirectionAdditionalBedRightEmpty != this.isDirectionAdditionalBedRightEmpty)
				return false;
			if (tableItem.speedNeedleBedRear != this.speedNeedleBedRear)
				return false;
			if (tableItem.isSpeedNeedleBedRearEmpty != this.isSpeedNeedleBedRearEmpty)
				return false;
			if (tableItem.speedAdditionalBedRear != this.speedAdditionalBedRear)
				return false;
			if (tableItem.isSpeedAdditionalBedRearEmpty != this.isSpeedAdditionalBedRearEmpty)
				return false;
			if (tableItem.speedAdditionalBedFront != this.speedAdditionalBedFront)
				return false;
			if (tableItem.isSpeedAdditionalBedFrontEmpty != this.isSpeedAdditionalBedFrontEmpty)
				return false;
			if (tableItem.speedAdditionalBedDivided != this.speedAdditionalBedDivided)
				return false;
			if (tableItem.isSpeedAdditionalBedDividedEmpty != this.isSpeedAdditionalBedDividedEmpty)
				return false;
			if (tableItem.overrackingNeedleBedRear != this.overrackingNeedleBedRear)
				return false;
			if (tableItem.isOverrackingNeedleBedRearEmpty != this.isOverrackingNeedleBedRearEmpty)
				return false;
			if (tableItem.overrackingAdditionalBedRear != this.overrackingAdditionalBedRear)
				return false;
			if (tableItem.isOverrackingAdditionalBedRearEmpty != this.isOverrackingAdditionalBedRearEmpty)
				return false;
			if (tableItem.overrackingAdditionalBedFront != this.overrackingAdditionalBedFront)
				return false;
			if (tableItem.isOverrackingAdditionalBedFrontEmpty != this.isOverrackingAdditionalBedFrontEmpty)
				return false;
			if (tableItem.overrackingAdditionalBedLeft != this.overrackingAdditionalBedLeft)
				return false;
			if (tableItem.isOverrackingAdditionalBedLeftEmpty != this.isOverrackingAdditionalBedLeftEmpty)
				return false;
			if (tableItem.overrackingAdditionalBedRight != this.overrackingAdditionalBedRight)
				return false;
			if (tableItem.isOverrackingAdditionalBedRightEmpty != this.isOverrackingAdditionalBedRightEmpty)
				return false;

			// The description is compared last, and only when withDescription is true, using
			// CompareDescriptions on the public Description property of both nodes.
			if (withDescription && !TableItemCompareExtension.CompareDescriptions(this.Description, tableItem.Description))
				return false;

			return true;
		}

		/// <summary>
		/// Replays one recorded change. The property enum picks the setter, and an undo applies
		/// OldValue while any other processType applies NewValue. Because the replay goes through
		/// the setter, it passes AddTransactionTask again, marks the owner modified and notifies
		/// listeners. A task whose Property is not of this enum type is ignored.
		/// </summary>
		public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			if (dataTaskRef.Property is TableItemRefNodeRackingCorrectionProperties tableProperties)
			{
				switch (tableProperties)
				{
				case TableItemRefNodeRackingCorrectionProperties.Description:
				{
					// The cast must use the same type that the Description setter passed to
					// AddTransactionTask, here string. A mismatch throws InvalidCastException.
					this.Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.CorrectionNeedleBedRear:
				{
					// Corrections and overracking values are recorded as sbyte?, so their tasks
					// are cast back to IDataTaskRef<sbyte?>.
					this.CorrectionNeedleBedRear = processType == ProcessType.Undo ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsCorrectionNeedleBedRearEmpty:
				{
					// Every empty flag is recorded as a plain bool, so flag tasks are cast to
					// IDataTaskRef<bool>.
					this.IsCorrectionNeedleBedRearEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedRear:
				{
					this.CorrectionAdditionalBedRear = processType == ProcessType.Undo ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsCorrectionAdditionalBedRearEmpty:
				{
					this.IsCorrectionAdditionalBedRearEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedFront:
				{
					this.CorrectionAdditionalBedFront = processType == ProcessType.Undo ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsCorrectionAdditionalBedFrontEmpty:
				{
					this.IsCorrectionAdditionalBedFrontEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedLeft:
				{
					this.CorrectionAdditionalBedLeft = processType == ProcessType.Undo ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsCorrectionAdditionalBedLeftEmpty:
				{
					this.IsCorrectionAdditionalBedLeftEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.CorrectionAdditionalBedRight:
				{
					this.CorrectionAdditionalBedRight = processType == ProcessType.Undo ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsCorrectionAdditionalBedRightEmpty:
				{
					this.IsCorrectionAdditionalBedRightEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.DirectionNeedleBedRear:
				{
					// Directions are recorded as DirectionType?, so their tasks are cast to that
					// nullable enum type.
					this.DirectionNeedleBedRear = processType == ProcessType.Undo ? ((IDataTaskRef<DirectionType?>)dataTaskRef).OldValue : ((IDataTaskRef<DirectionType?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsDirectionNeedleBedRearEmpty:
				{
					this.IsDirectionNeedleBedRearEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedRear:
				{
					this.DirectionAdditionalBedRear = processType == ProcessType.Undo ? ((IDataTaskRef<DirectionType?>)dataTaskRef).OldValue : ((IDataTaskRef<DirectionType?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsDirectionAdditionalBedRearEmpty:
				{
					this.IsDirectionAdditionalBedRearEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedFront:
				{
					this.DirectionAdditionalBedFront = processType == ProcessType.Undo ? ((IDataTaskRef<DirectionType?>)dataTaskRef).OldValue : ((IDataTaskRef<DirectionType?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsDirectionAdditionalBedFrontEmpty:
				{
					this.IsDirectionAdditionalBedFrontEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedLeft:
				{
					this.DirectionAdditionalBedLeft = processType == ProcessType.Undo ? ((IDataTaskRef<DirectionType?>)dataTaskRef).OldValue : ((IDataTaskRef<DirectionType?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsDirectionAdditionalBedLeftEmpty:
				{
					this.IsDirectionAdditionalBedLeftEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.DirectionAdditionalBedRight:
				{
					this.DirectionAdditionalBedRight = processType == ProcessType.Undo ? ((IDataTaskRef<DirectionType?>)dataTaskRef).OldValue : ((IDataTaskRef<DirectionType?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsDirectionAdditionalBedRightEmpty:
				{
					this.IsDirectionAdditionalBedRightEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.SpeedNeedleBedRear:
				{
					// Speeds are recorded as byte?, so their tasks are cast to
					// IDataTaskRef<byte?>.
					this.SpeedNeedleBedRear = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsSpeedNeedleBedRearEmpty:
				{
					this.IsSpeedNeedleBedRearEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.SpeedAdditionalBedRear:
				{
					this.SpeedAdditionalBedRear = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsSpeedAdditionalBedRearEmpty:
				{
					this.IsSpeedAdditionalBedRearEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.SpeedAdditionalBedFront:
				{
					this.SpeedAdditionalBedFront = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsSpeedAdditionalBedFrontEmpty:
				{
					this.IsSpeedAdditionalBedFrontEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.SpeedAdditionalBedDivided:
				{
					this.SpeedAdditionalBedDivided = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsSpeedAdditionalBedDividedEmpty:
				{
					this.IsSpeedAdditionalBedDividedEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.OverrackingNeedleBedRear:
				{
					this.OverrackingNeedleBedRear = processType == ProcessType.Undo ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsOverrackingNeedleBedRearEmpty:
				{
					this.IsOverrackingNeedleBedRearEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedRear:
				{
					this.OverrackingAdditionalBedRear = processType == ProcessType.Undo ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsOverrackingAdditionalBedRearEmpty:
				{
					this.IsOverrackingAdditionalBedRearEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedFront:
				{
					this.OverrackingAdditionalBedFront = processType == ProcessType.Undo ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsOverrackingAdditionalBedFrontEmpty:
				{
					this.IsOverrackingAdditionalBedFrontEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedLeft:
				{
					this.OverrackingAdditionalBedLeft = processType == ProcessType.Undo ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsOverrackingAdditionalBedLeftEmpty:
				{
					this.IsOverrackingAdditionalBedLeftEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.OverrackingAdditionalBedRight:
				{
					this.OverrackingAdditionalBedRight = processType == ProcessType.Undo ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue;
					break;
				}
				case TableItemRefNodeRackingCorrectionProperties.IsOverrackingAdditionalBedRightEmpty:
				{
					this.IsOverrackingAdditionalBedRightEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				}
				// Reached for a value of this enum type that has no case here. A property added to
				// the enum also needs a case in this switch, or replaying its task throws
				// ArgumentOutOfRangeException.
				default:
					{
						throw new ArgumentOutOfRangeException();
					}
				}
			}
		}

		/// <summary>
		/// Writes this node as attributes on targetNode according to the schema's version for
		/// dataset231. Version -1 returns null with nothing written; version 1 writes the
		/// attributes; any other version throws VersionNotFoundException naming this type and the
		/// version. The node is returned only if it ended up with attributes, otherwise null.
		/// </summary>
		public YElement Save(IStorageSchema schema, YElement targetNode)
		{
			var version = schema[StorageDataIdentifier.dataset231];
			switch (version)
			{
			// Version -1 stands for "dataset not stored under this schema"; the caller receives
			// null and targetNode is left untouched.
			case -1:
				{
					return null;
				}
			case 1:
				{
					// The pattern key is written as an int and only when it is non-zero. On load,
					// an absent k0 leaves the key set by the constructor.
					if (this.singlePatternKey.Key != 0) targetNode.SetAttributeValue("k0", (int)this.singlePatternKey.Key);
					// The description is written as k1 only when non-empty. On load, a missing k1
					// leaves the current description in place.
					if (!string.IsNullOrEmpty(this.description)) targetNode.SetAttributeValue("k1", this.description);
					// ToString on a nullable gives an empty string when there is no value. A null
					// correction becomes t0 = "", which Load turns back into null, while -5
					// becomes "-5". Corrections use t0 to t4.
					targetNode.SetAttributeValue("t0", this.correctionNeedleBedRear.ToString());
					targetNode.SetAttributeValue("t1", this.correctionAdditionalBedRear.ToString());
					targetNode.SetAttributeValue("t2", this.correctionAdditionalBedFront.ToString());
					targetNode.SetAttributeValue("t3", this.correctionAdditionalBedLeft.ToString());
					targetNode.SetAttributeValue("t4", this.correctionAdditionalBedRight.ToString());
					// Speeds use u0 to u3, and overracking continues the same series as u4 to u8.
					// Load must keep this exact key-to-field mapping.
					targetNode.SetAttributeValue("u0", this.speedNeedleBedRear.ToString());
					targetNode.SetAttributeValue("u1", this.speedAdditionalBedRear.ToString());
					targetNode.SetAttributeValue("u2", this.speedAdditionalBedFront.ToString());
					targetNode.SetAttributeValue("u3", this.speedAdditionalBedDivided.ToString());
					targetNode.SetAttributeValue("u4", this.overrackingNeedleBedRear.ToString());
					targetNode.SetAttributeValue("u5", this.overrackingAdditionalBedRear.ToString());
					targetNode.SetAttributeValue("u6", this.overrackingAdditionalBedFront.ToString());
					targetNode.SetAttributeValue("u7", this.overrackingAdditionalBedLeft.ToString());
					targetNode.SetAttributeValue("u8", this.overrackingAdditionalBedRight.ToString());
					// Directions use t5 to t9 and are written by enum member name; for example,
					// Left becomes "Left", and null becomes an empty string.
					targetNode.SetAttributeValue("t5", this.directionNeedleBedRear.ToString());
					targetNode.SetAttributeValue("t6", this.directionAdditionalBedRear.ToString());
					targetNode.SetAttributeValue("t7", this.directionAdditionalBedFront.ToString());
					targetNode.SetAttributeValue("t8", this.directionAdditionalBedLeft.ToString());
					targetNode.SetAttributeValue("t9", this.directionAdditionalBedRight.ToString());
					// Empty flags are written only when true. Corrections and directions use m0 to
					// m9, speeds and overracking use p0 to p8. A false flag leaves no attribute,
					// so Load reads nothing for it.
					if (this.isCorrectionNeedleBedRearEmpty) targetNode.SetAttributeValue("m0", this.isCorrectionNeedleBedRearEmpty);
					if (this.isCorrectionAdditionalBedRearEmpty) targetNode.SetAttributeValue("m1", this.isCorrectionAdditionalBedRearEmpty);
					if (this.isCorrectionAdditionalBedFrontEmpty) targetNode.SetAttributeValue("m2", this.isCorrectionAdditionalBedFrontEmpty);
					if (this.isCorrectionAdditionalBedLeftEmpty) targetNode.SetAttributeValue("m3", this.isCorrectionAdditionalBedLeftEmpty);
					if (this.isCorrectionAdditionalBedRightEmpty) targetNode.SetAttributeValue("m4", this.isCorrectionAdditionalBedRightEmpty);
					if (this.isDirectionNeedleBedRearEmpty) targetNode.SetAttributeValue("m5", this.isDirectionNeedleBedRearEmpty);
					if (this.isDirectionAdditionalBedRearEmpty) targetNode.SetAttributeValue("m6", this.isDirectionAdditionalBedRearEmpty);
					if (this.isDirectionAdditionalBedFrontEmpty) targetNode.SetAttributeValue("m7", this.isDirectionAdditionalBedFrontEmpty);
					if (this.isDirectionAdditionalBedLeftEmpty) targetNode.SetAttributeValue("m8", this.isDirectionAdditionalBedLeftEmpty);
					if (this.isDirectionAdditionalBedRightEmpty) targetNode.SetAttributeValue("m9", this.isDirectionAdditionalBedRightEmpty);
					if (this.isSpeedNeedleBedRearEmpty) targetNode.SetAttributeValue("p0", this.isSpeedNeedleBedRearEmpty);
					if (this.isSpeedAdditionalBedRearEmpty) targetNode.SetAttributeValue("p1", this.isSpeedAdditionalBedRearEmpty);
					if (this.isSpeedAdditionalBedFrontEmpty) targetNode.SetAttributeValue("p2", this.isSpeedAdditionalBedFrontEmpty);
					if (this.isSpeedAdditionalBedDividedEmpty) targetNode.SetAttributeValue("p3", this.isSpeedAdditionalBedDividedEmpty);
					if (this.isOverrackingNeedleBedRearEmpty) targetNode.SetAttributeValue("p4", this.isOverrackingNeedleBedRearEmpty);
					if (this.isOverrackingAdditionalBedRearEmpty) targetNode.SetAttributeValue("p5", this.isOverrackingAdditionalBedRearEmpty);
					if (this.isOverrackingAdditionalBedFrontEmpty) targetNode.SetAttributeValue("p6", this.isOverrackingAdditionalBedFrontEmpty);
					if (this.isOverrackingAdditionalBedLeftEmpty) targetNode.SetAttributeValue("p7", this.isOverrackingAdditionalBedLeftEmpty);
					if (this.isOverrackingAdditionalBedRightEmpty) targetNode.SetAttributeValue("p8", this.isOverrackingAdditionalBedRightEmpty);
					// The version attribute v is added only when something else was written, so an
					// otherwise bare node stays bare and is returned as null below.
					if (targetNode.HasAttributes || targetNode.HasElements) targetNode.SetAttributeValue("v", version);
					break;
				}
			default:
				{
					throw new VersionNotFoundException(GetType().FullName + ": " + version);
				}
			}
			return targetNode.HasAttributes ? targetNode : null;
		}

		/// <summary>
		/// Reads attributes straight into the fields, bypassing the setters, so loading records no
		/// transaction, raises no event and does not mark the owner modified. An absent attribute
		/// leaves its field unchanged, so the result depends on the state before the call, such as
		/// a fresh node or one after InitDefaults. It returns true even when individual attributes
		/// fail; those failures are only reported to FileReportWriter.
		/// </summary>
		public bool Load(YElement node)
		{
			// Any version other than 1 is reported as unsupported, nothing is read, the node keeps
			// its state, and false is returned.
			if (node.VersionAttribute() != 1)
			{
				FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported, false);
				return false;
			}
			// Walks the node's attributes one at a time until XmlKind.None. AttribIteratorValue
			// reads the value of the attribute the iterator currently stands on.
			for (var attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.None; attribKind = node.AttribIteratorXmlKindNext())
			{
				switch (attribKind)
				{
				// The version was already checked before the loop, so v is skipped here.
				case XmlKind.v:
					{
						break;
					}
				case XmlKind.k0:
				{
					// The key is read through an out argument straight into the field. Because it
					// is an out argument, the field receives whatever the reader assigned even
					// when it reports failure.
					if (!node.AttribIteratorValue(out this.singlePatternKey))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.k1:
				{
					// Like the key, the description is read straight into its field through an out
					// argument; a failed read is reported as an invalid value.
					if (!node.AttribIteratorValue(out this.description))
						FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				// Each nullable attribute has three outcomes. An unreadable value is reported and
				// the field is left unchanged. An empty string sets null, which mirrors how Save
				// writes null. Anything else must parse: "-5" gives -5, while "abc" is reported
				// and changes nothing.
				case XmlKind.t0:
				{
					if (!node.AttribIteratorValue(out string value_Local9))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local9))
							this.correctionNeedleBedRear = null;
						else
						{
							// sbyte.TryParse fails outside -128 to 127; for example, "128" is
							// reported as invalid and the field keeps its previous value.
							if (!sbyte.TryParse(value_Local9, out sbyte value_Local9_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.correctionNeedleBedRear = value_Local9_b;
						}
					}
					break;
				}
				case XmlKind.t1:
				{
					if (!node.AttribIteratorValue(out string value_Local10))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local10))
							this.correctionAdditionalBedRear = null;
						else
						{
							if (!sbyte.TryParse(value_Local10, out sbyte value_Local10_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.correctionAdditionalBedRear = value_Local10_b;
						}
					}
					break;
				}
				case XmlKind.t2:
				{
					if (!node.AttribIteratorValue(out string value_Local11))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local11))
							this.correctionAdditionalBedFront = null;
						else
						{
							if (!sbyte.TryParse(value_Local11, out sbyte value_Local11_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.correctionAdditionalBedFront = value_Local11_b;
						}
					}
					break;
				}
				case XmlKind.t3:
				{
					if (!node.AttribIteratorValue(out string value_Local12))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local12))
							this.correctionAdditionalBedLeft = null;
						else
						{
							if (!sbyte.TryParse(value_Local12, out sbyte value_Local12_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.correctionAdditionalBedLeft = value_Local12_b;
						}
					}
					break;
				}
				case XmlKind.t4:
				{
					if (!node.AttribIteratorValue(out string value_Local13))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local13))
							this.correctionAdditionalBedRight = null;
						else
						{
							if (!sbyte.TryParse(value_Local13, out sbyte value_Local13_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.correctionAdditionalBedRight = value_Local13_b;
						}
					}
					break;
				}
				case XmlKind.t5:
				{
					if (!node.AttribIteratorValue(out string value_Local14))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local14))
							this.directionNeedleBedRear = null;
						else
						{
							// Enum.TryParse accepts the member name that Save writes and is
							// case-sensitive in this overload. It also accepts numeric strings,
							// including numbers that name no defined member.
							if (!Enum.TryParse(value_Local14, out DirectionType value_Local14_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.directionNeedleBedRear = value_Local14_b;
						}
					}
					break;
				}
				case XmlKind.t6:
				{
					if (!node.AttribIteratorValue(out string value_Local15))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local15))
							this.directionAdditionalBedRear = null;
						else
						{
							if (!Enum.TryParse(value_Local15, out DirectionType value_Local15_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.directionAdditionalBedRear = value_Local15_b;
						}
					}
					break;
				}
				case XmlKind.t7:
				{
					if (!node.AttribIteratorValue(out string value_Local16))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local16))
							this.directionAdditionalBedFront = null;
						else
						{
							if (!Enum.TryParse(value_Local16, out DirectionType value_Local16_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.directionAdditionalBedFront = value_Local16_b;
						}
					}
					break;
				}
				case XmlKind.t8:
				{
					if (!node.AttribIteratorValue(out string value_Local17))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local17))
							this.directionAdditionalBedLeft = null;
						else
						{
							if (!Enum.TryParse(value_Local17, out DirectionType value_Local17_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.directionAdditionalBedLeft = value_Local17_b;
						}
					}
					break;
				}
				case XmlKind.t9:
				{
					if (!node.AttribIteratorValue(out string value_Local18))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local18))
							this.directionAdditionalBedRight = null;
						else
						{
							if (!Enum.TryParse(value_Local18, out DirectionType value_Local18_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.directionAdditionalBedRight = value_Local18_b;
						}
					}
					break;
				}
				case XmlKind.u0:
				{
					if (!node.AttribIteratorValue(out string value_Local19))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local19))
							this.speedNeedleBedRear = null;
						else
						{
							// byte.TryParse accepts 0 to 255, so a negative text such as "-1" or a
							// value such as "300" is reported and ignored.
							if (!byte.TryParse(value_Local19, out byte value_Local19_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.speedNeedleBedRear = value_Local19_b;
						}
					}
					break;
				}
				case XmlKind.u1:
				{
					if (!node.AttribIteratorValue(out string value_Local20))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local20))
							this.speedAdditionalBedRear = null;
						else
						{
							if (!byte.TryParse(value_Local20, out byte value_Local20_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.speedAdditionalBedRear = value_Local20_b;
						}
					}
					break;
				}
				case XmlKind.u2:
				{
					if (!node.AttribIteratorValue(out string value_Local21))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local21))
							this.speedAdditionalBedFront = null;
						else
						{
							if (!byte.TryParse(value_Local21, out byte value_Local21_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.speedAdditionalBedFront = value_Local21_b;
						}
					}
					break;
				}
				case XmlKind.u3:
				{
					if (!node.AttribIteratorValue(out string value_Local22))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local22))
							this.speedAdditionalBedDivided = null;
						else
						{
							if (!byte.TryParse(value_Local22, out byte value_Local22_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.speedAdditionalBedDivided = value_Local22_b;
						}
					}
					break;
				}
				case XmlKind.u4:
				{
					if (!node.AttribIteratorValue(out string value_Local23))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local23))
							this.overrackingNeedleBedRear = null;
						else
						{
							if (!sbyte.TryParse(value_Local23, out sbyte value_Local23_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.overrackingNeedleBedRear = value_Local23_b;
						}
					}
					break;
				}
				case XmlKind.u5:
				{
					if (!node.AttribIteratorValue(out string value_Local24))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local24))
							this.overrackingAdditionalBedRear = null;
						else
						{
							if (!sbyte.TryParse(value_Local24, out sbyte value_Local24_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.overrackingAdditionalBedRear = value_Local24_b;
						}
					}
					break;
				}
				case XmlKind.u6:
				{
					if (!node.AttribIteratorValue(out string value_Local25))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local25))
							this.overrackingAdditionalBedFront = null;
						else
						{
							if (!sbyte.TryParse(value_Local25, out sbyte value_Local25_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.overrackingAdditionalBedFront = value_Local25_b;
						}
					}
					break;
				}
				case XmlKind.u7:
				{
					if (!node.AttribIteratorValue(out string value_Local26))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local26))
							this.overrackingAdditionalBedLeft = null;
						else
						{
							if (!sbyte.TryParse(value_Local26, out sbyte value_Local26_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.overrackingAdditionalBedLeft = value_Local26_b;
						}
					}
					break;
				}
				case XmlKind.u8:
				{
					if (!node.AttribIteratorValue(out string value_Local27))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					else
					{
						if (string.IsNullOrEmpty(value_Local27))
							this.overrackingAdditionalBedRight = null;
						else
						{
							if (!sbyte.TryParse(value_Local27, out sbyte value_Local27_b))
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
							else
								this.overrackingAdditionalBedRight = value_Local27_b;
						}
					}
					break;
				}
				case XmlKind.m0:
				{
					// Flags are read straight into their fields through out arguments. An m or p
					// attribute is present only when the flag was saved as true, so absent flags
					// keep their current value.
					if (!node.AttribIteratorValue(out this.isCorrectionNeedleBedRearEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.m1:
				{
					if (!node.AttribIteratorValue(out this.isCorrectionAdditionalBedRearEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.m2:
				{
					if (!node.AttribIteratorValue(out this.isCorrectionAdditionalBedFrontEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.m3:
				{
					if (!node.AttribIteratorValue(out this.isCorrectionAdditionalBedLeftEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.m4:
				{
					if (!node.AttribIteratorValue(out this.isCorrectionAdditionalBedRightEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.m5:
				{
					if (!node.AttribIteratorValue(out this.isDirectionNeedleBedRearEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.m6:
				{
					if (!node.AttribIteratorValue(out this.isDirectionAdditionalBedRearEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.m7:
				{
					if (!node.AttribIteratorValue(out this.isDirectionAdditionalBedFrontEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.m8:
				{
					if (!node.AttribIteratorValue(out this.isDirectionAdditionalBedLeftEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.m9:
				{
					if (!node.AttribIteratorValue(out this.isDirectionAdditionalBedRightEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.p0:
				{
					if (!node.AttribIteratorValue(out this.isSpeedNeedleBedRearEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.p1:
				{
					if (!node.AttribIteratorValue(out this.isSpeedAdditionalBedRearEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.p2:
				{
					if (!node.AttribIteratorValue(out this.isSpeedAdditionalBedFrontEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.p3:
				{
					if (!node.AttribIteratorValue(out this.isSpeedAdditionalBedDividedEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.p4:
				{
					if (!node.AttribIteratorValue(out this.isOverrackingNeedleBedRearEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.p5:
				{
					if (!node.AttribIteratorValue(out this.isOverrackingAdditionalBedRearEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.p6:
				{
					if (!node.AttribIteratorValue(out this.isOverrackingAdditionalBedFrontEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.p7:
				{
					if (!node.AttribIteratorValue(out this.isOverrackingAdditionalBedLeftEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				case XmlKind.p8:
				{
					if (!node.AttribIteratorValue(out this.isOverrackingAdditionalBedRightEmpty))
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
					break;
				}
				// Unknown attribute kinds produce a ValueIgnored warning and are skipped; loading
				// continues with the next attribute.
				default:
				{
					FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
					break;
				}
				}
			}
			// Reached after every attribute has been visited. Individual parse failures have been
			// reported but do not change this result.
			return true;
		}
	}
}
