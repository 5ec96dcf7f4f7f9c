/*
 * Declares the managed view of a COM ActiveX control, which a program creates by its CLSID and
 * drives through dispatch calls. The enums give names to the integers that cross the COM boundary.
 * OnlineCtrlClass declares each control method as an extern stub with no managed body, and the
 * runtime forwards each call to the control by its DispId. Most calls come in named families such
 * as RequestSin, RequestSinFailed, TransferSin and TransferSinReady, where the Failed and Ready
 * calls carry an OnlineErrors code. Events raised by the control are exposed through the
 * _DOnlineEvents source interface named on the class.
 */
namespace Online
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	
	
	/// <summary>
	/// The first argument of TransferBin. The integer value, not the name, is what reaches the
	/// control, so each member keeps the number written beside it.
	/// </summary>
	public enum BinaryOperations
	{
		
		/// <summary>
		/// Zero is default(BinaryOperations), so an unassigned variable of this type carries
		/// UploadInvalid.
		/// </summary>
		UploadInvalid = 0,
		
		UploadKnitsys = 1,
		
		UploadPattern = 2,
		
		UploadAutoSintral = 3,
		
		DownloadPattern = 4,
	}
	
	/// <summary>
	/// The explicit numbers fix the integer each name stands for. Reordering the members would keep
	/// the names but change the integers they mean.
	/// </summary>
	public enum CloseReasons
	{
		
		ecClosedByServer = 0,
		
		ecClosedByClient = 1,
		
		ecNetworkError = 2,
		
		ecAlreadyConnected = 3,
	}
	
	/// <summary>
	/// Numbered 0 to 7 with no gaps. Casting an int outside that range to this enum still succeeds
	/// in C#, because enum casts are not checked, and yields a value with no name.
	/// </summary>
	public enum ConnectionStates
	{
		
		ecOpenOk = 0,
		
		ecOpenByPartner = 1,
		
		ecOpenFailed = 2,
		
		ecOpenFailedAlreadyConnected = 3,
		
		ecOpenFailedWrongVersion = 4,
		
		ecOpenFailedWrongOnlineID = 5,
		
		ecClose = 6,
		
		ecCloseByPartner = 7,
	}
	
	/// <summary>
	/// Each member is pinned to an explicit integer, 0 to 3, so the mapping does not depend on
	/// declaration order.
	/// </summary>
	public enum ErrorCodes
	{
		
		ServerBindFailed = 0,
		
		ServerListenFailed = 1,
		
		ServerSelectFailed = 2,
		
		ServerWaitFailed = 3,
	}
	
	/// <summary>
	/// The parameter type of every method below whose name ends in Failed or Ready.
	/// </summary>
	public enum OnlineErrors
	{
		
		/// <summary>
		/// Zero is default(OnlineErrors), so a freshly declared error variable equals
		/// ecOnlineError_None until something assigns it.
		/// </summary>
		ecOnlineError_None = 0,
		
		ecOnlineError_FileNotFound = 1,
		
		ecOnlineError_CreateTmpFile = 2,
		
		ecOnlineError_FileRead = 3,
		
		ecOnlineError_FileSave = 4,
		
		ecOnlineError_PatNotLoaded = 5,
		
		ecOnlineError_SinNotLoaded = 6,
		
		ecOnlineError_JacNotLoaded = 7,
		
		ecOnlineError_LibNotLoaded = 8,
		
		ecOnlineError_SeqNotLoaded = 9,
		
		ecOnlineError_SelNotLoaded = 10,
		
		ecOnlineError_CallFailed = 11,
		
		ecOnlineError_LoadFailed = 12,
		
		ecOnlineError_ErrorInPattern = 13,
		
		ecOnlineError_MCIsRunning = 14,
		
		ecOnlineError_OrdActive = 15,
		
		ecOnlineError_SeqActive = 16,
		
		ecOnlineError_TPActive = 17,
		
		ecOnlineError_Ylc5NotLoaded = 18,
		
		ecOnlineError_WrongPatternType = 19,
		
		ecOnlineError_NotSupported = 20,
	}
	
	/// <summary>
	/// The parameter type of SetPatternType. GetPatternType is declared to return a plain int, so
	/// relating its result to these names takes a cast; for example, (PatternTypes)2 is
	/// ecPatternType2.
	/// </summary>
	public enum PatternTypes
	{
		
		ecNoPatternLoaded = 0,
		
		ecPatternType1 = 1,
		
		ecPatternType2 = 2,
	}
	
	/// <summary>
	/// Numbered explicitly from 0 to 3, so a stored or transmitted integer keeps its meaning if
	/// members are reordered.
	/// </summary>
	public enum ProgressStates
	{
		
		ecProgress_None = 0,
		
		ecProgress_SinReady = 1,
		
		ecProgress_JacReady = 2,
		
		ecProgress_SetReady = 3,
	}
	
	[ComImport()]
	[Guid("A46DDE9D-B9F2-472C-B036-53C51BA1D421")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces("Online._DOnlineEvents\0\0")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
	public partial class OnlineCtrlClass : _DOnlineCtrl, OnlineCtrl, _DOnlineEvents_Event
	{
		/// <summary>
		/// -552 is the standard OLE DISPID_ABOUTBOX, the dispatch id that containers use to ask a
		/// control for its About dialog.
		/// </summary>
		[DispId(-552)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern void AboutBox();
		
		/// <summary>
		/// Like every member of this class, Open has no managed body. InternalCall on a ComImport
		/// class makes the runtime route the call to the COM object. PreserveSig keeps the declared
		/// int return rather than turning a failure HRESULT into an exception. The BStr target
		/// string is marshaled as a BSTR that the runtime allocates for the call and frees
		/// afterwards.
		/// </summary>
		[DispId(1)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int Open([In()] [MarshalAs(UnmanagedType.BStr)] string STR_Target, int lServerOnlineId);
		
		/// <summary>
		/// Close returns void, so no outcome of closing is reported through this call.
		/// </summary>
		[DispId(2)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern void Close();
		
		/// <summary>
		/// Returns int rather than bool. No mapping to true or false is declared, so the raw
		/// integer from the control reaches the caller unchanged.
		/// </summary>
		[DispId(5)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int IsConnected();
		
		/// <summary>
		/// RequestDirectCmd takes a command string. The Ready call at the next DispId takes a file
		/// path instead of an OnlineErrors code, unlike the per-file Ready calls below.
		/// </summary>
		[DispId(6)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestDirectCmd([In()] [MarshalAs(UnmanagedType.BStr)] string STR_DirectCommand);
		
		[DispId(7)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestDirectCmdReady([In()] [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
		
		/// <summary>
		/// Opens the first four-call family: Request, RequestFailed, Transfer and TransferReady.
		/// TransferPat is the only Transfer call here that takes four strings: a pattern name and
		/// three paths named for the Sin, Jac and Set files.
		/// </summary>
		[DispId(8)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestPat();
		
		[DispId(9)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestPatFailed(OnlineErrors ecOnlineError);
		
		[DispId(10)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferPat([In()] [MarshalAs(UnmanagedType.BStr)] string STR_PatternName, [In()] [MarshalAs(UnmanagedType.BStr)] string STR_SinFilePath, [In()] [MarshalAs(UnmanagedType.BStr)] string STR_JacFilePath, [In()] [MarshalAs(UnmanagedType.BStr)] string STR_SetFilePath);
		
		[DispId(11)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferPatReady(OnlineErrors ecOnlineError);
		
		/// <summary>
		/// The Sin family fills DispIds 12 to 15. The Jac, Set, Lib, Ord, Seq and Sel families
		/// follow in blocks of four up to 39, each with the same signatures, so any added member
		/// needs a DispId not already taken.
		/// </summary>
		[DispId(12)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestSin();
		
		[DispId(13)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestSinFailed(OnlineErrors ecOnlineError);
		
		/// <summary>
		/// Each family's Transfer call passes a file name and a file path as two separate BSTRs, in
		/// that order.
		/// </summary>
		[DispId(14)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferSin([In()] [MarshalAs(UnmanagedType.BStr)] string STR_FileName, [In()] [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
		
		[DispId(15)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferSinReady(OnlineErrors ecOnlineError);
		
		[DispId(16)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestJac();
		
		[DispId(17)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestJacFailed(OnlineErrors ecOnlineError);
		
		[DispId(18)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferJac([In()] [MarshalAs(UnmanagedType.BStr)] string STR_FileName, [In()] [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
		
		[DispId(19)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferJacReady(OnlineErrors ecOnlineError);
		
		[DispId(20)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestSet();
		
		[DispId(21)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestSetFailed(OnlineErrors ecOnlineError);
		
		[DispId(22)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferSet([In()] [MarshalAs(UnmanagedType.BStr)] string STR_FileName, [In()] [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
		
		[DispId(23)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferSetReady(OnlineErrors ecOnlineError);
		
		[DispId(24)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestLib();
		
		[DispId(25)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestLibFailed(OnlineErrors ecOnlineError);
		
		[DispId(26)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferLib([In()] [MarshalAs(UnmanagedType.BStr)] string STR_FileName, [In()] [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
		
		[DispId(27)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferLibReady(OnlineErrors ecOnlineError);
		
		/// <summary>
		/// The Ord family keeps the same four-call shape at DispIds 28 to 31.
		/// </summary>
		[DispId(28)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestOrd();
		
		[DispId(29)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestOrdFailed(OnlineErrors ecOnlineError);
		
		[DispId(30)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferOrd([In()] [MarshalAs(UnmanagedType.BStr)] string STR_FileName, [In()] [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
		
		[DispId(31)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferOrdReady(OnlineErrors ecOnlineError);
		
		[DispId(32)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestSeq();
		
		[DispId(33)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestSeqFailed(OnlineErrors ecOnlineError);
		
		[DispId(34)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferSeq([In()] [MarshalAs(UnmanagedType.BStr)] string STR_FileName, [In()] [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
		
		[DispId(35)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferSeqReady(OnlineErrors ecOnlineError);
		
		[DispId(36)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestSel();
		
		[DispId(37)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestSelFailed(OnlineErrors ecOnlineError);
		
		[DispId(38)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferSel([In()] [MarshalAs(UnmanagedType.BStr)] string STR_FileName, [In()] [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
		
		[DispId(39)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferSelReady(OnlineErrors ecOnlineError);
		
		/// <summary>
		/// One call covers every BinaryOperations value. The enum arrives as its underlying int;
		/// for example, DownloadPattern arrives as 4 and the default UploadInvalid as 0.
		/// </summary>
		[DispId(40)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferBin(BinaryOperations ecOperation, [In()] [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
		
		[DispId(41)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferBinReady(OnlineErrors ecOnlineError);
		
		/// <summary>
		/// TransferJal takes only a path. The other Transfer calls also take a name or an
		/// operation.
		/// </summary>
		[DispId(42)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferJal([In()] [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
		
		[DispId(43)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferJalReady(OnlineErrors ecOnlineError);
		
		/// <summary>
		/// Getter and setter pairs run from DispId 44 to 59. Each Get method takes no parameter and
		/// returns int, so its declared signature returns no name text. Each Set method passes the
		/// name as a BSTR.
		/// </summary>
		[DispId(44)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int GetLoadedPatName();
		
		[DispId(45)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int SetLoadedPatName([In()] [MarshalAs(UnmanagedType.BStr)] string STR_Name);
		
		[DispId(46)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int GetLoadedSinName();
		
		[DispId(47)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int SetLoadedSinName([In()] [MarshalAs(UnmanagedType.BStr)] string STR_Name);
		
		[DispId(48)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int GetLoadedJacName();
		
		[DispId(49)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int SetLoadedJacName([In()] [MarshalAs(UnmanagedType.BStr)] string STR_Name);
		
		[DispId(50)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int GetLoadedSetName();
		
		[DispId(51)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int SetLoadedSetName([In()] [MarshalAs(UnmanagedType.BStr)] string STR_Name);
		
		[DispId(52)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int GetLoadedLibName();
		
		[DispId(53)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int SetLoadedLibName([In()] [MarshalAs(UnmanagedType.BStr)] string STR_Name);
		
		[DispId(54)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int GetLoadedOrdName();
		
		[DispId(55)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int SetLoadedOrdName([In()] [MarshalAs(UnmanagedType.BStr)] string STR_Name);
		
		[DispId(56)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int GetLoadedSeqName();
		
		[DispId(57)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int SetLoadedSeqName([In()] [MarshalAs(UnmanagedType.BStr)] string STR_Name);
		
		[DispId(58)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int GetLoadedSelName();
		
		[DispId(59)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int SetLoadedSelName([In()] [MarshalAs(UnmanagedType.BStr)] string STR_Name);
		
		[DispId(60)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int GetPatternType();
		
		/// <summary>
		/// The PatternTypes value is passed as its underlying int; for example, ecPatternType1
		/// arrives as 1.
		/// </summary>
		[DispId(61)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int SetPatternType(PatternTypes ecPatternType);
		
		/// <summary>
		/// TransferZip and TransferZipLib share the same name-plus-zip-path shape. Each has its own
		/// Ready call at the next DispId.
		/// </summary>
		[DispId(62)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferZip([In()] [MarshalAs(UnmanagedType.BStr)] string STR_Name, [In()] [MarshalAs(UnmanagedType.BStr)] string STR_ZipFilePath);
		
		[DispId(63)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferZipReady(OnlineErrors ecOnlineError);
		
		/// <summary>
		/// RequestYlc5 has a Failed counterpart, but this class declares no Transfer or Ready call
		/// for Ylc5.
		/// </summary>
		[DispId(64)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestYlc5();
		
		[DispId(65)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int RequestYlc5Failed(OnlineErrors ecOnlineError);
		
		[DispId(66)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferZipLib([In()] [MarshalAs(UnmanagedType.BStr)] string STR_Name, [In()] [MarshalAs(UnmanagedType.BStr)] string STR_ZipFilePath);
		
		[DispId(67)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int TransferZipLibReady(OnlineErrors ecOnlineError);
		
		/// <summary>
		/// The FTP setters and EnableLogfile marshal strings as LPWStr, a null-terminated UTF-16
		/// pointer, rather than a length-prefixed BSTR. For the receiver, a string with an embedded
		/// '\0' therefore ends at that character.
		/// </summary>
		[DispId(68)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern void SetFtpKnitlanUsername([In()] [MarshalAs(UnmanagedType.LPWStr)] string STR_FtpKnitlanUsername);
		
		[DispId(69)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern void SetFtpKnitlanPassword([In()] [MarshalAs(UnmanagedType.LPWStr)] string STR_FtpKnitlanPassword);
		
		/// <summary>
		/// The port is a 16-bit signed short, which holds -32768 to 32767. A port above 32767 must
		/// be passed with an unchecked cast; for example, 40000 becomes -25536, which has the same
		/// 16 bits.
		/// </summary>
		[DispId(70)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern void SetFtpKnitlanPort(short sFtpKnitlanPort);
		
		/// <summary>
		/// Takes an int rather than a bool, so the integer passes to the control unchanged with no
		/// bool marshaling step.
		/// </summary>
		[DispId(71)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern void SetFtpKnitlanPassiveMode(int bFtpKnitlanPassiveMode);
		
		/// <summary>
		/// StartServer takes no arguments and returns int. Its int result is passed back unchanged,
		/// as with the other PreserveSig calls.
		/// </summary>
		[DispId(72)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int StartServer();
		
		/// <summary>
		/// The log directory goes over as an LPWStr, like the FTP settings, and not as the BSTR
		/// used by the transfer calls.
		/// </summary>
		[DispId(73)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int EnableLogfile([In()] [MarshalAs(UnmanagedType.LPWStr)] string STR_LogfileDir);
	}
}
