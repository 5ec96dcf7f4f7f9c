/*
 * Receives callbacks through the _DOnlineEvents interface and passes each one on to a matching
 * public delegate field on this object. Each interface method checks its own field. When a handler
 * is present, the method calls it with the arguments unchanged and in the same order. When the
 * field is null, the method returns without doing anything. The internal constructor sets every
 * delegate field to null and the cookie to zero, so nothing is passed on until some holder of the
 * instance assigns a handler. The methods never call one another and share no state beyond these
 * fields.
 */
namespace Online {
    using System.Runtime.InteropServices;
    
    // Helper class containing Event sink helper functions.
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DOnlineEvents_SinkHelper : _DOnlineEvents {
        
        /// <summary>
        /// Each interface method has its own public delegate field. A null field means nobody is
        /// listening for that callback. Any holder of the instance can assign or combine handlers
        /// directly, and assigning with = replaces whatever handler was there before.
        /// </summary>
        public _DOnlineEvents_ConnectionStateEventHandler m_ConnectionStateDelegate;
        
        /// <summary>
        /// Holds the handler for ErrorEvent. It is separate from the OnlineErrors values that the
        /// Ready methods carry, and it receives an ErrorCodes value instead.
        /// </summary>
        public _DOnlineEvents_ErrorEventEventHandler m_ErrorEventDelegate;
        
        public _DOnlineEvents_RequestDirectCmdEventEventHandler m_RequestDirectCmdEventDelegate;
        
        public _DOnlineEvents_RequestDirectCmdReadyEventEventHandler m_RequestDirectCmdReadyEventDelegate;
        
        public _DOnlineEvents_RequestPatEventEventHandler m_RequestPatEventDelegate;
        
        public _DOnlineEvents_RequestPatReadyEventEventHandler m_RequestPatReadyEventDelegate;
        
        public _DOnlineEvents_TransferPatEventEventHandler m_TransferPatEventDelegate;
        
        public _DOnlineEvents_TransferPatReadyEventEventHandler m_TransferPatReadyEventDelegate;
        
        public _DOnlineEvents_RequestSinEventEventHandler m_RequestSinEventDelegate;
        
        public _DOnlineEvents_RequestSinReadyEventEventHandler m_RequestSinReadyEventDelegate;
        
        public _DOnlineEvents_TransferSinEventEventHandler m_TransferSinEventDelegate;
        
        public _DOnlineEvents_TransferSinReadyEventEventHandler m_TransferSinReadyEventDelegate;
        
        public _DOnlineEvents_RequestJacEventEventHandler m_RequestJacEventDelegate;
        
        public _DOnlineEvents_RequestJacReadyEventEventHandler m_RequestJacReadyEventDelegate;
        
        public _DOnlineEvents_TransferJacEventEventHandler m_TransferJacEventDelegate;
        
        public _DOnlineEvents_TransferJacReadyEventEventHandler m_TransferJacReadyEventDelegate;
        
        public _DOnlineEvents_RequestSetEventEventHandler m_RequestSetEventDelegate;
        
        public _DOnlineEvents_RequestSetReadyEventEventHandler m_RequestSetReadyEventDelegate;
        
        public _DOnlineEvents_TransferSetEventEventHandler m_TransferSetEventDelegate;
        
        public _DOnlineEvents_TransferSetReadyEventEventHandler m_TransferSetReadyEventDelegate;
        
        public _DOnlineEvents_RequestLibEventEventHandler m_RequestLibEventDelegate;
        
        public _DOnlineEvents_RequestLibReadyEventEventHandler m_RequestLibReadyEventDelegate;
        
        public _DOnlineEvents_TransferLibEventEventHandler m_TransferLibEventDelegate;
        
        public _DOnlineEvents_TransferLibReadyEventEventHandler m_TransferLibReadyEventDelegate;
        
        public _DOnlineEvents_RequestOrdEventEventHandler m_RequestOrdEventDelegate;
        
        public _DOnlineEvents_RequestOrdReadyEventEventHandler m_RequestOrdReadyEventDelegate;
        
        public _DOnlineEvents_TransferOrdEventEventHandler m_TransferOrdEventDelegate;
        
        public _DOnlineEvents_TransferOrdReadyEventEventHandler m_TransferOrdReadyEventDelegate;
        
        public _DOnlineEvents_RequestSeqEventEventHandler m_RequestSeqEventDelegate;
        
        public _DOnlineEvents_RequestSeqReadyEventEventHandler m_RequestSeqReadyEventDelegate;
        
        public _DOnlineEvents_TransferSeqEventEventHandler m_TransferSeqEventDelegate;
        
        public _DOnlineEvents_TransferSeqReadyEventEventHandler m_TransferSeqReadyEventDelegate;
        
        public _DOnlineEvents_RequestSelEventEventHandler m_RequestSelEventDelegate;
        
        public _DOnlineEvents_RequestSelReadyEventEventHandler m_RequestSelReadyEventDelegate;
        
        public _DOnlineEvents_TransferSelEventEventHandler m_TransferSelEventDelegate;
        
        public _DOnlineEvents_TransferSelReadyEventEventHandler m_TransferSelReadyEventDelegate;
        
        /// <summary>
        /// The Bin pair breaks the string-based pattern. The transfer callback carries a
        /// BinaryOperations value, and its Ready partner carries only an OnlineErrors result.
        /// </summary>
        public _DOnlineEvents_TransferBinEventEventHandler m_TransferBinEventDelegate;
        
        public _DOnlineEvents_TransferBinReadyEventEventHandler m_TransferBinReadyEventDelegate;
        
        public _DOnlineEvents_TransferJalEventEventHandler m_TransferJalEventDelegate;
        
        public _DOnlineEvents_TransferJalReadyEventEventHandler m_TransferJalReadyEventDelegate;
        
        /// <summary>
        /// Holds the only handler here that receives a ProgressStates value. It belongs to the Pat
        /// family but is stored and invoked on its own, apart from the other Pat fields.
        /// </summary>
        public _DOnlineEvents_TransferPatProgressEventEventHandler m_TransferPatProgressEventDelegate;
        
        public _DOnlineEvents_GetLoadedPatNameEventEventHandler m_GetLoadedPatNameEventDelegate;
        
        public _DOnlineEvents_GetLoadedPatNameReadyEventEventHandler m_GetLoadedPatNameReadyEventDelegate;
        
        public _DOnlineEvents_GetLoadedSinNameEventEventHandler m_GetLoadedSinNameEventDelegate;
        
        public _DOnlineEvents_GetLoadedSinNameReadyEventEventHandler m_GetLoadedSinNameReadyEventDelegate;
        
        public _DOnlineEvents_GetLoadedJacNameEventEventHandler m_GetLoadedJacNameEventDelegate;
        
        public _DOnlineEvents_GetLoadedJacNameReadyEventEventHandler m_GetLoadedJacNameReadyEventDelegate;
        
        public _DOnlineEvents_GetLoadedSetNameEventEventHandler m_GetLoadedSetNameEventDelegate;
        
        public _DOnlineEvents_GetLoadedSetNameReadyEventEventHandler m_GetLoadedSetNameReadyEventDelegate;
        
        public _DOnlineEvents_GetLoadedLibNameEventEventHandler m_GetLoadedLibNameEventDelegate;
        
        public _DOnlineEvents_GetLoadedLibNameReadyEventEventHandler m_GetLoadedLibNameReadyEventDelegate;
        
        public _DOnlineEvents_GetLoadedOrdNameEventEventHandler m_GetLoadedOrdNameEventDelegate;
        
        public _DOnlineEvents_GetLoadedOrdNameReadyEventEventHandler m_GetLoadedOrdNameReadyEventDelegate;
        
        public _DOnlineEvents_GetLoadedSeqNameEventEventHandler m_GetLoadedSeqNameEventDelegate;
        
        public _DOnlineEvents_GetLoadedSeqNameReadyEventEventHandler m_GetLoadedSeqNameReadyEventDelegate;
        
        public _DOnlineEvents_GetLoadedSelNameEventEventHandler m_GetLoadedSelNameEventDelegate;
        
        public _DOnlineEvents_GetLoadedSelNameReadyEventEventHandler m_GetLoadedSelNameReadyEventDelegate;
        
        public _DOnlineEvents_GetPatternTypeEventEventHandler m_GetPatternTypeEventDelegate;
        
        public _DOnlineEvents_GetPatternTypeReadyEventEventHandler m_GetPatternTypeReadyEventDelegate;
        
        public _DOnlineEvents_TransferZipEventEventHandler m_TransferZipEventDelegate;
        
        public _DOnlineEvents_TransferZipReadyEventEventHandler m_TransferZipReadyEventDelegate;
        
        public _DOnlineEvents_RequestYlc5EventEventHandler m_RequestYlc5EventDelegate;
        
        public _DOnlineEvents_RequestYlc5ReadyEventEventHandler m_RequestYlc5ReadyEventDelegate;
        
        /// <summary>
        /// Holds the handler for UnknownTelegramEvent. Unlike most callbacks here, it has no Ready
        /// partner.
        /// </summary>
        public _DOnlineEvents_UnknownTelegramEventEventHandler m_UnknownTelegramEventDelegate;
        
        public _DOnlineEvents_TransferZipLibEventEventHandler m_TransferZipLibEventDelegate;
        
        public _DOnlineEvents_TransferZipLibReadyEventEventHandler m_TransferZipLibReadyEventDelegate;
        
        /// <summary>
        /// The constructor sets this to zero, and no method in this class reads or writes it
        /// afterwards.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Passes the ConnectionStates value, the int and the string to the handler in the same
        /// order. If the field holds a combined delegate, the handlers run in invocation order. An
        /// exception from any of them stops the later ones and propagates back to whoever called
        /// ConnectionState.
        /// </summary>
        public void ConnectionState(ConnectionStates a, int b, string c) {
            if ((this.m_ConnectionStateDelegate != null)) {
                this.m_ConnectionStateDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Forwards one ErrorCodes value. If no handler is assigned, the error is dropped silently,
        /// because the method has no other way to report it.
        /// </summary>
        public void ErrorEvent(ErrorCodes a) {
            if ((this.m_ErrorEventDelegate != null)) {
                this.m_ErrorEventDelegate(a);
            }
        }

        /// <summary>
        /// Forwards the command string as is. Nothing here checks whether it is null or empty, so
        /// the handler receives whatever the caller passed.
        /// </summary>
        public void RequestDirectCmdEvent(string a) {
            if ((this.m_RequestDirectCmdEventDelegate != null)) {
                this.m_RequestDirectCmdEventDelegate(a);
            }
        }

        /// <summary>
        /// The argument order here is OnlineErrors first, then the string. This is the reverse of
        /// the Ready callbacks in the Pat, Sin and similar families, so a handler written for one
        /// shape will not fit the other.
        /// </summary>
        public void RequestDirectCmdReadyEvent(OnlineErrors a, string b) {
            if ((this.m_RequestDirectCmdReadyEventDelegate != null)) {
                this.m_RequestDirectCmdReadyEventDelegate(a, b);
            }
        }

        /// <summary>
        /// Takes no arguments, so the handler only learns that the event happened. Any data arrives
        /// later through RequestPatReadyEvent, if that field has a handler.
        /// </summary>
        public void RequestPatEvent() {
            if ((this.m_RequestPatEventDelegate != null)) {
                this.m_RequestPatEventDelegate();
            }
        }

        /// <summary>
        /// This is the widest callback in the class: a string, an OnlineErrors value, then three
        /// more strings. For example, a call with (p, e, q, r, s) reaches the handler as exactly
        /// (p, e, q, r, s), with no reordering or copying of values.
        /// </summary>
        public void RequestPatReadyEvent(string a, OnlineErrors b, string c, string d, string e) {
            if ((this.m_RequestPatReadyEventDelegate != null)) {
                this.m_RequestPatReadyEventDelegate(a, b, c, d, e);
            }
        }

        /// <summary>
        /// Has the same five-argument shape as RequestPatReadyEvent but reads its own field.
        /// Assigning a handler to one of the two leaves the other unset.
        /// </summary>
        public void TransferPatEvent(string a, OnlineErrors b, string c, string d, string e) {
            if ((this.m_TransferPatEventDelegate != null)) {
                this.m_TransferPatEventDelegate(a, b, c, d, e);
            }
        }

        /// <summary>
        /// Carries only the OnlineErrors result, which closes a Pat transfer. A handler that needs
        /// the name or other strings must keep them from the earlier TransferPatEvent.
        /// </summary>
        public void TransferPatReadyEvent(OnlineErrors a) {
            if ((this.m_TransferPatReadyEventDelegate != null)) {
                this.m_TransferPatReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Starts the Sin family, whose request callback takes no arguments. The Jac, Set, Lib,
        /// Ord, Seq and Sel families below repeat the same four-method layout.
        /// </summary>
        public void RequestSinEvent() {
            if ((this.m_RequestSinEventDelegate != null)) {
                this.m_RequestSinEventDelegate();
            }
        }

        /// <summary>
        /// From here on, the Ready and transfer callbacks take three arguments in the order string,
        /// OnlineErrors, string. This is two strings fewer than the Pat family.
        /// </summary>
        public void RequestSinReadyEvent(string a, OnlineErrors b, string c) {
            if ((this.m_RequestSinReadyEventDelegate != null)) {
                this.m_RequestSinReadyEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Has the same shape as RequestSinReadyEvent but uses its own field. A handler assigned to
        /// one does not receive calls made to the other.
        /// </summary>
        public void TransferSinEvent(string a, OnlineErrors b, string c) {
            if ((this.m_TransferSinEventDelegate != null)) {
                this.m_TransferSinEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Reports only the OnlineErrors value for a finished Sin transfer.
        /// </summary>
        public void TransferSinReadyEvent(OnlineErrors a) {
            if ((this.m_TransferSinReadyEventDelegate != null)) {
                this.m_TransferSinReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Jac request callback with no arguments. It forwards only if m_RequestJacEventDelegate is
        /// set.
        /// </summary>
        public void RequestJacEvent() {
            if ((this.m_RequestJacEventDelegate != null)) {
                this.m_RequestJacEventDelegate();
            }
        }

        /// <summary>
        /// Forwards (string, OnlineErrors, string) unchanged to the Jac Ready handler.
        /// </summary>
        public void RequestJacReadyEvent(string a, OnlineErrors b, string c) {
            if ((this.m_RequestJacReadyEventDelegate != null)) {
                this.m_RequestJacReadyEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Jac transfer callback with the same three-argument order as the Ready callback above.
        /// </summary>
        public void TransferJacEvent(string a, OnlineErrors b, string c) {
            if ((this.m_TransferJacEventDelegate != null)) {
                this.m_TransferJacEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Jac transfer completion; the handler receives only the OnlineErrors value.
        /// </summary>
        public void TransferJacReadyEvent(OnlineErrors a) {
            if ((this.m_TransferJacReadyEventDelegate != null)) {
                this.m_TransferJacReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Set request callback without arguments. Like every method here, it does nothing when its
        /// field is null.
        /// </summary>
        public void RequestSetEvent() {
            if ((this.m_RequestSetEventDelegate != null)) {
                this.m_RequestSetEventDelegate();
            }
        }

        /// <summary>
        /// Forwards the three Set Ready arguments in their original positions.
        /// </summary>
        public void RequestSetReadyEvent(string a, OnlineErrors b, string c) {
            if ((this.m_RequestSetReadyEventDelegate != null)) {
                this.m_RequestSetReadyEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Set transfer callback with the shared (string, OnlineErrors, string) shape.
        /// </summary>
        public void TransferSetEvent(string a, OnlineErrors b, string c) {
            if ((this.m_TransferSetEventDelegate != null)) {
                this.m_TransferSetEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Set transfer completion; the handler receives only the OnlineErrors value.
        /// </summary>
        public void TransferSetReadyEvent(OnlineErrors a) {
            if ((this.m_TransferSetReadyEventDelegate != null)) {
                this.m_TransferSetReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Lib request callback without arguments.
        /// </summary>
        public void RequestLibEvent() {
            if ((this.m_RequestLibEventDelegate != null)) {
                this.m_RequestLibEventDelegate();
            }
        }

        /// <summary>
        /// Forwards the three Lib Ready arguments unchanged.
        /// </summary>
        public void RequestLibReadyEvent(string a, OnlineErrors b, string c) {
            if ((this.m_RequestLibReadyEventDelegate != null)) {
                this.m_RequestLibReadyEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Lib transfer callback. It is stored separately from the ZipLib transfer callbacks
        /// further down, so the two are unrelated.
        /// </summary>
        public void TransferLibEvent(string a, OnlineErrors b, string c) {
            if ((this.m_TransferLibEventDelegate != null)) {
                this.m_TransferLibEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Lib transfer completion with only the OnlineErrors value.
        /// </summary>
        public void TransferLibReadyEvent(OnlineErrors a) {
            if ((this.m_TransferLibReadyEventDelegate != null)) {
                this.m_TransferLibReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Ord request callback without arguments.
        /// </summary>
        public void RequestOrdEvent() {
            if ((this.m_RequestOrdEventDelegate != null)) {
                this.m_RequestOrdEventDelegate();
            }
        }

        /// <summary>
        /// Forwards the three Ord Ready arguments unchanged.
        /// </summary>
        public void RequestOrdReadyEvent(string a, OnlineErrors b, string c) {
            if ((this.m_RequestOrdReadyEventDelegate != null)) {
                this.m_RequestOrdReadyEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Ord transfer callback with the shared three-argument shape.
        /// </summary>
        public void TransferOrdEvent(string a, OnlineErrors b, string c) {
            if ((this.m_TransferOrdEventDelegate != null)) {
                this.m_TransferOrdEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Ord transfer completion with only the OnlineErrors value.
        /// </summary>
        public void TransferOrdReadyEvent(OnlineErrors a) {
            if ((this.m_TransferOrdReadyEventDelegate != null)) {
                this.m_TransferOrdReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Seq request callback without arguments.
        /// </summary>
        public void RequestSeqEvent() {
            if ((this.m_RequestSeqEventDelegate != null)) {
                this.m_RequestSeqEventDelegate();
            }
        }

        /// <summary>
        /// Forwards the three Seq Ready arguments unchanged.
        /// </summary>
        public void RequestSeqReadyEvent(string a, OnlineErrors b, string c) {
            if ((this.m_RequestSeqReadyEventDelegate != null)) {
                this.m_RequestSeqReadyEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Seq transfer callback with the shared three-argument shape.
        /// </summary>
        public void TransferSeqEvent(string a, OnlineErrors b, string c) {
            if ((this.m_TransferSeqEventDelegate != null)) {
                this.m_TransferSeqEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Seq transfer completion with only the OnlineErrors value.
        /// </summary>
        public void TransferSeqReadyEvent(OnlineErrors a) {
            if ((this.m_TransferSeqReadyEventDelegate != null)) {
                this.m_TransferSeqReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Sel request callback without arguments. This is the last family that follows the
        /// four-method layout.
        /// </summary>
        public void RequestSelEvent() {
            if ((this.m_RequestSelEventDelegate != null)) {
                this.m_RequestSelEventDelegate();
            }
        }

        /// <summary>
        /// Forwards the three Sel Ready arguments unchanged.
        /// </summary>
        public void RequestSelReadyEvent(string a, OnlineErrors b, string c) {
            if ((this.m_RequestSelReadyEventDelegate != null)) {
                this.m_RequestSelReadyEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Sel transfer callback with the shared three-argument shape.
        /// </summary>
        public void TransferSelEvent(string a, OnlineErrors b, string c) {
            if ((this.m_TransferSelEventDelegate != null)) {
                this.m_TransferSelEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Sel transfer completion with only the OnlineErrors value.
        /// </summary>
        public void TransferSelReadyEvent(OnlineErrors a) {
            if ((this.m_TransferSelReadyEventDelegate != null)) {
                this.m_TransferSelReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Forwards a BinaryOperations value instead of strings. A handler gets no name or error
        /// with it.
        /// </summary>
        public void TransferBinEvent(BinaryOperations a) {
            if ((this.m_TransferBinEventDelegate != null)) {
                this.m_TransferBinEventDelegate(a);
            }
        }

        /// <summary>
        /// Closes a Bin transfer by passing only the OnlineErrors value.
        /// </summary>
        public void TransferBinReadyEvent(OnlineErrors a) {
            if ((this.m_TransferBinReadyEventDelegate != null)) {
                this.m_TransferBinReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Like RequestDirectCmdReadyEvent, this puts OnlineErrors before the string. Keep that
        /// order when writing or changing its handler.
        /// </summary>
        public void TransferJalEvent(OnlineErrors a, string b) {
            if ((this.m_TransferJalEventDelegate != null)) {
                this.m_TransferJalEventDelegate(a, b);
            }
        }

        /// <summary>
        /// Closes a Jal transfer with only the OnlineErrors value.
        /// </summary>
        public void TransferJalReadyEvent(OnlineErrors a) {
            if ((this.m_TransferJalReadyEventDelegate != null)) {
                this.m_TransferJalReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// May fire between TransferPatEvent and TransferPatReadyEvent, but this class does not
        /// enforce any ordering. It forwards each ProgressStates value as it arrives.
        /// </summary>
        public void TransferPatProgressEvent(ProgressStates a) {
            if ((this.m_TransferPatProgressEventDelegate != null)) {
                this.m_TransferPatProgressEventDelegate(a);
            }
        }

        /// <summary>
        /// The GetLoaded families pair a request callback that takes no arguments with a Ready
        /// callback that takes a single string. This pair handles Pat; the ones below handle the
        /// other families the same way.
        /// </summary>
        public void GetLoadedPatNameEvent() {
            if ((this.m_GetLoadedPatNameEventDelegate != null)) {
                this.m_GetLoadedPatNameEventDelegate();
            }
        }

        /// <summary>
        /// Forwards the single string unchanged, whether it is empty or null.
        /// </summary>
        public void GetLoadedPatNameReadyEvent(string a) {
            if ((this.m_GetLoadedPatNameReadyEventDelegate != null)) {
                this.m_GetLoadedPatNameReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Sin request with no arguments; the matching Ready callback follows.
        /// </summary>
        public void GetLoadedSinNameEvent() {
            if ((this.m_GetLoadedSinNameEventDelegate != null)) {
                this.m_GetLoadedSinNameEventDelegate();
            }
        }

        /// <summary>
        /// Passes the Sin name string straight to its handler.
        /// </summary>
        public void GetLoadedSinNameReadyEvent(string a) {
            if ((this.m_GetLoadedSinNameReadyEventDelegate != null)) {
                this.m_GetLoadedSinNameReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Jac request with no arguments.
        /// </summary>
        public void GetLoadedJacNameEvent() {
            if ((this.m_GetLoadedJacNameEventDelegate != null)) {
                this.m_GetLoadedJacNameEventDelegate();
            }
        }

        /// <summary>
        /// Passes the Jac name string straight to its handler.
        /// </summary>
        public void GetLoadedJacNameReadyEvent(string a) {
            if ((this.m_GetLoadedJacNameReadyEventDelegate != null)) {
                this.m_GetLoadedJacNameReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Set request with no arguments.
        /// </summary>
        public void GetLoadedSetNameEvent() {
            if ((this.m_GetLoadedSetNameEventDelegate != null)) {
                this.m_GetLoadedSetNameEventDelegate();
            }
        }

        /// <summary>
        /// Passes the Set name string straight to its handler.
        /// </summary>
        public void GetLoadedSetNameReadyEvent(string a) {
            if ((this.m_GetLoadedSetNameReadyEventDelegate != null)) {
                this.m_GetLoadedSetNameReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Lib request with no arguments.
        /// </summary>
        public void GetLoadedLibNameEvent() {
            if ((this.m_GetLoadedLibNameEventDelegate != null)) {
                this.m_GetLoadedLibNameEventDelegate();
            }
        }

        /// <summary>
        /// Passes the Lib name string straight to its handler.
        /// </summary>
        public void GetLoadedLibNameReadyEvent(string a) {
            if ((this.m_GetLoadedLibNameReadyEventDelegate != null)) {
                this.m_GetLoadedLibNameReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Ord request with no arguments.
        /// </summary>
        public void GetLoadedOrdNameEvent() {
            if ((this.m_GetLoadedOrdNameEventDelegate != null)) {
                this.m_GetLoadedOrdNameEventDelegate();
            }
        }

        /// <summary>
        /// Passes the Ord name string straight to its handler.
        /// </summary>
        public void GetLoadedOrdNameReadyEvent(string a) {
            if ((this.m_GetLoadedOrdNameReadyEventDelegate != null)) {
                this.m_GetLoadedOrdNameReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Seq request with no arguments.
        /// </summary>
        public void GetLoadedSeqNameEvent() {
            if ((this.m_GetLoadedSeqNameEventDelegate != null)) {
                this.m_GetLoadedSeqNameEventDelegate();
            }
        }

        /// <summary>
        /// Passes the Seq name string straight to its handler.
        /// </summary>
        public void GetLoadedSeqNameReadyEvent(string a) {
            if ((this.m_GetLoadedSeqNameReadyEventDelegate != null)) {
                this.m_GetLoadedSeqNameReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Sel request with no arguments. This is the last of the GetLoaded pairs.
        /// </summary>
        public void GetLoadedSelNameEvent() {
            if ((this.m_GetLoadedSelNameEventDelegate != null)) {
                this.m_GetLoadedSelNameEventDelegate();
            }
        }

        /// <summary>
        /// Passes the Sel name string straight to its handler.
        /// </summary>
        public void GetLoadedSelNameReadyEvent(string a) {
            if ((this.m_GetLoadedSelNameReadyEventDelegate != null)) {
                this.m_GetLoadedSelNameReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Takes no arguments; the result comes back through GetPatternTypeReadyEvent.
        /// </summary>
        public void GetPatternTypeEvent() {
            if ((this.m_GetPatternTypeEventDelegate != null)) {
                this.m_GetPatternTypeEventDelegate();
            }
        }

        /// <summary>
        /// Returns its result as a PatternTypes value rather than a string, unlike the GetLoaded
        /// pairs above.
        /// </summary>
        public void GetPatternTypeReadyEvent(PatternTypes a) {
            if ((this.m_GetPatternTypeReadyEventDelegate != null)) {
                this.m_GetPatternTypeReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Has the three-argument transfer shape, but there is no matching request callback for
        /// Zip.
        /// </summary>
        public void TransferZipEvent(string a, OnlineErrors b, string c) {
            if ((this.m_TransferZipEventDelegate != null)) {
                this.m_TransferZipEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Closes a Zip transfer with only the OnlineErrors value.
        /// </summary>
        public void TransferZipReadyEvent(OnlineErrors a) {
            if ((this.m_TransferZipReadyEventDelegate != null)) {
                this.m_TransferZipReadyEventDelegate(a);
            }
        }

        /// <summary>
        /// Ylc5 request with no arguments.
        /// </summary>
        public void RequestYlc5Event() {
            if ((this.m_RequestYlc5EventDelegate != null)) {
                this.m_RequestYlc5EventDelegate();
            }
        }

        /// <summary>
        /// Forwards the three Ylc5 Ready arguments unchanged, in the same shape as the other Ready
        /// callbacks.
        /// </summary>
        public void RequestYlc5ReadyEvent(string a, OnlineErrors b, string c) {
            if ((this.m_RequestYlc5ReadyEventDelegate != null)) {
                this.m_RequestYlc5ReadyEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Forwards the raw string of an unrecognized message. If no handler is set, the string is
        /// discarded.
        /// </summary>
        public void UnknownTelegramEvent(string a) {
            if ((this.m_UnknownTelegramEventDelegate != null)) {
                this.m_UnknownTelegramEventDelegate(a);
            }
        }

        /// <summary>
        /// Shares the three-argument shape with TransferZipEvent but has its own field. Subscribing
        /// to one of them does not catch the other.
        /// </summary>
        public void TransferZipLibEvent(string a, OnlineErrors b, string c) {
            if ((this.m_TransferZipLibEventDelegate != null)) {
                this.m_TransferZipLibEventDelegate(a, b, c);
            }
        }

        /// <summary>
        /// Closes a ZipLib transfer with only the OnlineErrors value.
        /// </summary>
        public void TransferZipLibReadyEvent(OnlineErrors a) {
            if ((this.m_TransferZipLibReadyEventDelegate != null)) {
                this.m_TransferZipLibReadyEventDelegate(a);
            }
        }
        
        /// <summary>
        /// Internal, so only code in the same assembly can create instances. After construction,
        /// every interface method is a no-op until its field is assigned.
        /// </summary>
        internal _DOnlineEvents_SinkHelper() {
            // Starts the cookie at zero before any handler is attached.
            this.m_dwCookie = 0;
            // Every delegate field that follows starts as null, and each method checks for null
            // before invoking its handler.
            this.m_ConnectionStateDelegate = null;
            this.m_ErrorEventDelegate = null;
            this.m_RequestDirectCmdEventDelegate = null;
            this.m_RequestDirectCmdReadyEventDelegate = null;
            this.m_RequestPatEventDelegate = null;
            this.m_RequestPatReadyEventDelegate = null;
            this.m_TransferPatEventDelegate = null;
            this.m_TransferPatReadyEventDelegate = null;
            this.m_RequestSinEventDelegate = null;
            this.m_RequestSinReadyEventDelegate = null;
            this.m_TransferSinEventDelegate = null;
            this.m_TransferSinReadyEventDelegate = null;
            this.m_RequestJacEventDelegate = null;
            this.m_RequestJacReadyEventDelegate = null;
            this.m_TransferJacEventDelegate = null;
            this.m_TransferJacReadyEventDelegate = null;
            this.m_RequestSetEventDelegate = null;
            this.m_RequestSetReadyEventDelegate = null;
            this.m_TransferSetEventDelegate = null;
            this.m_TransferSetReadyEventDelegate = null;
            this.m_RequestLibEventDelegate = null;
            this.m_RequestLibReadyEventDelegate = null;
            this.m_TransferLibEventDelegate = null;
            this.m_TransferLibReadyEventDelegate = null;
            this.m_RequestOrdEventDelegate = null;
            this.m_RequestOrdReadyEventDelegate = null;
            this.m_TransferOrdEventDelegate = null;
            this.m_TransferOrdReadyEventDelegate = null;
            this.m_RequestSeqEventDelegate = null;
            this.m_RequestSeqReadyEventDelegate = null;
            this.m_TransferSeqEventDelegate = null;
            this.m_TransferSeqReadyEventDelegate = null;
            this.m_RequestSelEventDelegate = null;
            this.m_RequestSelReadyEventDelegate = null;
            this.m_TransferSelEventDelegate = null;
            this.m_TransferSelReadyEventDelegate = null;
            this.m_TransferBinEventDelegate = null;
            this.m_TransferBinReadyEventDelegate = null;
            this.m_TransferJalEventDelegate = null;
            this.m_TransferJalReadyEventDelegate = null;
            this.m_TransferPatProgressEventDelegate = null;
            this.m_GetLoadedPatNameEventDelegate = null;
            this.m_GetLoadedPatNameReadyEventDelegate = null;
            this.m_GetLoadedSinNameEventDelegate = null;
            this.m_GetLoadedSinNameReadyEventDelegate = null;
            this.m_GetLoadedJacNameEventDelegate = null;
            this.m_GetLoadedJacNameReadyEventDelegate = null;
            this.m_GetLoadedSetNameEventDelegate = null;
            this.m_GetLoadedSetNameReadyEventDelegate = null;
            this.m_GetLoadedLibNameEventDelegate = null;
            this.m_GetLoadedLibNameReadyEventDelegate = null;
            this.m_GetLoadedOrdNameEventDelegate = null;
            this.m_GetLoadedOrdNameReadyEventDelegate = null;
            this.m_GetLoadedSeqNameEventDelegate = null;
            this.m_GetLoadedSeqNameReadyEventDelegate = null;
            this.m_GetLoadedSelNameEventDelegate = null;
            this.m_GetLoadedSelNameReadyEventDelegate = null;
            this.m_GetPatternTypeEventDelegate = null;
            this.m_GetPatternTypeReadyEventDelegate = null;
            this.m_TransferZipEventDelegate = null;
            this.m_TransferZipReadyEventDelegate = null;
            this.m_RequestYlc5EventDelegate = null;
            this.m_RequestYlc5ReadyEventDelegate = null;
            this.m_UnknownTelegramEventDelegate = null;
            this.m_TransferZipLibEventDelegate = null;
            this.m_TransferZipLibReadyEventDelegate = null;
        }
    }
}
