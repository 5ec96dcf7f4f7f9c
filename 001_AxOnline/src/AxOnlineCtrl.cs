/*
 * Hosts a COM ActiveX control inside Windows Forms through AxHost and exposes its properties,
 * methods and events to .NET callers. AxHost creates the COM object from the class id given to the
 * base constructor. AttachInterfaces casts that object to Online._DOnlineCtrl and stores it in
 * ocx. Every property and method here forwards to ocx after checking that it is set, and throws
 * AxHost.InvalidActiveXStateException when it is not. CreateSink connects an
 * AxOnlineCtrlEventMulticaster to the object's _DOnlineEvents connection point, so incoming COM
 * events reach the internal RaiseOn methods, which pass them to the matching public events;
 * DetachSink undoes that connection through the stored cookie, and CreateSink can only connect
 * once AttachInterfaces has set ocx, because it hands ocx to the cookie.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Online;

namespace AxOnline
{
	/// <summary>
	/// The class id in this attribute and the string passed to the base constructor must stay
	/// identical, since both identify the single COM class this wrapper hosts.
	/// </summary>
	[System.Windows.Forms.AxHost.ClsidAttribute("{a46dde9d-b9f2-472c-b036-53c51ba1d421}")]
	[DefaultEvent("ConnectionState")]
	[DesignTimeVisible(true)] 

	
	public class AxOnlineCtrl : System.Windows.Forms.AxHost
	{
		/// <summary>
		/// Typed reference to the hosted COM object. It stays null until AttachInterfaces succeeds,
		/// and because that method discards any exception, a failed cast also leaves it null. Every
		/// wrapper below tests it first, so calling any of them before the COM object exists throws
		/// InvalidActiveXStateException rather than a NullReferenceException.
		/// </summary>
		private Online._DOnlineCtrl ocx = null;
		/// <summary>
		/// Receives the COM events and routes them back to this control's RaiseOn methods. It is
		/// created in CreateSink and held here, so the sink object the connection point calls into
		/// stays referenced for as long as this control is.
		/// </summary>
		private AxOnlineCtrlEventMulticaster eventMulticaster = null;
		/// <summary>
		/// Connection handle returned when the multicaster is advised on the COM object's event
		/// interface; DetachSink uses it to disconnect. It remains null if CreateSink has not run
		/// yet or if the cookie constructor threw there.
		/// </summary>
		private AxHost.ConnectionPointCookie cookie = null;

		// Constructor
		public AxOnlineCtrl() : base("a46dde9d-b9f2-472c-b036-53c51ba1d421")
		{
			// Registers AboutBox with AxHost, so the host's About command goes through the same
			// null check as every other call before it reaches the COM object.
			SetAboutBoxDelegate(new AboutBoxDelegate(this.AboutBox));
		}

		/////////////////////////////////////////////////////////////////
		/// 
		/// UI properties
		///		mapped to ocx properties
		/// 

		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		[
		DispId(-501)
		]
		[
		ComAliasName("System.UInt32"),
		Browsable(true)
		]
		public override Color BackColor
		{
			// Reads the colour from the COM object only when the object is attached and AxHost's
			// PropsValid reports that property access is allowed; otherwise it returns the value
			// cached in the base Control. The COM side holds an OLE colour packed in an unsigned
			// integer (hence the ComAliasName), which GetColorFromOleColor turns into a Color.
			// DispId -501 is the standard OLE dispatch id for the back colour.
			get
			{
				if( ocx != null && PropsValid() )
					return GetColorFromOleColor( ocx.BackColor );
				else
					return base.BackColor;
			}
			set
			{
				// Stores the colour in the base Control first, so the value is kept even while no
				// COM object exists and the getter's fallback returns what was last set.
				base.BackColor = value;
				// Unlike the getter, this checks only that ocx is set and not PropsValid; the
				// Color is converted back into an OLE colour value before it is assigned.
				if (ocx != null)
					ocx.BackColor = GetOleColorFromColor ( value );
			}
		}

		/// <summary>
		/// Passed straight to and from the COM object as a short with no range check; DispId -504
		/// is the standard OLE dispatch id for a border style. Hidden serialization keeps the
		/// designer from writing this value into generated code.
		/// </summary>
		[
		DispId(-504)
		]
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public virtual short BorderStyle
		{
			get
			{
				// Throws rather than returning a default, so reading the value before the COM
				// object exists fails immediately; the exception names the property and marks the
				// access as a get.
				if( ocx == null )
					throw new
						AxHost.InvalidActiveXStateException("BorderStyle", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.BorderStyle;
			}
			set
			{
				// Same guard on the set path, reported as PropertySet. No value is cached locally,
				// so a value assigned before the COM object exists is not kept for later.
				if( ocx == null )
					throw new
						AxHost.InvalidActiveXStateException("BorderStyle", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.BorderStyle = value;
			}
		}

		/// <summary>
		/// Plain int pass-through to the COM property, with the same null guard on both accessors.
		/// This wrapper gives no meaning to particular values and forwards any int, zero and
		/// negatives included, unchanged.
		/// </summary>
		[
		DispId(3)
		]
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public virtual int EnableServer
		{
			get
			{
				if( ocx == null )
					throw new
						AxHost.InvalidActiveXStateException("EnableServer", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.EnableServer;
			}
			set
			{
				if( ocx == null )
					throw new
						AxHost.InvalidActiveXStateException("EnableServer", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.EnableServer = value;
			}
		}

		/// <summary>
		/// Int pass-through like EnableServer. Open below also takes a server online id, but this
		/// wrapper does not copy that argument into this property or the reverse.
		/// </summary>
		[
		DispId(4)
		]
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public virtual int OnlineID
		{
			get
			{
				if( ocx == null )
					throw new
						AxHost.InvalidActiveXStateException("OnlineID", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.OnlineID;
			}
			set
			{
				if( ocx == null )
					throw new
						AxHost.InvalidActiveXStateException("OnlineID", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.OnlineID = value;
			}
		}

		/////////////////////////////////////////////////////////////////
		/// 
		/// Events
		/// 

		public event _DOnlineEvents_ConnectionStateEventHandler ConnectionState;
		/// <summary>
		/// Each event here is raised only by its RaiseOn method further down, which the multicaster
		/// calls when the COM object fires the matching _DOnlineEvents member. When an event has no
		/// subscribers, the COM notification is received and dropped.
		/// </summary>
		public event _DOnlineEvents_ErrorEventEventHandler ErrorEvent;
		public event _DOnlineEvents_RequestDirectCmdEventEventHandler RequestDirectCmdEvent;
		public event _DOnlineEvents_RequestDirectCmdReadyEventEventHandler RequestDirectCmdReadyEvent;
		/// <summary>
		/// Events declared with System.EventHandler correspond to COM events whose RaiseOn methods
		/// take a plain EventArgs. The others use handler and argument types taken from the Online
		/// interop assembly.
		/// </summary>
		public event System.EventHandler RequestPatEvent;
		public event _DOnlineEvents_RequestPatReadyEventEventHandler RequestPatReadyEvent;
		public event _DOnlineEvents_TransferPatEventEventHandler TransferPatEvent;
		public event _DOnlineEvents_TransferPatReadyEventEventHandler TransferPatReadyEvent;
		public event System.EventHandler RequestSinEvent;
		public event _DOnlineEvents_RequestSinReadyEventEventHandler RequestSinReadyEvent;
		public event _DOnlineEvents_TransferSinEventEventHandler TransferSinEvent;
		public event _DOnlineEvents_TransferSinReadyEventEventHandler TransferSinReadyEvent;
		public event System.EventHandler RequestJacEvent;
		public event _DOnlineEvents_RequestJacReadyEventEventHandler RequestJacReadyEvent;
		public event _DOnlineEvents_TransferJacEventEventHandler TransferJacEvent;
		public event _DOnlineEvents_TransferJacReadyEventEventHandler TransferJacReadyEvent;
		public event System.EventHandler RequestSetEvent;
		public event _DOnlineEvents_RequestSetReadyEventEventHandler RequestSetReadyEvent;
		public event _DOnlineEvents_TransferSetEventEventHandler TransferSetEvent;
		public event _DOnlineEvents_TransferSetReadyEventEventHandler TransferSetReadyEvent;
		public event System.EventHandler RequestLibEvent;
		public event _DOnlineEvents_RequestLibReadyEventEventHandler RequestLibReadyEvent;
		public event _DOnlineEvents_TransferLibEventEventHandler TransferLibEvent;
		public event _DOnlineEvents_TransferLibReadyEventEventHandler TransferLibReadyEvent;
		public event System.EventHandler RequestOrdEvent;
		public event _DOnlineEvents_RequestOrdReadyEventEventHandler RequestOrdReadyEvent;
		public event _DOnlineEvents_TransferOrdEventEventHandler TransferOrdEvent;
		public event _DOnlineEvents_TransferOrdReadyEventEventHandler TransferOrdReadyEvent;
		public event System.EventHandler RequestSeqEvent;
		public event _DOnlineEvents_RequestSeqReadyEventEventHandler RequestSeqReadyEvent;
		public event _DOnlineEvents_TransferSeqEventEventHandler TransferSeqEvent;
		public event _DOnlineEvents_TransferSeqReadyEventEventHandler TransferSeqReadyEvent;
		public event System.EventHandler RequestSelEvent;
		public event _DOnlineEvents_RequestSelReadyEventEventHandler RequestSelReadyEvent;
		public event _DOnlineEvents_TransferSelEventEventHandler TransferSelEvent;
		public event _DOnlineEvents_TransferSelReadyEventEventHandler TransferSelReadyEvent;
		public event _DOnlineEvents_TransferBinEventEventHandler TransferBinEvent;
		public event _DOnlineEvents_TransferBinReadyEventEventHandler TransferBinReadyEvent;
		public event _DOnlineEvents_TransferJalEventEventHandler TransferJalEvent;
		public event _DOnlineEvents_TransferJalReadyEventEventHandler TransferJalReadyEvent;
		/// <summary>
		/// Unlike most transfer events here, this one has no Ready counterpart; it is passed on
		/// through RaiseOnTransferPatProgressEvent each time the multicaster reports it.
		/// </summary>
		public event _DOnlineEvents_TransferPatProgressEventEventHandler TransferPatProgressEvent;
		public event System.EventHandler GetLoadedPatNameEvent;
		public event _DOnlineEvents_GetLoadedPatNameReadyEventEventHandler GetLoadedPatNameReadyEvent;
		public event System.EventHandler GetLoadedSinNameEvent;
		public event _DOnlineEvents_GetLoadedSinNameReadyEventEventHandler GetLoadedSinNameReadyEvent;
		public event System.EventHandler GetLoadedJacNameEvent;
		public event _DOnlineEvents_GetLoadedJacNameReadyEventEventHandler GetLoadedJacNameReadyEvent;
		public event System.EventHandler GetLoadedSetNameEvent;
		public event _DOnlineEvents_GetLoadedSetNameReadyEventEventHandler GetLoadedSetNameReadyEvent;
		public event System.EventHandler GetLoadedLibNameEvent;
		public event _DOnlineEvents_GetLoadedLibNameReadyEventEventHandler GetLoadedLibNameReadyEvent;
		public event System.EventHandler GetLoadedOrdNameEvent;
		public event _DOnlineEvents_GetLoadedOrdNameReadyEventEventHandler GetLoadedOrdNameReadyEvent;
		public event System.EventHandler GetLoadedSeqNameEvent;
		public event _DOnlineEvents_GetLoadedSeqNameReadyEventEventHandler GetLoadedSeqNameReadyEvent;
		public event System.EventHandler GetLoadedSelNameEvent;
		public event _DOnlineEvents_GetLoadedSelNameReadyEventEventHandler GetLoadedSelNameReadyEvent;
		public event System.EventHandler GetPatternTypeEvent;
		public event _DOnlineEvents_GetPatternTypeReadyEventEventHandler GetPatternTypeReadyEvent;
		public event _DOnlineEvents_TransferZipEventEventHandler TransferZipEvent;
		public event _DOnlineEvents_TransferZipReadyEventEventHandler TransferZipReadyEvent;
		public event System.EventHandler RequestYlc5Event;
		public event _DOnlineEvents_RequestYlc5ReadyEventEventHandler RequestYlc5ReadyEvent;
		public event _DOnlineEvents_UnknownTelegramEventEventHandler UnknownTelegramEvent;
		public event _DOnlineEvents_TransferZipLibEventEventHandler TransferZipLibEvent;
		public event _DOnlineEvents_TransferZipLibReadyEventEventHandler TransferZipLibReadyEvent;

		/////////////////////////////////////////////////////////////////
		/// 
		/// ocx methods
		///

		public virtual void AboutBox()
		{
			// Also reached through the delegate registered in the constructor; before the COM
			// object exists it throws instead of showing anything.
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
			ocx.AboutBox();
		}
		
		/// <summary>
		/// Forwards the target string and server id unchanged and returns the COM method's int
		/// result as is. This wrapper does not interpret that value, and a null target reaches the
		/// COM call without any check here.
		/// </summary>
		public virtual int Open(string sTR_Target, int lServerOnlineId)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("Open", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.Open(sTR_Target, lServerOnlineId) ;
			return retVal;
		}
		
		/// <summary>
		/// Has no return value, so the only failures seen here are the missing-object exception and
		/// any exception thrown by the COM call itself.
		/// </summary>
		public virtual void Close()
		{
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("Close", AxHost.ActiveXInvokeKind.MethodInvoke);
			ocx.Close();
		}
		
		/// <summary>
		/// Returns the COM int unchanged instead of converting it to bool, so callers have to
		/// compare the value themselves.
		/// </summary>
		public virtual int IsConnected()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("IsConnected", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.IsConnected() ;
			return retVal;
		}
		
		/// <summary>
		/// From here on the methods follow one template: guard ocx, call the COM method with the
		/// same arguments in the same order, and return its int. None of them keeps state in this
		/// class, so this wrapper places no order on a call and its Ready or Failed partner.
		/// </summary>
		public virtual int RequestDirectCmd(string sTR_DirectCommand)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestDirectCmd", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestDirectCmd(sTR_DirectCommand) ;
			return retVal;
		}
		
		/// <summary>
		/// The path string is forwarded as given; it is neither checked for existence nor
		/// normalised here.
		/// </summary>
		public virtual int RequestDirectCmdReady(string sTR_FilePath)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestDirectCmdReady", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestDirectCmdReady(sTR_FilePath) ;
			return retVal;
		}
		
		/// <summary>
		/// Sends no arguments and returns only the int the COM call gives back; it does not wait
		/// for, or collect, any of the Pat events declared above.
		/// </summary>
		public virtual int RequestPat()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestPat", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestPat() ;
			return retVal;
		}
		
		/// <summary>
		/// The error is an Online.OnlineErrors enum passed by value. A C# enum accepts any integer
		/// of its underlying type through a cast, so an undefined value is forwarded without a
		/// check here.
		/// </summary>
		public virtual int RequestPatFailed(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestPatFailed", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestPatFailed(ecOnlineError) ;
			return retVal;
		}
		
		/// <summary>
		/// Takes four strings, a pattern name and then three file paths, in this order. Swapping
		/// two paths still compiles, since all four are strings, so the caller has to keep the
		/// order right.
		/// </summary>
		public virtual int TransferPat(string sTR_PatternName, string sTR_SinFilePath, string sTR_JacFilePath, string sTR_SetFilePath)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferPat", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferPat(sTR_PatternName, sTR_SinFilePath, sTR_JacFilePath, sTR_SetFilePath) ;
			return retVal;
		}
		
		public virtual int TransferPatReady(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferPatReady", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferPatReady(ecOnlineError) ;
			return retVal;
		}
		
		/// <summary>
		/// Same shape as RequestPat: no arguments, and the COM int result is returned without
		/// interpretation.
		/// </summary>
		public virtual int RequestSin()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestSin", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestSin() ;
			return retVal;
		}
		
		public virtual int RequestSinFailed(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestSinFailed", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestSinFailed(ecOnlineError) ;
			return retVal;
		}
		
		/// <summary>
		/// Name first, path second, both strings; as with TransferPat, the compiler cannot catch a
		/// swapped pair.
		/// </summary>
		public virtual int TransferSin(string sTR_FileName, string sTR_FilePath)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferSin", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferSin(sTR_FileName, sTR_FilePath) ;
			return retVal;
		}
		
		public virtual int TransferSinReady(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferSinReady", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferSinReady(ecOnlineError) ;
			return retVal;
		}
		
		public virtual int RequestJac()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestJac", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestJac() ;
			return retVal;
		}
		
		/// <summary>
		/// Same enum pass-through as RequestPatFailed; nothing on this side ties it to an earlier
		/// RequestJac call.
		/// </summary>
		public virtual int RequestJacFailed(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestJacFailed", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestJacFailed(ecOnlineError) ;
			return retVal;
		}
		
		public virtual int TransferJac(string sTR_FileName, string sTR_FilePath)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferJac", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferJac(sTR_FileName, sTR_FilePath) ;
			return retVal;
		}
		
		public virtual int TransferJacReady(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferJacReady", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferJacReady(ecOnlineError) ;
			return retVal;
		}
		
		public virtual int RequestSet()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestSet", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestSet() ;
			return retVal;
		}
		
		public virtual int RequestSetFailed(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestSetFailed", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestSetFailed(ecOnlineError) ;
			return retVal;
		}
		
		/// <summary>
		/// The same name-then-path template as TransferSin and TransferJac, forwarded unchanged.
		/// </summary>
		public virtual int TransferSet(string sTR_FileName, string sTR_FilePath)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferSet", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferSet(sTR_FileName, sTR_FilePath) ;
			return retVal;
		}
		
		public virtual int TransferSetReady(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferSetReady", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferSetReady(ecOnlineError) ;
			return retVal;
		}
		
		/// <summary>
		/// Identical pattern to RequestPat, RequestSin, RequestJac and RequestSet, differing only
		/// in the COM method called.
		/// </summary>
		public virtual int RequestLib()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestLib", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestLib() ;
			return retVal;
		}
		
		public virtual int RequestLibFailed(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestLibFailed", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestLibFailed(ecOnlineError) ;
			return retVal;
		}
		
		public virtual int TransferLib(string sTR_FileName, string sTR_FilePath)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferLib", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferLib(sTR_FileName, sTR_FilePath) ;
			return retVal;
		}
		
		public virtual int TransferLibReady(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferLibReady", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferLibReady(ecOnlineError) ;
			return retVal;
		}
		
		public virtual int RequestOrd()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestOrd", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestOrd() ;
			return retVal;
		}
		
		public virtual int RequestOrdFailed(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestOrdFailed", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestOrdFailed(ecOnlineError) ;
			return retVal;
		}
		
		/// <summary>
		/// Name and path are forwarded unchanged; a null or empty string reaches the COM call
		/// without a check here.
		/// </summary>
		public virtual int TransferOrd(string sTR_FileName, string sTR_FilePath)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferOrd", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferOrd(sTR_FileName, sTR_FilePath) ;
			return retVal;
		}
		
		public virtual int TransferOrdReady(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferOrdReady", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferOrdReady(ecOnlineError) ;
			return retVal;
		}
		
		public virtual int RequestSeq()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestSeq", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestSeq() ;
			return retVal;
		}
		
		public virtual int RequestSeqFailed(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestSeqFailed", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestSeqFailed(ecOnlineError) ;
			return retVal;
		}
		
		public virtual int TransferSeq(string sTR_FileName, string sTR_FilePath)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferSeq", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferSeq(sTR_FileName, sTR_FilePath) ;
			return retVal;
		}
		
		public virtual int TransferSeqReady(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferSeqReady", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferSeqReady(ecOnlineError) ;
			return retVal;
		}
		
		/// <summary>
		/// Same no-argument request template as the other Request methods above.
		/// </summary>
		public virtual int RequestSel()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestSel", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestSel() ;
			return retVal;
		}
		
		public virtual int RequestSelFailed(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestSelFailed", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestSelFailed(ecOnlineError) ;
			return retVal;
		}
		
		public virtual int TransferSel(string sTR_FileName, string sTR_FilePath)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferSel", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferSel(sTR_FileName, sTR_FilePath) ;
			return retVal;
		}
		
		public virtual int TransferSelReady(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferSelReady", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferSelReady(ecOnlineError) ;
			return retVal;
		}
		
		/// <summary>
		/// The operation is an Online.BinaryOperations enum passed by value together with one path.
		/// As with OnlineErrors, any integer cast to the enum is forwarded.
		/// </summary>
		public virtual int TransferBin(Online.BinaryOperations ecOperation, string sTR_FilePath)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferBin", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferBin(ecOperation, sTR_FilePath) ;
			return retVal;
		}
		
		public virtual int TransferBinReady(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferBinReady", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferBinReady(ecOnlineError) ;
			return retVal;
		}
		
		/// <summary>
		/// Takes only a path, without the separate name that most other Transfer methods take.
		/// </summary>
		public virtual int TransferJal(string sTR_FilePath)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferJal", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferJal(sTR_FilePath) ;
			return retVal;
		}
		
		public virtual int TransferJalReady(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferJalReady", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferJalReady(ecOnlineError) ;
			return retVal;
		}
		
		/// <summary>
		/// Returns an int, not a string; nothing here reads a name, so the result is just whatever
		/// the COM call returns.
		/// </summary>
		public virtual int GetLoadedPatName()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("GetLoadedPatName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.GetLoadedPatName() ;
			return retVal;
		}
		
		/// <summary>
		/// Getter and setter are independent pass-throughs with nothing cached, so a Set followed
		/// by a Get asks the COM object both times.
		/// </summary>
		public virtual int SetLoadedPatName(string sTR_Name)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("SetLoadedPatName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.SetLoadedPatName(sTR_Name) ;
			return retVal;
		}
		
		public virtual int GetLoadedSinName()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("GetLoadedSinName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.GetLoadedSinName() ;
			return retVal;
		}
		
		public virtual int SetLoadedSinName(string sTR_Name)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("SetLoadedSinName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.SetLoadedSinName(sTR_Name) ;
			return retVal;
		}
		
		public virtual int GetLoadedJacName()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("GetLoadedJacName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.GetLoadedJacName() ;
			return retVal;
		}
		
		public virtual int SetLoadedJacName(string sTR_Name)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("SetLoadedJacName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.SetLoadedJacName(sTR_Name) ;
			return retVal;
		}
		
		public virtual int GetLoadedSetName()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("GetLoadedSetName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.GetLoadedSetName() ;
			return retVal;
		}
		
		public virtual int SetLoadedSetName(string sTR_Name)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("SetLoadedSetName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.SetLoadedSetName(sTR_Name) ;
			return retVal;
		}
		
		public virtual int GetLoadedLibName()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("GetLoadedLibName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.GetLoadedLibName() ;
			return retVal;
		}
		
		public virtual int SetLoadedLibName(string sTR_Name)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("SetLoadedLibName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.SetLoadedLibName(sTR_Name) ;
			return retVal;
		}
		
		public virtual int GetLoadedOrdName()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("GetLoadedOrdName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.GetLoadedOrdName() ;
			return retVal;
		}
		
		public virtual int SetLoadedOrdName(string sTR_Name)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("SetLoadedOrdName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.SetLoadedOrdName(sTR_Name) ;
			return retVal;
		}
		
		public virtual int GetLoadedSeqName()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("GetLoadedSeqName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.GetLoadedSeqName() ;
			return retVal;
		}
		
		public virtual int SetLoadedSeqName(string sTR_Name)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("SetLoadedSeqName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.SetLoadedSeqName(sTR_Name) ;
			return retVal;
		}
		
		public virtual int GetLoadedSelName()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("GetLoadedSelName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.GetLoadedSelName() ;
			return retVal;
		}
		
		public virtual int SetLoadedSelName(string sTR_Name)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("SetLoadedSelName", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.SetLoadedSelName(sTR_Name) ;
			return retVal;
		}
		
		/// <summary>
		/// Returns the COM int rather than an Online.PatternTypes value, so a caller comparing it
		/// with that enum has to cast it.
		/// </summary>
		public virtual int GetPatternType()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("GetPatternType", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.GetPatternType() ;
			return retVal;
		}
		
		/// <summary>
		/// The enum argument is passed by value; as with the other enum parameters, values outside
		/// the defined members are not rejected here.
		/// </summary>
		public virtual int SetPatternType(Online.PatternTypes ecPatternType)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("SetPatternType", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.SetPatternType(ecPatternType) ;
			return retVal;
		}
		
		/// <summary>
		/// Name then zip file path, both strings; the path is not checked for existence or
		/// extension on this side.
		/// </summary>
		public virtual int TransferZip(string sTR_Name, string sTR_ZipFilePath)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferZip", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferZip(sTR_Name, sTR_ZipFilePath) ;
			return retVal;
		}
		
		public virtual int TransferZipReady(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferZipReady", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferZipReady(ecOnlineError) ;
			return retVal;
		}
		
		/// <summary>
		/// No arguments; the returned int is forwarded as is, as in the other Request methods.
		/// </summary>
		public virtual int RequestYlc5()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestYlc5", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestYlc5() ;
			return retVal;
		}
		
		public virtual int RequestYlc5Failed(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("RequestYlc5Failed", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.RequestYlc5Failed(ecOnlineError) ;
			return retVal;
		}
		
		/// <summary>
		/// Same two-string shape and order as TransferZip, calling the separate COM method.
		/// </summary>
		public virtual int TransferZipLib(string sTR_Name, string sTR_ZipFilePath)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferZipLib", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferZipLib(sTR_Name, sTR_ZipFilePath) ;
			return retVal;
		}
		
		public virtual int TransferZipLibReady(Online.OnlineErrors ecOnlineError)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("TransferZipLibReady", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.TransferZipLibReady(ecOnlineError) ;
			return retVal;
		}
		
		/// <summary>
		/// Void call; the value goes straight to the COM object and this wrapper keeps no copy, so
		/// nothing here restores it if the COM object is replaced.
		/// </summary>
		public virtual void SetFtpKnitlanUsername(string sTR_FtpKnitlanUsername)
		{
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("SetFtpKnitlanUsername", AxHost.ActiveXInvokeKind.MethodInvoke);
			ocx.SetFtpKnitlanUsername(sTR_FtpKnitlanUsername);
		}
		
		/// <summary>
		/// The password is handed over as an ordinary managed string, and no copy of it is kept in
		/// this class.
		/// </summary>
		public virtual void SetFtpKnitlanPassword(string sTR_FtpKnitlanPassword)
		{
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("SetFtpKnitlanPassword", AxHost.ActiveXInvokeKind.MethodInvoke);
			ocx.SetFtpKnitlanPassword(sTR_FtpKnitlanPassword);
		}
		
		/// <summary>
		/// A C# short holds -32768 to 32767, so a value such as 40000 cannot be passed without an
		/// explicit cast; in an unchecked context (short)40000 yields -25536. This method forwards
		/// whatever short it receives without any check.
		/// </summary>
		public virtual void SetFtpKnitlanPort(short sFtpKnitlanPort)
		{
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("SetFtpKnitlanPort", AxHost.ActiveXInvokeKind.MethodInvoke);
			ocx.SetFtpKnitlanPort(sFtpKnitlanPort);
		}
		
		/// <summary>
		/// Declared as int rather than bool, so the caller picks the integer sent; it is forwarded
		/// unchanged.
		/// </summary>
		public virtual void SetFtpKnitlanPassiveMode(int bFtpKnitlanPassiveMode)
		{
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("SetFtpKnitlanPassiveMode", AxHost.ActiveXInvokeKind.MethodInvoke);
			ocx.SetFtpKnitlanPassiveMode(bFtpKnitlanPassiveMode);
		}
		
		/// <summary>
		/// Does not read or change the EnableServer property on this side before calling the COM
		/// method.
		/// </summary>
		public virtual int StartServer()
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("StartServer", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.StartServer() ;
			return retVal;
		}
		
		/// <summary>
		/// The directory string is forwarded as given; it is neither validated nor created here.
		/// </summary>
		public virtual int EnableLogfile(string sTR_LogfileDir)
		{   int retVal; 
			if( ocx == null )
				throw new
					AxHost.InvalidActiveXStateException("EnableLogfile", AxHost.ActiveXInvokeKind.MethodInvoke);
			retVal = ocx.EnableLogfile(sTR_LogfileDir) ;
			return retVal;
		}
		/// <summary>
		/// AxHost hook for connecting the event sink. Both steps sit inside one try block, so a
		/// failure in either leaves the control working for calls but without events, and cookie
		/// stays null when the connection fails.
		/// </summary>
		protected override void CreateSink()
		{
			try 
			{
				// Passes this control, so the multicaster can call back into the internal RaiseOn
				// methods below; the field is assigned even if the following connection step
				// throws.
				eventMulticaster = new AxOnlineCtrlEventMulticaster(this);
				// Wire up the sink.
				cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(Online._DOnlineEvents));
			} 
				catch(Exception) 
			{
			} 
		}
		/// <summary>
		/// AxHost hook for disconnecting the sink. The cookie field is not cleared afterwards, so
		/// it still refers to the disconnected cookie.
		/// </summary>
		protected override void DetachSink()
		{
			try 
			{
				// When CreateSink never produced a cookie, this throws NullReferenceException,
				// which the empty catch absorbs, so detaching without a prior attach has no
				// visible effect.
				cookie.Disconnect();
			}
				catch(Exception)
			{
			} 
		}
		/// <summary>
		/// AxHost hook for obtaining the typed interface once the COM object exists. Because the
		/// catch is empty, a failed cast leaves ocx unchanged, null on the first run, and later
		/// calls report the missing-object exception.
		/// </summary>
		protected override void AttachInterfaces()
		{
			try 
			{
				// GetOcx returns the underlying COM object as object; the cast to the dispatch
				// interface is what all the forwarding methods above rely on.
				ocx = (Online._DOnlineCtrl) GetOcx();
			} 
				catch(Exception) 
			{
			} 
		}

		/////////////////////////////////////////////////////////////////
		/// 
		/// Sink method
		///		called by AxOnlineCtrlEventMulticaster
		/// 

		internal void RaiseOnConnectionState(object sender, _DOnlineEvents_ConnectionStateEvent e)
		{
			// Tests the delegate for null and then invokes it synchronously with the sender and
			// arguments the multicaster supplied. An exception thrown by a handler propagates back
			// into the multicaster's callback, since nothing here catches it.
			if (ConnectionState != null)
				ConnectionState(sender, e);
		}
		internal void RaiseOnErrorEvent(object sender, _DOnlineEvents_ErrorEventEvent e)
		{
			if (ErrorEvent != null)
				ErrorEvent(sender, e);
		}
		internal void RaiseOnRequestDirectCmdEvent(object sender, _DOnlineEvents_RequestDirectCmdEventEvent e)
		{
			if (RequestDirectCmdEvent != null)
				RequestDirectCmdEvent(sender, e);
		}
		internal void RaiseOnRequestDirectCmdReadyEvent(object sender, _DOnlineEvents_RequestDirectCmdReadyEventEvent e)
		{
			if (RequestDirectCmdReadyEvent != null)
				RequestDirectCmdReadyEvent(sender, e);
		}
		/// <summary>
		/// The plain-EventArgs variant; the multicaster supplies the EventArgs instance, and it is
		/// passed on unchanged.
		/// </summary>
		internal void RaiseOnRequestPatEvent(object sender, EventArgs e)
		{
			if (RequestPatEvent != null)
				RequestPatEvent(sender, e);
		}
		internal void RaiseOnRequestPatReadyEvent(object sender, _DOnlineEvents_RequestPatReadyEventEvent e)
		{
			if (RequestPatReadyEvent != null)
				RequestPatReadyEvent(sender, e);
		}
		internal void RaiseOnTransferPatEvent(object sender, _DOnlineEvents_TransferPatEventEvent e)
		{
			if (TransferPatEvent != null)
				TransferPatEvent(sender, e);
		}
		internal void RaiseOnTransferPatReadyEvent(object sender, _DOnlineEvents_TransferPatReadyEventEvent e)
		{
			if (TransferPatReadyEvent != null)
				TransferPatReadyEvent(sender, e);
		}
		internal void RaiseOnRequestSinEvent(object sender, EventArgs e)
		{
			if (RequestSinEvent != null)
				RequestSinEvent(sender, e);
		}
		internal void RaiseOnRequestSinReadyEvent(object sender, _DOnlineEvents_RequestSinReadyEventEvent e)
		{
			if (RequestSinReadyEvent != null)
				RequestSinReadyEvent(sender, e);
		}
		internal void RaiseOnTransferSinEvent(object sender, _DOnlineEvents_TransferSinEventEvent e)
		{
			if (TransferSinEvent != null)
				TransferSinEvent(sender, e);
		}
		internal void RaiseOnTransferSinReadyEvent(object sender, _DOnlineEvents_TransferSinReadyEventEvent e)
		{
			if (TransferSinReadyEvent != null)
				TransferSinReadyEvent(sender, e);
		}
		internal void RaiseOnRequestJacEvent(object sender, EventArgs e)
		{
			if (RequestJacEvent != null)
				RequestJacEvent(sender, e);
		}
		internal void RaiseOnRequestJacReadyEvent(object sender, _DOnlineEvents_RequestJacReadyEventEvent e)
		{
			if (RequestJacReadyEvent != null)
				RequestJacReadyEvent(sender, e);
		}
		internal void RaiseOnTransferJacEvent(object sender, _DOnlineEvents_TransferJacEventEvent e)
		{
			if (TransferJacEvent != null)
				TransferJacEvent(sender, e);
		}
		internal void RaiseOnTransferJacReadyEvent(object sender, _DOnlineEvents_TransferJacReadyEventEvent e)
		{
			if (TransferJacReadyEvent != null)
				TransferJacReadyEvent(sender, e);
		}
		internal void RaiseOnRequestSetEvent(object sender, EventArgs e)
		{
			if (RequestSetEvent != null)
				RequestSetEvent(sender, e);
		}
		internal void RaiseOnRequestSetReadyEvent(object sender, _DOnlineEvents_RequestSetReadyEventEvent e)
		{
			if (RequestSetReadyEvent != null)
				RequestSetReadyEvent(sender, e);
		}
		internal void RaiseOnTransferSetEvent(object sender, _DOnlineEvents_TransferSetEventEvent e)
		{
			if (TransferSetEvent != null)
				TransferSetEvent(sender, e);
		}
		internal void RaiseOnTransferSetReadyEvent(object sender, _DOnlineEvents_TransferSetReadyEventEvent e)
		{
			if (TransferSetReadyEvent != null)
				TransferSetReadyEvent(sender, e);
		}
		internal void RaiseOnRequestLibEvent(object sender, EventArgs e)
		{
			if (RequestLibEvent != null)
				RequestLibEvent(sender, e);
		}
		internal void RaiseOnRequestLibReadyEvent(object sender, _DOnlineEvents_RequestLibReadyEventEvent e)
		{
			if (RequestLibReadyEvent != null)
				RequestLibReadyEvent(sender, e);
		}
		internal void RaiseOnTransferLibEvent(object sender, _DOnlineEvents_TransferLibEventEvent e)
		{
			if (TransferLibEvent != null)
				TransferLibEvent(sender, e);
		}
		internal void RaiseOnTransferLibReadyEvent(object sender, _DOnlineEvents_TransferLibReadyEventEvent e)
		{
			if (TransferLibReadyEvent != null)
				TransferLibReadyEvent(sender, e);
		}
		internal void RaiseOnRequestOrdEvent(object sender, EventArgs e)
		{
			if (RequestOrdEvent != null)
				RequestOrdEvent(sender, e);
		}
		internal void RaiseOnRequestOrdReadyEvent(object sender, _DOnlineEvents_RequestOrdReadyEventEvent e)
		{
			if (RequestOrdReadyEvent != null)
				RequestOrdReadyEvent(sender, e);
		}
		internal void RaiseOnTransferOrdEvent(object sender, _DOnlineEvents_TransferOrdEventEvent e)
		{
			if (TransferOrdEvent != null)
				TransferOrdEvent(sender, e);
		}
		internal void RaiseOnTransferOrdReadyEvent(object sender, _DOnlineEvents_TransferOrdReadyEventEvent e)
		{
			if (TransferOrdReadyEvent != null)
				TransferOrdReadyEvent(sender, e);
		}
		internal void RaiseOnRequestSeqEvent(object sender, EventArgs e)
		{
			if (RequestSeqEvent != null)
				RequestSeqEvent(sender, e);
		}
		internal void RaiseOnRequestSeqReadyEvent(object sender, _DOnlineEvents_RequestSeqReadyEventEvent e)
		{
			if (RequestSeqReadyEvent != null)
				RequestSeqReadyEvent(sender, e);
		}
		internal void RaiseOnTransferSeqEvent(object sender, _DOnlineEvents_TransferSeqEventEvent e)
		{
			if (TransferSeqEvent != null)
				TransferSeqEvent(sender, e);
		}
		internal void RaiseOnTransferSeqReadyEvent(object sender, _DOnlineEvents_TransferSeqReadyEventEvent e)
		{
			if (TransferSeqReadyEvent != null)
				TransferSeqReadyEvent(sender, e);
		}
		internal void RaiseOnRequestSelEvent(object sender, EventArgs e)
		{
			if (RequestSelEvent != null)
				RequestSelEvent(sender, e);
		}
		internal void RaiseOnRequestSelReadyEvent(object sender, _DOnlineEvents_RequestSelReadyEventEvent e)
		{
			if (RequestSelReadyEvent != null)
				RequestSelReadyEvent(sender, e);
		}
		internal void RaiseOnTransferSelEvent(object sender, _DOnlineEvents_TransferSelEventEvent e)
		{
			if (TransferSelEvent != null)
				TransferSelEvent(sender, e);
		}
		internal void RaiseOnTransferSelReadyEvent(object sender, _DOnlineEvents_TransferSelReadyEventEvent e)
		{
			if (TransferSelReadyEvent != null)
				TransferSelReadyEvent(sender, e);
		}
		internal void RaiseOnTransferBinEvent(object sender, _DOnlineEvents_TransferBinEventEvent e)
		{
			if (TransferBinEvent != null)
				TransferBinEvent(sender, e);
		}
		internal void RaiseOnTransferBinReadyEvent(object sender, _DOnlineEvents_TransferBinReadyEventEvent e)
		{
			if (TransferBinReadyEvent != null)
				TransferBinReadyEvent(sender, e);
		}
		internal void RaiseOnTransferJalEvent(object sender, _DOnlineEvents_TransferJalEventEvent e)
		{
			if (TransferJalEvent != null)
				TransferJalEvent(sender, e);
		}
		internal void RaiseOnTransferJalReadyEvent(object sender, _DOnlineEvents_TransferJalReadyEventEvent e)
		{
			if (TransferJalReadyEvent != null)
				TransferJalReadyEvent(sender, e);
		}
		/// <summary>
		/// Raised once per progress notification from the multicaster, so a slow handler delays the
		/// return to the multicaster each time.
		/// </summary>
		internal void RaiseOnTransferPatProgressEvent(object sender, _DOnlineEvents_TransferPatProgressEventEvent e)
		{
			if (TransferPatProgressEvent != null)
				TransferPatProgressEvent(sender, e);
		}
		internal void RaiseOnGetLoadedPatNameEvent(object sender, EventArgs e)
		{
			if (GetLoadedPatNameEvent != null)
				GetLoadedPatNameEvent(sender, e);
		}
		internal void RaiseOnGetLoadedPatNameReadyEvent(object sender, _DOnlineEvents_GetLoadedPatNameReadyEventEvent e)
		{
			if (GetLoadedPatNameReadyEvent != null)
				GetLoadedPatNameReadyEvent(sender, e);
		}
		internal void RaiseOnGetLoadedSinNameEvent(object sender, EventArgs e)
		{
			if (GetLoadedSinNameEvent != null)
				GetLoadedSinNameEvent(sender, e);
		}
		internal void RaiseOnGetLoadedSinNameReadyEvent(object sender, _DOnlineEvents_GetLoadedSinNameReadyEventEvent e)
		{
			if (GetLoadedSinNameReadyEvent != null)
				GetLoadedSinNameReadyEvent(sender, e);
		}
		internal void RaiseOnGetLoadedJacNameEvent(object sender, EventArgs e)
		{
			if (GetLoadedJacNameEvent != null)
				GetLoadedJacNameEvent(sender, e);
		}
		internal void RaiseOnGetLoadedJacNameReadyEvent(object sender, _DOnlineEvents_GetLoadedJacNameReadyEventEvent e)
		{
			if (GetLoadedJacNameReadyEvent != null)
				GetLoadedJacNameReadyEvent(sender, e);
		}
		internal void RaiseOnGetLoadedSetNameEvent(object sender, EventArgs e)
		{
			if (GetLoadedSetNameEvent != null)
				GetLoadedSetNameEvent(sender, e);
		}
		internal void RaiseOnGetLoadedSetNameReadyEvent(object sender, _DOnlineEvents_GetLoadedSetNameReadyEventEvent e)
		{
			if (GetLoadedSetNameReadyEvent != null)
				GetLoadedSetNameReadyEvent(sender, e);
		}
		internal void RaiseOnGetLoadedLibNameEvent(object sender, EventArgs e)
		{
			if (GetLoadedLibNameEvent != null)
				GetLoadedLibNameEvent(sender, e);
		}
		internal void RaiseOnGetLoadedLibNameReadyEvent(object sender, _DOnlineEvents_GetLoadedLibNameReadyEventEvent e)
		{
			if (GetLoadedLibNameReadyEvent != null)
				GetLoadedLibNameReadyEvent(sender, e);
		}
		internal void RaiseOnGetLoadedOrdNameEvent(object sender, EventArgs e)
		{
			if (GetLoadedOrdNameEvent != null)
				GetLoadedOrdNameEvent(sender, e);
		}
		internal void RaiseOnGetLoadedOrdNameReadyEvent(object sender, _DOnlineEvents_GetLoadedOrdNameReadyEventEvent e)
		{
			if (GetLoadedOrdNameReadyEvent != null)
				GetLoadedOrdNameReadyEvent(sender, e);
		}
		internal void RaiseOnGetLoadedSeqNameEvent(object sender, EventArgs e)
		{
			if (GetLoadedSeqNameEvent != null)
				GetLoadedSeqNameEvent(sender, e);
		}
		internal void RaiseOnGetLoadedSeqNameReadyEvent(object sender, _DOnlineEvents_GetLoadedSeqNameReadyEventEvent e)
		{
			if (GetLoadedSeqNameReadyEvent != null)
				GetLoadedSeqNameReadyEvent(sender, e);
		}
		internal void RaiseOnGetLoadedSelNameEvent(object sender, EventArgs e)
		{
			if (GetLoadedSelNameEvent != null)
				GetLoadedSelNameEvent(sender, e);
		}
		internal void RaiseOnGetLoadedSelNameReadyEvent(object sender, _DOnlineEvents_GetLoadedSelNameReadyEventEvent e)
		{
			if (GetLoadedSelNameReadyEvent != null)
				GetLoadedSelNameReadyEvent(sender, e);
		}
		internal void RaiseOnGetPatternTypeEvent(object sender, EventArgs e)
		{
			if (GetPatternTypeEvent != null)
				GetPatternTypeEvent(sender, e);
		}
		internal void RaiseOnGetPatternTypeReadyEvent(object sender, _DOnlineEvents_GetPatternTypeReadyEventEvent e)
		{
			if (GetPatternTypeReadyEvent != null)
				GetPatternTypeReadyEvent(sender, e);
		}
		internal void RaiseOnTransferZipEvent(object sender, _DOnlineEvents_TransferZipEventEvent e)
		{
			if (TransferZipEvent != null)
				TransferZipEvent(sender, e);
		}
		internal void RaiseOnTransferZipReadyEvent(object sender, _DOnlineEvents_TransferZipReadyEventEvent e)
		{
			if (TransferZipReadyEvent != null)
				TransferZipReadyEvent(sender, e);
		}
		internal void RaiseOnRequestYlc5Event(object sender, EventArgs e)
		{
			if (RequestYlc5Event != null)
				RequestYlc5Event(sender, e);
		}
		internal void RaiseOnRequestYlc5ReadyEvent(object sender, _DOnlineEvents_RequestYlc5ReadyEventEvent e)
		{
			if (RequestYlc5ReadyEvent != null)
				RequestYlc5ReadyEvent(sender, e);
		}
		/// <summary>
		/// Passed on exactly like the other events, with the handler receiving the argument object
		/// built by the multicaster.
		/// </summary>
		internal void RaiseOnUnknownTelegramEvent(object sender, _DOnlineEvents_UnknownTelegramEventEvent e)
		{
			if (UnknownTelegramEvent != null)
				UnknownTelegramEvent(sender, e);
		}
		internal void RaiseOnTransferZipLibEvent(object sender, _DOnlineEvents_TransferZipLibEventEvent e)
		{
			if (TransferZipLibEvent != null)
				TransferZipLibEvent(sender, e);
		}
		/// <summary>
		/// The last of the forwarding methods; each public event declared above has exactly one
		/// RaiseOn method in this class.
		/// </summary>
		internal void RaiseOnTransferZipLibReadyEvent(object sender, _DOnlineEvents_TransferZipLibReadyEventEvent e)
		{
			if (TransferZipLibReadyEvent != null)
				TransferZipLibReadyEvent(sender, e);
		}

	} // class AxOnlineCtrl
} // namespace AxOnline
