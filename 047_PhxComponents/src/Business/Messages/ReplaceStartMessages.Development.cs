namespace Phx.Components.Business.Messages
{
    using System.Collections.Generic;

    using Phx.Extensions;

    using Infrastructure;

    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;

    /// <summary>
    /// The following StartMessage has a back reference to a selected StateId.
    /// </summary>
    public sealed class RST_KwStartNoCompatibleFillSegmentMessage : EvidenceMessage
    {

        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public int Width
        {
            // Set only by the constructors, so after construction it always matches the "Width"
            // parameter text added below.
            get; private set;
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="Width">The Width width. This is required to find the available field.</param>
        /// <param name="context">The weak reference.</param>
        /// <param name="selectionQuery">A selection query.</param>
        /// <param name="pinPosition">A pin position.</param>
        public RST_KwStartNoCompatibleFillSegmentMessage(int Width, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartNoCompatibleFillSegment, false)
        {
            // The parameter holds the text form of Width from int.ToString under the current
            // culture. The property keeps the number for code that compares or calculates with it.
            this.AddParameter("Width", Width.ToString());
            this.Width = Width;

            // Only the single-query overloads accept a missing pin. Without a value the message
            // carries no pin back reference, but the context and the selection query are still
            // recorded.
            if (pinPosition.HasValue)
            {
                // X becomes the pin number and Y the pin row. The terminal control part is always
                // null here, because a Position carries none.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null)); 
            }
            
            // The one placeholder matches the one parameter added above. Keep the two in step if a
            // parameter is added.
            this.DevelopmentMessage = "No suitable fill segment with width {0} in start module found.";
            // The context is held weakly, so the message never keeps it alive. Readers must use
            // TryGetTarget and expect the target to be gone.
            this.Context = new System.WeakReference<object>(context);
            // The query is stored as given, and nothing here checks it for null or empty text.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="Width">The Width width. This is required to find the available field.</param>
        /// <param name="context">The weak reference.</param>
        /// <param name="selectionQueryList">A list of selection queries.</param>
        /// <param name="pinPosition">A pin position.</param>
        public RST_KwStartNoCompatibleFillSegmentMessage(int Width, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartNoCompatibleFillSegment, false)
        {
            this.AddParameter("Width", Width.ToString());
            this.Width = Width;
            // This overload always adds exactly one pin, because its position parameter is not
            // nullable.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "No suitable fill segment with width {0} in start module found.";
            this.Context = new System.WeakReference<object>(context);
            // Queries are appended in the order the sequence yields them, so a lazy sequence is
            // run during construction.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="Width">The Width width. This is required to find the available field.</param>
        /// <param name="context">The weak reference.</param>
        /// <param name="selectionQueryList">A list of selection queries.</param>
        /// <param name="pinPositions">A list of pin positions.</param>
        public RST_KwStartNoCompatibleFillSegmentMessage(int Width, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinNo, uint pinRow, ControlDataKind? terminalControl)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartNoCompatibleFillSegment, false)
        {
            this.AddParameter("Width", Width.ToString());
            this.Width = Width;
            this.DevelopmentMessage = "No suitable fill segment with width {0} in start module found.";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence is accepted and leaves the message with no pin references, the same
            // outcome as an empty one. Clear empties the list outright, whatever it held at this
            // point.
            if (pinPositions != null)
            {
                // Each tuple is taken over whole, including its terminal control. The
                // single-position overloads always store null there instead.
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }

    /// <summary>
    /// Reports a start segment whose insertion range, FirstInsertPos to LastInsertPos, lies outside
    /// the pattern. Like the other start messages, it keeps a weak context and selection back
    /// references.
    /// </summary>
    public sealed class RST_KwStartCannotInsertSegmentOutsidePatternMessage : EvidenceMessage
    {

        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public string SegmentType
        {
            get; private set;
        }

        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public int FirstInsertPos
        {
            get; private set;
        }

        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public int LastInsertPos
        {
            get; private set;
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="SegmentType">The SegmentType. We identify the type of Start-Segment by this name.</param>
        /// <param name="FirstInsertPos">Position die Des Elementes innerhalb der Departure- oder Transition Folge</param>
        /// <param name="LastInsertPos">Letzte position die Des Elemntes innehrahalb der Departext oder Transition folge</param>
        /// <param name="context">The weak reference.</param>
        /// <param name="selectionQuery">A selection query.</param>
        /// <param name="pinPosition">A pin position.</param>
        public RST_KwStartCannotInsertSegmentOutsidePatternMessage(string SegmentType, int FirstInsertPos, int LastInsertPos, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartCannotInsertSegmentOutsidePattern, false)
        {
            // SegmentType must not be null, since ToString is called on it and a null reference
            // throws here.
            this.AddParameter("SegmentType", SegmentType.ToString());
            this.AddParameter("FirstInsertPos", FirstInsertPos.ToString());
            // Both bounds are stored as given. Nothing here requires FirstInsertPos to be at most
            // LastInsertPos.
            this.AddParameter("LastInsertPos", LastInsertPos.ToString());
            this.SegmentType = SegmentType;
            this.FirstInsertPos = FirstInsertPos;
            this.LastInsertPos = LastInsertPos;

            // If no pin is given, the message refers back only through the selection query.
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // The placeholders {0}, {1} and {2} follow the order in which SegmentType,
            // FirstInsertPos and LastInsertPos are added above. Reordering either side breaks the
            // match.
            this.DevelopmentMessage = "Segment {0} cannot be inserted. Insertion area is outside the pattern: {1} ... {2}";
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="SegmentType">The SegmentType. We identify the type of Start-Segment by this name.</param>
        /// <param name="FirstInsertPos">Position die Des Elementes innerhalb der Departure- oder Transition Folge</param>
        /// <param name="LastInsertPos">Letzte position die Des Elemntes innehrahalb der Departext oder Transition folge</param>
        /// <param name="context">The weak reference.</param>
        /// <param name="selectionQueryList">A list of selection queries.</param>
        /// <param name="pinPosition">A pin position.</param>
        public RST_KwStartCannotInsertSegmentOutsidePatternMessage(string SegmentType, int FirstInsertPos, int LastInsertPos, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartCannotInsertSegmentOutsidePattern, false)
        {
            this.AddParameter("SegmentType", SegmentType.ToString());
            this.AddParameter("FirstInsertPos", FirstInsertPos.ToString());
            this.AddParameter("LastInsertPos", LastInsertPos.ToString());
            this.SegmentType = SegmentType;
            this.FirstInsertPos = FirstInsertPos;
            this.LastInsertPos = LastInsertPos;
            // Always exactly one pin, with its terminal control left null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Segment {0} cannot be inserted. Insertion area is outside the pattern: {1} ... {2}";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="SegmentType">The SegmentType. We identify the type of Start-Segment by this name.</param>
        /// <param name="FirstInsertPos">Position die Des Elementes innerhalb der Departure- oder Transition Folge</param>
        /// <param name="LastInsertPos">Letzte position die Des Elemntes innehrahalb der Departext oder Transition folge</param>
        /// <param name="context">The weak reference.</param>
        /// <param name="selectionQueryList">A list of selection queries.</param>
        /// <param name="pinPositions">A list of pin positions.</param>
        public RST_KwStartCannotInsertSegmentOutsidePatternMessage(string SegmentType, int FirstInsertPos, int LastInsertPos, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinNo, uint pinRow, ControlDataKind? terminalControl)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartCannotInsertSegmentOutsidePattern, false)
        {
            this.AddParameter("SegmentType", SegmentType.ToString());
            this.AddParameter("FirstInsertPos", FirstInsertPos.ToString());
            this.AddParameter("LastInsertPos", LastInsertPos.ToString());
            this.SegmentType = SegmentType;
            this.FirstInsertPos = FirstInsertPos;
            this.LastInsertPos = LastInsertPos;
            this.DevelopmentMessage = "Segment {0} cannot be inserted. Insertion area is outside the pattern: {1} ... {2}";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence gives no pin references; non-null tuples are copied in sequence
            // order.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }

    }

    /// <summary>
    /// Reports that the modules chosen for the left and right tube of one start overlap, with
    /// FirstNeedle and LastNeedle bounding the shared needle range.
    /// </summary>
    public sealed class RST_KwStartTooSmallDistanceBetweenTubesMessage : EvidenceMessage
    {

        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public string StartModuleName
        {
            get; private set;
        }

        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public string LeftTubularName
        {
            get; private set;
        }

        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public string RightTubularName
        {
            get; private set;
        }

        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public int FirstNeedle
        {
            get; private set;
        }
        /// <summary>
        /// Public property to containing the parameters of this message
        /// </summary>
        public int LastNeedle
        {
            get; private set;
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="StartModuleName">Name des Anfangs Moduls</param>
        /// <param name="LeftTubularName">Name des Linken Schlauches</param>
        /// <param name="RightTubularName">Name des rechten Schlauches</param>
        /// <param name="FirstNeedle">Erster Belegter NAdelbereich</param>
        /// <param name="LastNeedle">Letzter belegter Nadelbereich.</param>
        /// <param name="context">The weak reference.</param>
        /// <param name="selectionQuery">A selection query.</param>
        /// <param name="pinPosition">A pin position.</param>
        public RST_KwStartTooSmallDistanceBetweenTubesMessage(string StartModuleName, string LeftTubularName, string RightTubularName, int FirstNeedle, int LastNeedle, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartTooSmallDistanceBetweenTubes, false)
        {
            // StartModuleName, LeftTubularName and RightTubularName must all be non-null, since
            // ToString is called on each.
            this.AddParameter("StartModuleName", StartModuleName.ToString());
            this.AddParameter("LeftTubularName", LeftTubularName.ToString());
            this.AddParameter("RightTubularName", RightTubularName.ToString());
            this.AddParameter("FirstNeedle", FirstNeedle.ToString());
            // The needle bounds are stored as given, with no check that FirstNeedle is at most
            // LastNeedle.
            this.AddParameter("LastNeedle", LastNeedle.ToString());
            this.StartModuleName = StartModuleName;
            this.LeftTubularName = LeftTubularName;
            this.RightTubularName = RightTubularName;
            this.FirstNeedle = FirstNeedle;
            this.LastNeedle = LastNeedle;

            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // The placeholders {0} to {4} line up with the five parameters in the order they are
            // added above. Keep that order if the text or the calls change.
            this.DevelopmentMessage = "Error when inserting the start {0}. The modules to be used for ‘{1}’ and ‘{2}’ overlap in the needle area [{3}..{4}]";
            // The context is held weakly, as in the other start messages, so it may already be
            // collected when the message is read.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="StartModuleName">Name des Anfangs Moduls</param>
        /// <param name="LeftTubularName">Name des Linken Schlauches</param>
        /// <param name="RightTubularName">Name des rechten Schlauches</param>
        /// <param name="FirstNeedle">Erster Belegter NAdelbereich</param>
        /// <param name="LastNeedle">Letzter belegter Nadelbereich.</param>
        /// <param name="context">The weak reference.</param>
        /// <param name="selectionQueryList">A list of selection queries.</param>
        /// <param name="pinPosition">A pin position.</param>
        public RST_KwStartTooSmallDistanceBetweenTubesMessage(string StartModuleName, string LeftTubularName, string RightTubularName, int FirstNeedle, int LastNeedle, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartTooSmallDistanceBetweenTubes, false)
        {
            this.AddParameter("StartModuleName", StartModuleName.ToString());
            this.AddParameter("LeftTubularName", LeftTubularName.ToString());
            this.AddParameter("RightTubularName", RightTubularName.ToString());
            this.AddParameter("FirstNeedle", FirstNeedle.ToString());
            this.AddParameter("LastNeedle", LastNeedle.ToString());
            this.StartModuleName = StartModuleName;
            this.LeftTubularName = LeftTubularName;
            this.RightTubularName = RightTubularName;
            this.FirstNeedle = FirstNeedle;
            this.LastNeedle = LastNeedle;
            // This overload always adds exactly one pin, with a null terminal control.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Error when inserting the start {0}. The modules to be used for ‘{1}’ and ‘{2}’ overlap in the needle area [{3}..{4}]";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructs the message
        /// </summary>
        /// <param name="StartModuleName">Name des Anfangs Moduls</param>
        /// <param name="LeftTubularName">Name des Linken Schlauches</param>
        /// <param name="RightTubularName">Name des rechten Schlauches</param>
        /// <param name="FirstNeedle">Erster Belegter NAdelbereich</param>
        /// <param name="LastNeedle">Letzter belegter Nadelbereich.</param>
        /// <param name="context">The weak reference.</param>
        /// <param name="selectionQueryList">A list of selection queries.</param>
        /// <param name="pinPositions">A list of pin positions.</param>
        public RST_KwStartTooSmallDistanceBetweenTubesMessage(string StartModuleName, string LeftTubularName, string RightTubularName, int FirstNeedle, int LastNeedle, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinNo, uint pinRow, ControlDataKind? terminalControl)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KwStartTooSmallDistanceBetweenTubes, false)
        {
            this.AddParameter("StartModuleName", StartModuleName.ToString());
            this.AddParameter("LeftTubularName", LeftTubularName.ToString());
            this.AddParameter("RightTubularName", RightTubularName.ToString());
            this.AddParameter("FirstNeedle", FirstNeedle.ToString());
            this.AddParameter("LastNeedle", LastNeedle.ToString());
            this.StartModuleName = StartModuleName;
            this.LeftTubularName = LeftTubularName;
            this.RightTubularName = RightTubularName;
            this.FirstNeedle = FirstNeedle;
            this.LastNeedle = LastNeedle;
            this.DevelopmentMessage = "Error when inserting the start {0}. The modules to be used for ‘{1}’ and ‘{2}’ overlap in the needle area [{3}..{4}]";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence leaves no pin references. Otherwise every tuple is added in sequence
            // order, terminal control included.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }

    }
}
