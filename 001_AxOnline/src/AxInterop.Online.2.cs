/*
 * Receives callbacks from a COM component through the Online._DOnlineEvents interface and turns
 * each one into an event raise on an AxOnlineCtrl. Each callback method packs its arguments into a
 * matching event-args object, or a new EventArgs when the callback carries no data. It then hands
 * that object to the parent's RaiseOn method of the same name, passing the parent itself as
 * sender. The only state is the parent reference fixed at construction, so an instance belongs to
 * one control. No callback returns data or inspects its arguments; any filtering or handling
 * happens in the parent's raise methods and the handlers behind them.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Microsoft.Win32;
using AxHost = System.Windows.Forms.AxHost;

namespace AxOnline
{
	#region Event Multicaster
	/// <summary>
	/// ClassInterfaceType.None stops COM interop from generating a class interface, so COM reaches
	/// this object only through the interfaces it implements, here the _DOnlineEvents callback
	/// interface.
	/// </summary>
	[
		ClassInterface(ClassInterfaceType.None),
	]
	public class AxOnlineCtrlEventMulticaster : Online._DOnlineEvents
	{
		/// <summary>
		/// The control whose events are raised; set once by the constructor and used by every
		/// callback as both call target and sender.
		/// </summary>
		private AxOnlineCtrl parent;
		/// <summary>
		/// The parent is stored as given, with no check; every callback dereferences it, so it must
		/// be non-null before any callback arrives.
		/// </summary>
		public AxOnlineCtrlEventMulticaster(AxOnlineCtrl parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// Virtual, like every callback here, so a subclass can override one to intercept or change
		/// a notification before, or instead of, forwarding it.
		/// </summary>
		public virtual void ConnectionState(Online.ConnectionStates eState, int lParam1,  string sTR_Param2)
		{
			// Example: a call with (someState, 5, "x") yields an args object holding those three
			// values. Handlers then see sender == parent, not this multicaster, so code that casts
			// sender gets the AxOnlineCtrl.
			_DOnlineEvents_ConnectionStateEvent e = new _DOnlineEvents_ConnectionStateEvent(eState, lParam1, sTR_Param2);
			parent.RaiseOnConnectionState(parent, e);
		}
		/// <summary>
		/// Single-value callbacks follow the same shape: wrap, then forward. The call is
		/// synchronous, so this method returns only after the parent's raise method returns.
		/// </summary>
		public virtual void ErrorEvent(Online.ErrorCodes eErrorCode)
		{
			_DOnlineEvents_ErrorEventEvent e = new _DOnlineEvents_ErrorEventEvent(eErrorCode);
			parent.RaiseOnErrorEvent(parent, e);
		}
		/// <summary>
		/// The command string is passed through unchanged; no trimming, parsing or validation
		/// happens here.
		/// </summary>
		public virtual void RequestDirectCmdEvent(string sTR_DirectCommand)
		{
			_DOnlineEvents_RequestDirectCmdEventEvent e = new _DOnlineEvents_RequestDirectCmdEventEvent(sTR_DirectCommand);
			parent.RaiseOnRequestDirectCmdEvent(parent, e);
		}
		/// <summary>
		/// The OnlineErrors value and the file path reach the handler exactly as the component
		/// supplied them, including a null or empty path.
		/// </summary>
		public virtual void RequestDirectCmdReadyEvent(Online.OnlineErrors eError,  string sTR_TransferFile)
		{
			_DOnlineEvents_RequestDirectCmdReadyEventEvent e = new _DOnlineEvents_RequestDirectCmdReadyEventEvent(eError, sTR_TransferFile);
			parent.RaiseOnRequestDirectCmdReadyEvent(parent, e);
		}
		/// <summary>
		/// Callbacks without parameters allocate a new EventArgs on each call rather than reusing
		/// EventArgs.Empty, so each raise gets a distinct instance.
		/// </summary>
		public virtual void RequestPatEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnRequestPatEvent(parent, e);
		}
		/// <summary>
		/// Takes five values, the largest payload in the class. The args constructor must receive
		/// them in the callback's own order, since swapping two of the string paths would compile
		/// without error and silently misroute them.
		/// </summary>
		public virtual void RequestPatReadyEvent(string sTR_PatternName, Online.OnlineErrors ecOnlineError,  string sTR_SinFilePath,  string sTR_JacFilePath,  string sTR_SetFilePath)
		{
			_DOnlineEvents_RequestPatReadyEventEvent e = new _DOnlineEvents_RequestPatReadyEventEvent(sTR_PatternName, ecOnlineError, sTR_SinFilePath, sTR_JacFilePath, sTR_SetFilePath);
			parent.RaiseOnRequestPatReadyEvent(parent, e);
		}
		/// <summary>
		/// Same five-value shape as RequestPatReadyEvent but forwarded to a different raise method,
		/// so handlers tell the two notifications apart only by which event they subscribed to.
		/// </summary>
		public virtual void TransferPatEvent(string sTR_PatternName, Online.OnlineErrors ecOnlineError,  string sTR_SinFilePath,  string sTR_JacFilePath,  string sTR_SetFilePath)
		{
			_DOnlineEvents_TransferPatEventEvent e = new _DOnlineEvents_TransferPatEventEvent(sTR_PatternName, ecOnlineError, sTR_SinFilePath, sTR_JacFilePath, sTR_SetFilePath);
			parent.RaiseOnTransferPatEvent(parent, e);
		}
		/// <summary>
		/// Reports only the error code; no name or file accompanies this completion callback.
		/// </summary>
		public virtual void TransferPatReadyEvent(Online.OnlineErrors ecOnlineError)
		{
			_DOnlineEvents_TransferPatReadyEventEvent e = new _DOnlineEvents_TransferPatReadyEventEvent(ecOnlineError);
			parent.RaiseOnTransferPatReadyEvent(parent, e);
		}
		/// <summary>
		/// The Sin, Jac, Set, Lib, Ord, Seq and Sel groups each repeat one pattern of four
		/// callbacks: a no-argument Request, a RequestReady with title, error and file, a Transfer
		/// with the same three values, and a TransferReady with just the error.
		/// </summary>
		public virtual void RequestSinEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnRequestSinEvent(parent, e);
		}
		/// <summary>
		/// When adding a callback for another group, the args constructor order must mirror the
		/// parameter order shown here: title, error, file.
		/// </summary>
		public virtual void RequestSinReadyEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_RequestSinReadyEventEvent e = new _DOnlineEvents_RequestSinReadyEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnRequestSinReadyEvent(parent, e);
		}
		public virtual void TransferSinEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_TransferSinEventEvent e = new _DOnlineEvents_TransferSinEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnTransferSinEvent(parent, e);
		}
		public virtual void TransferSinReadyEvent(Online.OnlineErrors ecOnlineError)
		{
			_DOnlineEvents_TransferSinReadyEventEvent e = new _DOnlineEvents_TransferSinReadyEventEvent(ecOnlineError);
			parent.RaiseOnTransferSinReadyEvent(parent, e);
		}
		public virtual void RequestJacEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnRequestJacEvent(parent, e);
		}
		public virtual void RequestJacReadyEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_RequestJacReadyEventEvent e = new _DOnlineEvents_RequestJacReadyEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnRequestJacReadyEvent(parent, e);
		}
		public virtual void TransferJacEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_TransferJacEventEvent e = new _DOnlineEvents_TransferJacEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnTransferJacEvent(parent, e);
		}
		public virtual void TransferJacReadyEvent(Online.OnlineErrors ecOnlineError)
		{
			_DOnlineEvents_TransferJacReadyEventEvent e = new _DOnlineEvents_TransferJacReadyEventEvent(ecOnlineError);
			parent.RaiseOnTransferJacReadyEvent(parent, e);
		}
		public virtual void RequestSetEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnRequestSetEvent(parent, e);
		}
		public virtual void RequestSetReadyEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_RequestSetReadyEventEvent e = new _DOnlineEvents_RequestSetReadyEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnRequestSetReadyEvent(parent, e);
		}
		public virtual void TransferSetEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_TransferSetEventEvent e = new _DOnlineEvents_TransferSetEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnTransferSetEvent(parent, e);
		}
		public virtual void TransferSetReadyEvent(Online.OnlineErrors ecOnlineError)
		{
			_DOnlineEvents_TransferSetReadyEventEvent e = new _DOnlineEvents_TransferSetReadyEventEvent(ecOnlineError);
			parent.RaiseOnTransferSetReadyEvent(parent, e);
		}
		public virtual void RequestLibEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnRequestLibEvent(parent, e);
		}
		public virtual void RequestLibReadyEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_RequestLibReadyEventEvent e = new _DOnlineEvents_RequestLibReadyEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnRequestLibReadyEvent(parent, e);
		}
		public virtual void TransferLibEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_TransferLibEventEvent e = new _DOnlineEvents_TransferLibEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnTransferLibEvent(parent, e);
		}
		public virtual void TransferLibReadyEvent(Online.OnlineErrors ecOnlineError)
		{
			_DOnlineEvents_TransferLibReadyEventEvent e = new _DOnlineEvents_TransferLibReadyEventEvent(ecOnlineError);
			parent.RaiseOnTransferLibReadyEvent(parent, e);
		}
		public virtual void RequestOrdEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnRequestOrdEvent(parent, e);
		}
		public virtual void RequestOrdReadyEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_RequestOrdReadyEventEvent e = new _DOnlineEvents_RequestOrdReadyEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnRequestOrdReadyEvent(parent, e);
		}
		public virtual void TransferOrdEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_TransferOrdEventEvent e = new _DOnlineEvents_TransferOrdEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnTransferOrdEvent(parent, e);
		}
		public virtual void TransferOrdReadyEvent(Online.OnlineErrors ecOnlineError)
		{
			_DOnlineEvents_TransferOrdReadyEventEvent e = new _DOnlineEvents_TransferOrdReadyEventEvent(ecOnlineError);
			parent.RaiseOnTransferOrdReadyEvent(parent, e);
		}
		public virtual void RequestSeqEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnRequestSeqEvent(parent, e);
		}
		public virtual void RequestSeqReadyEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_RequestSeqReadyEventEvent e = new _DOnlineEvents_RequestSeqReadyEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnRequestSeqReadyEvent(parent, e);
		}
		public virtual void TransferSeqEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_TransferSeqEventEvent e = new _DOnlineEvents_TransferSeqEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnTransferSeqEvent(parent, e);
		}
		public virtual void TransferSeqReadyEvent(Online.OnlineErrors ecOnlineError)
		{
			_DOnlineEvents_TransferSeqReadyEventEvent e = new _DOnlineEvents_TransferSeqReadyEventEvent(ecOnlineError);
			parent.RaiseOnTransferSeqReadyEvent(parent, e);
		}
		public virtual void RequestSelEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnRequestSelEvent(parent, e);
		}
		public virtual void RequestSelReadyEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_RequestSelReadyEventEvent e = new _DOnlineEvents_RequestSelReadyEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnRequestSelReadyEvent(parent, e);
		}
		public virtual void TransferSelEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_TransferSelEventEvent e = new _DOnlineEvents_TransferSelEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnTransferSelEvent(parent, e);
		}
		public virtual void TransferSelReadyEvent(Online.OnlineErrors ecOnlineError)
		{
			_DOnlineEvents_TransferSelReadyEventEvent e = new _DOnlineEvents_TransferSelReadyEventEvent(ecOnlineError);
			parent.RaiseOnTransferSelReadyEvent(parent, e);
		}
		/// <summary>
		/// Unlike the other Transfer callbacks, this one carries a BinaryOperations value instead
		/// of a title, error and file.
		/// </summary>
		public virtual void TransferBinEvent(Online.BinaryOperations ecOperation)
		{
			_DOnlineEvents_TransferBinEventEvent e = new _DOnlineEvents_TransferBinEventEvent(ecOperation);
			parent.RaiseOnTransferBinEvent(parent, e);
		}
		public virtual void TransferBinReadyEvent(Online.OnlineErrors ecOnlineError)
		{
			_DOnlineEvents_TransferBinReadyEventEvent e = new _DOnlineEvents_TransferBinReadyEventEvent(ecOnlineError);
			parent.RaiseOnTransferBinReadyEvent(parent, e);
		}
		/// <summary>
		/// Carries an error and a file but no title, unlike the grouped Transfer callbacks.
		/// </summary>
		public virtual void TransferJalEvent(Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_TransferJalEventEvent e = new _DOnlineEvents_TransferJalEventEvent(ecOnlineError, sTR_TransferFile);
			parent.RaiseOnTransferJalEvent(parent, e);
		}
		public virtual void TransferJalReadyEvent(Online.OnlineErrors ecOnlineError)
		{
			_DOnlineEvents_TransferJalReadyEventEvent e = new _DOnlineEvents_TransferJalReadyEventEvent(ecOnlineError);
			parent.RaiseOnTransferJalReadyEvent(parent, e);
		}
		/// <summary>
		/// Forwarded on every call without coalescing or throttling, so a handler receives each
		/// ProgressStates value the component sends.
		/// </summary>
		public virtual void TransferPatProgressEvent(Online.ProgressStates ecProgressState)
		{
			_DOnlineEvents_TransferPatProgressEventEvent e = new _DOnlineEvents_TransferPatProgressEventEvent(ecProgressState);
			parent.RaiseOnTransferPatProgressEvent(parent, e);
		}
		/// <summary>
		/// The GetLoaded...Name callbacks pair a no-argument notice with a Ready callback carrying
		/// one name string, for Pat, Sin, Jac, Set, Lib, Ord, Seq and Sel.
		/// </summary>
		public virtual void GetLoadedPatNameEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnGetLoadedPatNameEvent(parent, e);
		}
		/// <summary>
		/// The name string is forwarded as received; an empty or null name is not mapped to any
		/// default here.
		/// </summary>
		public virtual void GetLoadedPatNameReadyEvent(string sTR_Name)
		{
			_DOnlineEvents_GetLoadedPatNameReadyEventEvent e = new _DOnlineEvents_GetLoadedPatNameReadyEventEvent(sTR_Name);
			parent.RaiseOnGetLoadedPatNameReadyEvent(parent, e);
		}
		public virtual void GetLoadedSinNameEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnGetLoadedSinNameEvent(parent, e);
		}
		public virtual void GetLoadedSinNameReadyEvent(string sTR_Name)
		{
			_DOnlineEvents_GetLoadedSinNameReadyEventEvent e = new _DOnlineEvents_GetLoadedSinNameReadyEventEvent(sTR_Name);
			parent.RaiseOnGetLoadedSinNameReadyEvent(parent, e);
		}
		public virtual void GetLoadedJacNameEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnGetLoadedJacNameEvent(parent, e);
		}
		public virtual void GetLoadedJacNameReadyEvent(string sTR_Name)
		{
			_DOnlineEvents_GetLoadedJacNameReadyEventEvent e = new _DOnlineEvents_GetLoadedJacNameReadyEventEvent(sTR_Name);
			parent.RaiseOnGetLoadedJacNameReadyEvent(parent, e);
		}
		public virtual void GetLoadedSetNameEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnGetLoadedSetNameEvent(parent, e);
		}
		public virtual void GetLoadedSetNameReadyEvent(string sTR_Name)
		{
			_DOnlineEvents_GetLoadedSetNameReadyEventEvent e = new _DOnlineEvents_GetLoadedSetNameReadyEventEvent(sTR_Name);
			parent.RaiseOnGetLoadedSetNameReadyEvent(parent, e);
		}
		public virtual void GetLoadedLibNameEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnGetLoadedLibNameEvent(parent, e);
		}
		public virtual void GetLoadedLibNameReadyEvent(string sTR_Name)
		{
			_DOnlineEvents_GetLoadedLibNameReadyEventEvent e = new _DOnlineEvents_GetLoadedLibNameReadyEventEvent(sTR_Name);
			parent.RaiseOnGetLoadedLibNameReadyEvent(parent, e);
		}
		public virtual void GetLoadedOrdNameEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnGetLoadedOrdNameEvent(parent, e);
		}
		public virtual void GetLoadedOrdNameReadyEvent(string sTR_Name)
		{
			_DOnlineEvents_GetLoadedOrdNameReadyEventEvent e = new _DOnlineEvents_GetLoadedOrdNameReadyEventEvent(sTR_Name);
			parent.RaiseOnGetLoadedOrdNameReadyEvent(parent, e);
		}
		public virtual void GetLoadedSeqNameEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnGetLoadedSeqNameEvent(parent, e);
		}
		public virtual void GetLoadedSeqNameReadyEvent(string sTR_Name)
		{
			_DOnlineEvents_GetLoadedSeqNameReadyEventEvent e = new _DOnlineEvents_GetLoadedSeqNameReadyEventEvent(sTR_Name);
			parent.RaiseOnGetLoadedSeqNameReadyEvent(parent, e);
		}
		public virtual void GetLoadedSelNameEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnGetLoadedSelNameEvent(parent, e);
		}
		public virtual void GetLoadedSelNameReadyEvent(string sTR_Name)
		{
			_DOnlineEvents_GetLoadedSelNameReadyEventEvent e = new _DOnlineEvents_GetLoadedSelNameReadyEventEvent(sTR_Name);
			parent.RaiseOnGetLoadedSelNameReadyEvent(parent, e);
		}
		/// <summary>
		/// GetPatternType uses the same notice-and-Ready pairing, but its Ready callback carries a
		/// PatternTypes value instead of a string.
		/// </summary>
		public virtual void GetPatternTypeEvent()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnGetPatternTypeEvent(parent, e);
		}
		public virtual void GetPatternTypeReadyEvent(Online.PatternTypes ecPatternType)
		{
			_DOnlineEvents_GetPatternTypeReadyEventEvent e = new _DOnlineEvents_GetPatternTypeReadyEventEvent(ecPatternType);
			parent.RaiseOnGetPatternTypeReadyEvent(parent, e);
		}
		/// <summary>
		/// Zip transfer takes a name parameter where the grouped callbacks take a title, and the
		/// args type receives it in first position all the same.
		/// </summary>
		public virtual void TransferZipEvent(string sTR_Name, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_TransferZipEventEvent e = new _DOnlineEvents_TransferZipEventEvent(sTR_Name, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnTransferZipEvent(parent, e);
		}
		public virtual void TransferZipReadyEvent(Online.OnlineErrors ecOnlineError)
		{
			_DOnlineEvents_TransferZipReadyEventEvent e = new _DOnlineEvents_TransferZipReadyEventEvent(ecOnlineError);
			parent.RaiseOnTransferZipReadyEvent(parent, e);
		}
		/// <summary>
		/// Ylc5 has only the request half of the four-callback pattern: a notice and a Ready with
		/// title, error and file, with no Transfer pair.
		/// </summary>
		public virtual void RequestYlc5Event()
		{
			EventArgs e = new EventArgs();
			parent.RaiseOnRequestYlc5Event(parent, e);
		}
		public virtual void RequestYlc5ReadyEvent(string sTR_Title, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_RequestYlc5ReadyEventEvent e = new _DOnlineEvents_RequestYlc5ReadyEventEvent(sTR_Title, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnRequestYlc5ReadyEvent(parent, e);
		}
		/// <summary>
		/// Forwards the single string this callback receives; what to do with it is left entirely
		/// to the handler.
		/// </summary>
		public virtual void UnknownTelegramEvent(string sTR_UnknownTelegramName)
		{
			_DOnlineEvents_UnknownTelegramEventEvent e = new _DOnlineEvents_UnknownTelegramEventEvent(sTR_UnknownTelegramName);
			parent.RaiseOnUnknownTelegramEvent(parent, e);
		}
		/// <summary>
		/// ZipLib mirrors the Zip pair exactly, with its own args types and raise methods.
		/// </summary>
		public virtual void TransferZipLibEvent(string sTR_Name, Online.OnlineErrors ecOnlineError,  string sTR_TransferFile)
		{
			_DOnlineEvents_TransferZipLibEventEvent e = new _DOnlineEvents_TransferZipLibEventEvent(sTR_Name, ecOnlineError, sTR_TransferFile);
			parent.RaiseOnTransferZipLibEvent(parent, e);
		}
		/// <summary>
		/// Because the class implements the interface directly, any method added to _DOnlineEvents
		/// must also be implemented here, with its own args type and parent raise method, before
		/// the assembly compiles.
		/// </summary>
		public virtual void TransferZipLibReadyEvent(Online.OnlineErrors ecOnlineError)
		{
			_DOnlineEvents_TransferZipLibReadyEventEvent e = new _DOnlineEvents_TransferZipLibReadyEventEvent(ecOnlineError);
			parent.RaiseOnTransferZipLibReadyEvent(parent, e);
		}
	}
	#endregion
}
