/*
 * Exposes an ActiveX control to .NET code. OnlineCtrl joins the control's dispatch interface
 * _DOnlineCtrl with the event interface _DOnlineEvents_Event, and its CoClass attribute makes new
 * OnlineCtrl() create an OnlineCtrlClass. Property reads and writes reach the control by the
 * DispId on each member, so _DOnlineCtrl and OnlineCtrlClass must carry identical numbers.
 * Subscriptions go through explicit add_ and remove_ methods rather than C# events;
 * ComEventInterface links them to the event provider type. Every member of OnlineCtrlClass is
 * extern with InternalCall, so none has a C# body.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Online
{
    /// <summary>
    /// The .NET side of the control's source interface <see cref="_DOnlineEvents"/>: one add and one
    /// remove accessor per event, which <see cref="_DOnlineEvents_EventProvider"/> implements by
    /// connection-point advisories.
    /// </summary>
    [ComEventInterface(typeof(_DOnlineEvents), typeof(_DOnlineEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _DOnlineEvents_Event
    {
        /// <summary>
        /// This interface declares no C# event members, so code subscribes by calling
        /// add_ConnectionState(handler) directly rather than using +=. Every add_ here is followed
        /// by the remove_ that takes the same delegate type.
        /// </summary>
        void add_ConnectionState(_DOnlineEvents_ConnectionStateEventHandler handler);
        /// <summary>
        /// Pass the same handler that was given to add_ConnectionState. A delegate newly built over
        /// a different method does not detach the first one.
        /// </summary>
        void remove_ConnectionState(_DOnlineEvents_ConnectionStateEventHandler handler);
        /// <summary>
        /// ErrorEvent stands alone, like ConnectionState, with no Ready counterpart. The request
        /// and transfer events that follow all come in pairs.
        /// </summary>
        void add_ErrorEvent(_DOnlineEvents_ErrorEventEventHandler handler);
        void remove_ErrorEvent(_DOnlineEvents_ErrorEventEventHandler handler);
        /// <summary>
        /// RequestDirectCmdEvent and RequestDirectCmdReadyEvent take different delegate types, so
        /// each pair member needs its own handler. Attaching one does not attach the other.
        /// </summary>
        void add_RequestDirectCmdEvent(_DOnlineEvents_RequestDirectCmdEventEventHandler handler);
        void remove_RequestDirectCmdEvent(_DOnlineEvents_RequestDirectCmdEventEventHandler handler);
        /// <summary>
        /// The delegate type names repeat Event because the event names end in Event. For example,
        /// RequestDirectCmdReadyEvent takes _DOnlineEvents_RequestDirectCmdReadyEventEventHandler.
        /// </summary>
        void add_RequestDirectCmdReadyEvent(_DOnlineEvents_RequestDirectCmdReadyEventEventHandler handler);
        void remove_RequestDirectCmdReadyEvent(_DOnlineEvents_RequestDirectCmdReadyEventEventHandler handler);
        /// <summary>
        /// From here, a block of four events repeats per kind in a fixed order: Request,
        /// RequestReady, Transfer, TransferReady. Pat is the first of eight kinds, which run Pat,
        /// Sin, Jac, Set, Lib, Ord, Seq and Sel.
        /// </summary>
        void add_RequestPatEvent(_DOnlineEvents_RequestPatEventEventHandler handler);
        void remove_RequestPatEvent(_DOnlineEvents_RequestPatEventEventHandler handler);
        void add_RequestPatReadyEvent(_DOnlineEvents_RequestPatReadyEventEventHandler handler);
        void remove_RequestPatReadyEvent(_DOnlineEvents_RequestPatReadyEventEventHandler handler);
        /// <summary>
        /// TransferPatEvent is the only transfer that has a matching progress event,
        /// TransferPatProgressEvent, further down. The other kinds have only the Transfer and
        /// TransferReady pair.
        /// </summary>
        void add_TransferPatEvent(_DOnlineEvents_TransferPatEventEventHandler handler);
        void remove_TransferPatEvent(_DOnlineEvents_TransferPatEventEventHandler handler);
        void add_TransferPatReadyEvent(_DOnlineEvents_TransferPatReadyEventEventHandler handler);
        void remove_TransferPatReadyEvent(_DOnlineEvents_TransferPatReadyEventEventHandler handler);
        /// <summary>
        /// The Sin block has the same four-event layout as Pat. A new kind keeps the pattern when
        /// it is added as a full block with both add_ and remove_ for all four events.
        /// </summary>
        void add_RequestSinEvent(_DOnlineEvents_RequestSinEventEventHandler handler);
        void remove_RequestSinEvent(_DOnlineEvents_RequestSinEventEventHandler handler);
        void add_RequestSinReadyEvent(_DOnlineEvents_RequestSinReadyEventEventHandler handler);
        void remove_RequestSinReadyEvent(_DOnlineEvents_RequestSinReadyEventEventHandler handler);
        void add_TransferSinEvent(_DOnlineEvents_TransferSinEventEventHandler handler);
        void remove_TransferSinEvent(_DOnlineEvents_TransferSinEventEventHandler handler);
        void add_TransferSinReadyEvent(_DOnlineEvents_TransferSinReadyEventEventHandler handler);
        void remove_TransferSinReadyEvent(_DOnlineEvents_TransferSinReadyEventEventHandler handler);
        /// <summary>
        /// The Jac block follows. A delegate built for a Pat or Sin event cannot be passed here
        /// even when the method signature matches, because delegate types are not convertible to
        /// one another; wrap the method in this event's type instead.
        /// </summary>
        void add_RequestJacEvent(_DOnlineEvents_RequestJacEventEventHandler handler);
        void remove_RequestJacEvent(_DOnlineEvents_RequestJacEventEventHandler handler);
        void add_RequestJacReadyEvent(_DOnlineEvents_RequestJacReadyEventEventHandler handler);
        void remove_RequestJacReadyEvent(_DOnlineEvents_RequestJacReadyEventEventHandler handler);
        void add_TransferJacEvent(_DOnlineEvents_TransferJacEventEventHandler handler);
        void remove_TransferJacEvent(_DOnlineEvents_TransferJacEventEventHandler handler);
        void add_TransferJacReadyEvent(_DOnlineEvents_TransferJacReadyEventEventHandler handler);
        void remove_TransferJacReadyEvent(_DOnlineEvents_TransferJacReadyEventEventHandler handler);
        /// <summary>
        /// The Set block follows with the same Request, RequestReady, Transfer, TransferReady
        /// order.
        /// </summary>
        void add_RequestSetEvent(_DOnlineEvents_RequestSetEventEventHandler handler);
        void remove_RequestSetEvent(_DOnlineEvents_RequestSetEventEventHandler handler);
        void add_RequestSetReadyEvent(_DOnlineEvents_RequestSetReadyEventEventHandler handler);
        void remove_RequestSetReadyEvent(_DOnlineEvents_RequestSetReadyEventEventHandler handler);
        void add_TransferSetEvent(_DOnlineEvents_TransferSetEventEventHandler handler);
        void remove_TransferSetEvent(_DOnlineEvents_TransferSetEventEventHandler handler);
        void add_TransferSetReadyEvent(_DOnlineEvents_TransferSetReadyEventEventHandler handler);
        void remove_TransferSetReadyEvent(_DOnlineEvents_TransferSetReadyEventEventHandler handler);
        /// <summary>
        /// The Lib block follows. The TransferZipLib events near the end are a separate pair and
        /// are not part of this block.
        /// </summary>
        void add_RequestLibEvent(_DOnlineEvents_RequestLibEventEventHandler handler);
        void remove_RequestLibEvent(_DOnlineEvents_RequestLibEventEventHandler handler);
        void add_RequestLibReadyEvent(_DOnlineEvents_RequestLibReadyEventEventHandler handler);
        void remove_RequestLibReadyEvent(_DOnlineEvents_RequestLibReadyEventEventHandler handler);
        void add_TransferLibEvent(_DOnlineEvents_TransferLibEventEventHandler handler);
        void remove_TransferLibEvent(_DOnlineEvents_TransferLibEventEventHandler handler);
        void add_TransferLibReadyEvent(_DOnlineEvents_TransferLibReadyEventEventHandler handler);
        void remove_TransferLibReadyEvent(_DOnlineEvents_TransferLibReadyEventEventHandler handler);
        /// <summary>
        /// The Ord block follows, the fifth of the eight four-event kinds.
        /// </summary>
        void add_RequestOrdEvent(_DOnlineEvents_RequestOrdEventEventHandler handler);
        void remove_RequestOrdEvent(_DOnlineEvents_RequestOrdEventEventHandler handler);
        void add_RequestOrdReadyEvent(_DOnlineEvents_RequestOrdReadyEventEventHandler handler);
        void remove_RequestOrdReadyEvent(_DOnlineEvents_RequestOrdReadyEventEventHandler handler);
        void add_TransferOrdEvent(_DOnlineEvents_TransferOrdEventEventHandler handler);
        void remove_TransferOrdEvent(_DOnlineEvents_TransferOrdEventEventHandler handler);
        void add_TransferOrdReadyEvent(_DOnlineEvents_TransferOrdReadyEventEventHandler handler);
        void remove_TransferOrdReadyEvent(_DOnlineEvents_TransferOrdReadyEventEventHandler handler);
        /// <summary>
        /// The Seq block follows, the same layout again.
        /// </summary>
        void add_RequestSeqEvent(_DOnlineEvents_RequestSeqEventEventHandler handler);
        void remove_RequestSeqEvent(_DOnlineEvents_RequestSeqEventEventHandler handler);
        void add_RequestSeqReadyEvent(_DOnlineEvents_RequestSeqReadyEventEventHandler handler);
        void remove_RequestSeqReadyEvent(_DOnlineEvents_RequestSeqReadyEventEventHandler handler);
        void add_TransferSeqEvent(_DOnlineEvents_TransferSeqEventEventHandler handler);
        void remove_TransferSeqEvent(_DOnlineEvents_TransferSeqEventEventHandler handler);
        void add_TransferSeqReadyEvent(_DOnlineEvents_TransferSeqReadyEventEventHandler handler);
        void remove_TransferSeqReadyEvent(_DOnlineEvents_TransferSeqReadyEventEventHandler handler);
        /// <summary>
        /// The Sel block is the last of the eight four-event kinds. The GetLoaded name events below
        /// cover the same eight kinds in the same order.
        /// </summary>
        void add_RequestSelEvent(_DOnlineEvents_RequestSelEventEventHandler handler);
        void remove_RequestSelEvent(_DOnlineEvents_RequestSelEventEventHandler handler);
        void add_RequestSelReadyEvent(_DOnlineEvents_RequestSelReadyEventEventHandler handler);
        void remove_RequestSelReadyEvent(_DOnlineEvents_RequestSelReadyEventEventHandler handler);
        void add_TransferSelEvent(_DOnlineEvents_TransferSelEventEventHandler handler);
        void remove_TransferSelEvent(_DOnlineEvents_TransferSelEventEventHandler handler);
        void add_TransferSelReadyEvent(_DOnlineEvents_TransferSelReadyEventEventHandler handler);
        void remove_TransferSelReadyEvent(_DOnlineEvents_TransferSelReadyEventEventHandler handler);
        /// <summary>
        /// TransferBin has only a Transfer and TransferReady pair. This interface declares no
        /// RequestBin event.
        /// </summary>
        void add_TransferBinEvent(_DOnlineEvents_TransferBinEventEventHandler handler);
        void remove_TransferBinEvent(_DOnlineEvents_TransferBinEventEventHandler handler);
        void add_TransferBinReadyEvent(_DOnlineEvents_TransferBinReadyEventEventHandler handler);
        void remove_TransferBinReadyEvent(_DOnlineEvents_TransferBinReadyEventEventHandler handler);
        /// <summary>
        /// TransferJal likewise has only the Transfer pair, with no Request events and no GetLoaded
        /// name event.
        /// </summary>
        void add_TransferJalEvent(_DOnlineEvents_TransferJalEventEventHandler handler);
        void remove_TransferJalEvent(_DOnlineEvents_TransferJalEventEventHandler handler);
        void add_TransferJalReadyEvent(_DOnlineEvents_TransferJalReadyEventEventHandler handler);
        void remove_TransferJalReadyEvent(_DOnlineEvents_TransferJalReadyEventEventHandler handler);
        /// <summary>
        /// This is the only progress event in the interface, and it has no Ready partner.
        /// </summary>
        void add_TransferPatProgressEvent(_DOnlineEvents_TransferPatProgressEventEventHandler handler);
        void remove_TransferPatProgressEvent(_DOnlineEvents_TransferPatProgressEventEventHandler handler);
        /// <summary>
        /// Each GetLoaded...Name event comes with a Ready partner, one pair per kind in the block
        /// order above, starting with Pat. Bin, Jal and Zip have no such pair.
        /// </summary>
        void add_GetLoadedPatNameEvent(_DOnlineEvents_GetLoadedPatNameEventEventHandler handler);
        void remove_GetLoadedPatNameEvent(_DOnlineEvents_GetLoadedPatNameEventEventHandler handler);
        void add_GetLoadedPatNameReadyEvent(_DOnlineEvents_GetLoadedPatNameReadyEventEventHandler handler);
        void remove_GetLoadedPatNameReadyEvent(_DOnlineEvents_GetLoadedPatNameReadyEventEventHandler handler);
        /// <summary>
        /// The Sin name pair follows, matching the Sin block above.
        /// </summary>
        void add_GetLoadedSinNameEvent(_DOnlineEvents_GetLoadedSinNameEventEventHandler handler);
        void remove_GetLoadedSinNameEvent(_DOnlineEvents_GetLoadedSinNameEventEventHandler handler);
        void add_GetLoadedSinNameReadyEvent(_DOnlineEvents_GetLoadedSinNameReadyEventEventHandler handler);
        void remove_GetLoadedSinNameReadyEvent(_DOnlineEvents_GetLoadedSinNameReadyEventEventHandler handler);
        /// <summary>
        /// The Jac name pair follows.
        /// </summary>
        void add_GetLoadedJacNameEvent(_DOnlineEvents_GetLoadedJacNameEventEventHandler handler);
        void remove_GetLoadedJacNameEvent(_DOnlineEvents_GetLoadedJacNameEventEventHandler handler);
        void add_GetLoadedJacNameReadyEvent(_DOnlineEvents_GetLoadedJacNameReadyEventEventHandler handler);
        void remove_GetLoadedJacNameReadyEvent(_DOnlineEvents_GetLoadedJacNameReadyEventEventHandler handler);
        /// <summary>
        /// The Set name pair follows. As elsewhere, each of the two takes its own delegate type.
        /// </summary>
        void add_GetLoadedSetNameEvent(_DOnlineEvents_GetLoadedSetNameEventEventHandler handler);
        void remove_GetLoadedSetNameEvent(_DOnlineEvents_GetLoadedSetNameEventEventHandler handler);
        void add_GetLoadedSetNameReadyEvent(_DOnlineEvents_GetLoadedSetNameReadyEventEventHandler handler);
        void remove_GetLoadedSetNameReadyEvent(_DOnlineEvents_GetLoadedSetNameReadyEventEventHandler handler);
        /// <summary>
        /// The Lib name pair follows.
        /// </summary>
        void add_GetLoadedLibNameEvent(_DOnlineEvents_GetLoadedLibNameEventEventHandler handler);
        void remove_GetLoadedLibNameEvent(_DOnlineEvents_GetLoadedLibNameEventEventHandler handler);
        void add_GetLoadedLibNameReadyEvent(_DOnlineEvents_GetLoadedLibNameReadyEventEventHandler handler);
        void remove_GetLoadedLibNameReadyEvent(_DOnlineEvents_GetLoadedLibNameReadyEventEventHandler handler);
        /// <summary>
        /// The Ord name pair follows.
        /// </summary>
        void add_GetLoadedOrdNameEvent(_DOnlineEvents_GetLoadedOrdNameEventEventHandler handler);
        void remove_GetLoadedOrdNameEvent(_DOnlineEvents_GetLoadedOrdNameEventEventHandler handler);
        void add_GetLoadedOrdNameReadyEvent(_DOnlineEvents_GetLoadedOrdNameReadyEventEventHandler handler);
        void remove_GetLoadedOrdNameReadyEvent(_DOnlineEvents_GetLoadedOrdNameReadyEventEventHandler handler);
        /// <summary>
        /// The Seq name pair follows.
        /// </summary>
        void add_GetLoadedSeqNameEvent(_DOnlineEvents_GetLoadedSeqNameEventEventHandler handler);
        void remove_GetLoadedSeqNameEvent(_DOnlineEvents_GetLoadedSeqNameEventEventHandler handler);
        void add_GetLoadedSeqNameReadyEvent(_DOnlineEvents_GetLoadedSeqNameReadyEventEventHandler handler);
        void remove_GetLoadedSeqNameReadyEvent(_DOnlineEvents_GetLoadedSeqNameReadyEventEventHandler handler);
        /// <summary>
        /// The Sel name pair is the last of the eight GetLoaded pairs.
        /// </summary>
        void add_GetLoadedSelNameEvent(_DOnlineEvents_GetLoadedSelNameEventEventHandler handler);
        void remove_GetLoadedSelNameEvent(_DOnlineEvents_GetLoadedSelNameEventEventHandler handler);
        void add_GetLoadedSelNameReadyEvent(_DOnlineEvents_GetLoadedSelNameReadyEventEventHandler handler);
        void remove_GetLoadedSelNameReadyEvent(_DOnlineEvents_GetLoadedSelNameReadyEventEventHandler handler);
        /// <summary>
        /// GetPatternType is a single event-and-Ready pair that is not part of any of the eight
        /// kinds.
        /// </summary>
        void add_GetPatternTypeEvent(_DOnlineEvents_GetPatternTypeEventEventHandler handler);
        void remove_GetPatternTypeEvent(_DOnlineEvents_GetPatternTypeEventEventHandler handler);
        void add_GetPatternTypeReadyEvent(_DOnlineEvents_GetPatternTypeReadyEventEventHandler handler);
        void remove_GetPatternTypeReadyEvent(_DOnlineEvents_GetPatternTypeReadyEventEventHandler handler);
        /// <summary>
        /// TransferZip has only the Transfer side and no Request events.
        /// </summary>
        void add_TransferZipEvent(_DOnlineEvents_TransferZipEventEventHandler handler);
        void remove_TransferZipEvent(_DOnlineEvents_TransferZipEventEventHandler handler);
        void add_TransferZipReadyEvent(_DOnlineEvents_TransferZipReadyEventEventHandler handler);
        void remove_TransferZipReadyEvent(_DOnlineEvents_TransferZipReadyEventEventHandler handler);
        /// <summary>
        /// RequestYlc5 has only the Request side and no Transfer events, the reverse of Zip.
        /// </summary>
        void add_RequestYlc5Event(_DOnlineEvents_RequestYlc5EventEventHandler handler);
        void remove_RequestYlc5Event(_DOnlineEvents_RequestYlc5EventEventHandler handler);
        void add_RequestYlc5ReadyEvent(_DOnlineEvents_RequestYlc5ReadyEventEventHandler handler);
        void remove_RequestYlc5ReadyEvent(_DOnlineEvents_RequestYlc5ReadyEventEventHandler handler);
        /// <summary>
        /// UnknownTelegramEvent stands alone with no Ready partner.
        /// </summary>
        void add_UnknownTelegramEvent(_DOnlineEvents_UnknownTelegramEventEventHandler handler);
        void remove_UnknownTelegramEvent(_DOnlineEvents_UnknownTelegramEventEventHandler handler);
        /// <summary>
        /// TransferZipLib is a pair of its own, separate from TransferZip. Its delegate types
        /// differ from those of TransferZip.
        /// </summary>
        void add_TransferZipLibEvent(_DOnlineEvents_TransferZipLibEventEventHandler handler);
        void remove_TransferZipLibEvent(_DOnlineEvents_TransferZipLibEventEventHandler handler);
        void add_TransferZipLibReadyEvent(_DOnlineEvents_TransferZipLibReadyEventEventHandler handler);
        /// <summary>
        /// This is the last accessor. OnlineCtrlClass declares the same add_ and remove_ pairs with
        /// the same delegate types, so keep the two lists matched when an event is added or
        /// removed.
        /// </summary>
        void remove_TransferZipLibReadyEvent(_DOnlineEvents_TransferZipLibReadyEventEventHandler handler);
    }

    /// <summary>
    /// The coclass interface of the control: its dispatch interface and its events.
    /// </summary>
    [ComImport]
    [Guid("D02E5B89-0BCF-472E-9CE4-E41EB808F3A3")]
    [CoClass(typeof(OnlineCtrlClass))]
    public interface OnlineCtrl : _DOnlineCtrl, _DOnlineEvents_Event
    {
    }

    /// <summary>
    /// The properties of the control's dispatch interface that its Windows Forms host reads and
    /// writes (stock BackColor and BorderStyle, EnableServer, OnlineID).
    /// </summary>
    public partial interface _DOnlineCtrl
    {
        /// <summary>
        /// The negative DispId lies in the range reserved for standard stock properties, so hosts
        /// that set the back color by its stock ID reach this property. The value is a 32-bit OLE
        /// color, not a System.Drawing.Color, so convert before assigning.
        /// </summary>
        [DispId(-501)]
        uint BackColor { get; set; }

        /// <summary>
        /// BorderStyle is a 16-bit short under its stock dispatch ID. Its valid values are the ones
        /// the control accepts, not a .NET enum.
        /// </summary>
        [DispId(-504)]
        short BorderStyle { get; set; }

        /// <summary>
        /// EnableServer is an int rather than a bool. DispIds 3 and 4 are the control's own
        /// numbers, and dispatch calls find these properties by number, not by name, so renumbering
        /// one breaks those callers.
        /// </summary>
        [DispId(3)]
        int EnableServer { get; set; }

        /// <summary>
        /// OnlineID is a plain int. Which numbers the control accepts is defined by the control
        /// itself.
        /// </summary>
        [DispId(4)]
        int OnlineID { get; set; }
    }

    /// <summary>
    /// The event accessors and the host's properties of the runtime-callable wrapper; like its other members they are
    /// supplied by the runtime's COM stub.
    /// </summary>
    public partial class OnlineCtrlClass
    {
        /// <summary>
        /// This must be the same DispId as _DOnlineCtrl.BackColor. Every property here must carry
        /// the number the interface gives it, or the two views of one property would dispatch
        /// differently.
        /// </summary>
        [DispId(-501)]
        public virtual extern uint BackColor
        {
            // MethodImplAttribute applies to methods, not properties, so each accessor carries
            // InternalCall on its own.
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            // The setter is extern as well. There is no backing field, so an assignment goes to
            // the control instead of being stored here.
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// BorderStyle uses DispId -504, the same number as on the interface.
        /// </summary>
        [DispId(-504)]
        public virtual extern short BorderStyle
        {
            // Each BorderStyle accessor is marked with InternalCall on its own, the same as for
            // BackColor.
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// EnableServer uses DispId 3. Changing it here without changing the interface would give
        /// the two views of the property different dispatch IDs.
        /// </summary>
        [DispId(3)]
        public virtual extern int EnableServer
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// OnlineID uses DispId 4, matching _DOnlineCtrl.
        /// </summary>
        [DispId(4)]
        public virtual extern int OnlineID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// The event accessors follow in the interface's order. Each is public virtual extern with
        /// InternalCall, so it has no body here, and because it is virtual a derived class may
        /// override it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_ConnectionState(_DOnlineEvents_ConnectionStateEventHandler handler);
        /// <summary>
        /// The parameter must be exactly the delegate type that the interface's
        /// remove_ConnectionState takes. A different type would declare a separate overload instead
        /// of matching the interface method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_ConnectionState(_DOnlineEvents_ConnectionStateEventHandler handler);
        /// <summary>
        /// ErrorEvent accessors follow, with the same extern form as ConnectionState.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_ErrorEvent(_DOnlineEvents_ErrorEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_ErrorEvent(_DOnlineEvents_ErrorEventEventHandler handler);
        /// <summary>
        /// RequestDirectCmdEvent comes before its Ready partner, as in the interface, and each
        /// takes its own delegate type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestDirectCmdEvent(_DOnlineEvents_RequestDirectCmdEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestDirectCmdEvent(_DOnlineEvents_RequestDirectCmdEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestDirectCmdReadyEvent(_DOnlineEvents_RequestDirectCmdReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestDirectCmdReadyEvent(_DOnlineEvents_RequestDirectCmdReadyEventEventHandler handler);
        /// <summary>
        /// The Pat four-event block starts here, in the interface's Request, RequestReady,
        /// Transfer, TransferReady order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestPatEvent(_DOnlineEvents_RequestPatEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestPatEvent(_DOnlineEvents_RequestPatEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestPatReadyEvent(_DOnlineEvents_RequestPatReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestPatReadyEvent(_DOnlineEvents_RequestPatReadyEventEventHandler handler);
        /// <summary>
        /// TransferPatEvent accessors follow. The matching progress accessors come later, after
        /// TransferJalReady.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferPatEvent(_DOnlineEvents_TransferPatEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferPatEvent(_DOnlineEvents_TransferPatEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferPatReadyEvent(_DOnlineEvents_TransferPatReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferPatReadyEvent(_DOnlineEvents_TransferPatReadyEventEventHandler handler);
        /// <summary>
        /// The Sin block follows. Every add_ in this class has its remove_ directly below it, and
        /// both must be present for each event.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestSinEvent(_DOnlineEvents_RequestSinEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestSinEvent(_DOnlineEvents_RequestSinEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestSinReadyEvent(_DOnlineEvents_RequestSinReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestSinReadyEvent(_DOnlineEvents_RequestSinReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferSinEvent(_DOnlineEvents_TransferSinEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferSinEvent(_DOnlineEvents_TransferSinEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferSinReadyEvent(_DOnlineEvents_TransferSinReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferSinReadyEvent(_DOnlineEvents_TransferSinReadyEventEventHandler handler);
        /// <summary>
        /// The Jac block follows, with parameter types identical to those of the interface's Jac
        /// accessors.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestJacEvent(_DOnlineEvents_RequestJacEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestJacEvent(_DOnlineEvents_RequestJacEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestJacReadyEvent(_DOnlineEvents_RequestJacReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestJacReadyEvent(_DOnlineEvents_RequestJacReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferJacEvent(_DOnlineEvents_TransferJacEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferJacEvent(_DOnlineEvents_TransferJacEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferJacReadyEvent(_DOnlineEvents_TransferJacReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferJacReadyEvent(_DOnlineEvents_TransferJacReadyEventEventHandler handler);
        /// <summary>
        /// The Set block follows.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestSetEvent(_DOnlineEvents_RequestSetEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestSetEvent(_DOnlineEvents_RequestSetEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestSetReadyEvent(_DOnlineEvents_RequestSetReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestSetReadyEvent(_DOnlineEvents_RequestSetReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferSetEvent(_DOnlineEvents_TransferSetEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferSetEvent(_DOnlineEvents_TransferSetEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferSetReadyEvent(_DOnlineEvents_TransferSetReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferSetReadyEvent(_DOnlineEvents_TransferSetReadyEventEventHandler handler);
        /// <summary>
        /// The Lib block follows.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestLibEvent(_DOnlineEvents_RequestLibEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestLibEvent(_DOnlineEvents_RequestLibEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestLibReadyEvent(_DOnlineEvents_RequestLibReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestLibReadyEvent(_DOnlineEvents_RequestLibReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferLibEvent(_DOnlineEvents_TransferLibEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferLibEvent(_DOnlineEvents_TransferLibEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferLibReadyEvent(_DOnlineEvents_TransferLibReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferLibReadyEvent(_DOnlineEvents_TransferLibReadyEventEventHandler handler);
        /// <summary>
        /// The Ord block follows.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestOrdEvent(_DOnlineEvents_RequestOrdEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestOrdEvent(_DOnlineEvents_RequestOrdEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestOrdReadyEvent(_DOnlineEvents_RequestOrdReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestOrdReadyEvent(_DOnlineEvents_RequestOrdReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferOrdEvent(_DOnlineEvents_TransferOrdEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferOrdEvent(_DOnlineEvents_TransferOrdEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferOrdReadyEvent(_DOnlineEvents_TransferOrdReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferOrdReadyEvent(_DOnlineEvents_TransferOrdReadyEventEventHandler handler);
        /// <summary>
        /// The Seq block follows.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestSeqEvent(_DOnlineEvents_RequestSeqEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestSeqEvent(_DOnlineEvents_RequestSeqEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestSeqReadyEvent(_DOnlineEvents_RequestSeqReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestSeqReadyEvent(_DOnlineEvents_RequestSeqReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferSeqEvent(_DOnlineEvents_TransferSeqEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferSeqEvent(_DOnlineEvents_TransferSeqEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferSeqReadyEvent(_DOnlineEvents_TransferSeqReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferSeqReadyEvent(_DOnlineEvents_TransferSeqReadyEventEventHandler handler);
        /// <summary>
        /// The Sel block follows, the last of the eight four-event kinds.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestSelEvent(_DOnlineEvents_RequestSelEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestSelEvent(_DOnlineEvents_RequestSelEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestSelReadyEvent(_DOnlineEvents_RequestSelReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestSelReadyEvent(_DOnlineEvents_RequestSelReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferSelEvent(_DOnlineEvents_TransferSelEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferSelEvent(_DOnlineEvents_TransferSelEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferSelReadyEvent(_DOnlineEvents_TransferSelReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferSelReadyEvent(_DOnlineEvents_TransferSelReadyEventEventHandler handler);
        /// <summary>
        /// TransferBin accessors follow, with only the Transfer pair, as in the interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferBinEvent(_DOnlineEvents_TransferBinEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferBinEvent(_DOnlineEvents_TransferBinEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferBinReadyEvent(_DOnlineEvents_TransferBinReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferBinReadyEvent(_DOnlineEvents_TransferBinReadyEventEventHandler handler);
        /// <summary>
        /// TransferJal accessors follow, again with only the Transfer pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferJalEvent(_DOnlineEvents_TransferJalEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferJalEvent(_DOnlineEvents_TransferJalEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferJalReadyEvent(_DOnlineEvents_TransferJalReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferJalReadyEvent(_DOnlineEvents_TransferJalReadyEventEventHandler handler);
        /// <summary>
        /// TransferPatProgressEvent accessors follow; this event has no Ready partner.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferPatProgressEvent(_DOnlineEvents_TransferPatProgressEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferPatProgressEvent(_DOnlineEvents_TransferPatProgressEventEventHandler handler);
        /// <summary>
        /// The GetLoaded name pairs start here with Pat and follow the same eight kinds as the
        /// blocks above.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedPatNameEvent(_DOnlineEvents_GetLoadedPatNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedPatNameEvent(_DOnlineEvents_GetLoadedPatNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedPatNameReadyEvent(_DOnlineEvents_GetLoadedPatNameReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedPatNameReadyEvent(_DOnlineEvents_GetLoadedPatNameReadyEventEventHandler handler);
        /// <summary>
        /// The Sin name pair follows.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedSinNameEvent(_DOnlineEvents_GetLoadedSinNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedSinNameEvent(_DOnlineEvents_GetLoadedSinNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedSinNameReadyEvent(_DOnlineEvents_GetLoadedSinNameReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedSinNameReadyEvent(_DOnlineEvents_GetLoadedSinNameReadyEventEventHandler handler);
        /// <summary>
        /// The Jac name pair follows.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedJacNameEvent(_DOnlineEvents_GetLoadedJacNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedJacNameEvent(_DOnlineEvents_GetLoadedJacNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedJacNameReadyEvent(_DOnlineEvents_GetLoadedJacNameReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedJacNameReadyEvent(_DOnlineEvents_GetLoadedJacNameReadyEventEventHandler handler);
        /// <summary>
        /// The Set name pair follows.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedSetNameEvent(_DOnlineEvents_GetLoadedSetNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedSetNameEvent(_DOnlineEvents_GetLoadedSetNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedSetNameReadyEvent(_DOnlineEvents_GetLoadedSetNameReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedSetNameReadyEvent(_DOnlineEvents_GetLoadedSetNameReadyEventEventHandler handler);
        /// <summary>
        /// The Lib name pair follows.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedLibNameEvent(_DOnlineEvents_GetLoadedLibNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedLibNameEvent(_DOnlineEvents_GetLoadedLibNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedLibNameReadyEvent(_DOnlineEvents_GetLoadedLibNameReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedLibNameReadyEvent(_DOnlineEvents_GetLoadedLibNameReadyEventEventHandler handler);
        /// <summary>
        /// The Ord name pair follows.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedOrdNameEvent(_DOnlineEvents_GetLoadedOrdNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedOrdNameEvent(_DOnlineEvents_GetLoadedOrdNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedOrdNameReadyEvent(_DOnlineEvents_GetLoadedOrdNameReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedOrdNameReadyEvent(_DOnlineEvents_GetLoadedOrdNameReadyEventEventHandler handler);
        /// <summary>
        /// The Seq name pair follows.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedSeqNameEvent(_DOnlineEvents_GetLoadedSeqNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedSeqNameEvent(_DOnlineEvents_GetLoadedSeqNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedSeqNameReadyEvent(_DOnlineEvents_GetLoadedSeqNameReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedSeqNameReadyEvent(_DOnlineEvents_GetLoadedSeqNameReadyEventEventHandler handler);
        /// <summary>
        /// The Sel name pair follows, the last GetLoaded pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedSelNameEvent(_DOnlineEvents_GetLoadedSelNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedSelNameEvent(_DOnlineEvents_GetLoadedSelNameEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetLoadedSelNameReadyEvent(_DOnlineEvents_GetLoadedSelNameReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetLoadedSelNameReadyEvent(_DOnlineEvents_GetLoadedSelNameReadyEventEventHandler handler);
        /// <summary>
        /// GetPatternType event and its Ready partner follow.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetPatternTypeEvent(_DOnlineEvents_GetPatternTypeEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetPatternTypeEvent(_DOnlineEvents_GetPatternTypeEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetPatternTypeReadyEvent(_DOnlineEvents_GetPatternTypeReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetPatternTypeReadyEvent(_DOnlineEvents_GetPatternTypeReadyEventEventHandler handler);
        /// <summary>
        /// TransferZip accessors follow, with only the Transfer side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferZipEvent(_DOnlineEvents_TransferZipEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferZipEvent(_DOnlineEvents_TransferZipEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferZipReadyEvent(_DOnlineEvents_TransferZipReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferZipReadyEvent(_DOnlineEvents_TransferZipReadyEventEventHandler handler);
        /// <summary>
        /// RequestYlc5 accessors follow, with only the Request side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestYlc5Event(_DOnlineEvents_RequestYlc5EventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestYlc5Event(_DOnlineEvents_RequestYlc5EventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestYlc5ReadyEvent(_DOnlineEvents_RequestYlc5ReadyEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestYlc5ReadyEvent(_DOnlineEvents_RequestYlc5ReadyEventEventHandler handler);
        /// <summary>
        /// UnknownTelegramEvent accessors follow; this event stands alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_UnknownTelegramEvent(_DOnlineEvents_UnknownTelegramEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_UnknownTelegramEvent(_DOnlineEvents_UnknownTelegramEventEventHandler handler);
        /// <summary>
        /// TransferZipLib accessors follow, a pair separate from TransferZip.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferZipLibEvent(_DOnlineEvents_TransferZipLibEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferZipLibEvent(_DOnlineEvents_TransferZipLibEventEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_TransferZipLibReadyEvent(_DOnlineEvents_TransferZipLibReadyEventEventHandler handler);
        /// <summary>
        /// This is the last accessor. Its name and delegate type must match the final remove_ in
        /// _DOnlineEvents_Event.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_TransferZipLibReadyEvent(_DOnlineEvents_TransferZipLibReadyEventEventHandler handler);
    }
}
