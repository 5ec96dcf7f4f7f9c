/*
 * Declares the managed view of a COM dispatch interface, _DOnlineCtrl, through which .NET code
 * calls a control that connects to a target, exchanges several kinds of named files, reads and
 * sets loaded names, and takes FTP and log settings. No member has a managed body: ComImport with
 * InternalCall lets the runtime supply the calls, and InterfaceIsIDispatch routes each one through
 * IDispatch by its DispId. So the Guid and the DispId numbers, not the C# names or member order,
 * bind a call to the control. Most members return the control's own int result, which callers must
 * read themselves.
 */
namespace Online
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security;
    
    
    [ComImport()]
    [Guid("D02E5B89-0BCF-472E-9CE4-E41EB808F3A3")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public partial interface _DOnlineCtrl
    {
        
        /// <summary>
        /// DispId -552 is the standard OLE dispatch id for an About box, so this member reaches the
        /// control's About dialog rather than one of its numbered methods; it returns nothing, so
        /// there is no result to check.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(-552)]
        void AboutBox();
        
        /// <summary>
        /// Sends STR_Target as a BSTR and lServerOnlineId as a 32-bit integer; the int that comes
        /// back is the control's own result value and nothing here interprets it, so callers must
        /// test it.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        int Open([MarshalAs(UnmanagedType.BStr)] string STR_Target, int lServerOnlineId);
        
        /// <summary>
        /// Close returns nothing, so this call gives the caller no result to check.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(2)]
        void Close();
        
        /// <summary>
        /// Returns an int rather than a bool, so callers work with the number the control gives
        /// instead of a managed true or false.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(5)]
        int IsConnected();
        
        /// <summary>
        /// RequestDirectCmd passes the command text as a BSTR; its partner RequestDirectCmdReady at
        /// id 7 takes a file path, unlike the later Ready members, which take an OnlineErrors
        /// value.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(6)]
        int RequestDirectCmd([MarshalAs(UnmanagedType.BStr)] string STR_DirectCommand);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(7)]
        int RequestDirectCmdReady([MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
        
        /// <summary>
        /// Ids 8 to 39 run in blocks of four per suffix (Pat, Sin, Jac, Set, Lib, Ord, Seq, Sel):
        /// Request, RequestFailed, Transfer, TransferReady, with consecutive ids; for example Sin
        /// holds 12 to 15 and Sel holds 36 to 39. Dispatch calls are bound by these numbers, so
        /// inserting a member must not shift them.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(8)]
        int RequestPat();
        
        /// <summary>
        /// Every Failed and Ready member from here on takes an OnlineErrors value, which travels as
        /// its underlying integer, so the enum's numeric values must match the ones the control
        /// uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(9)]
        int RequestPatFailed(OnlineErrors ecOnlineError);
        
        /// <summary>
        /// TransferPat is the only Transfer member with four strings: a name, then three file paths
        /// for Sin, Jac and Set, in that order. All four are strings, so the compiler cannot catch
        /// two of them being swapped.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(10)]
        int TransferPat([MarshalAs(UnmanagedType.BStr)] string STR_PatternName, [MarshalAs(UnmanagedType.BStr)] string STR_SinFilePath, [MarshalAs(UnmanagedType.BStr)] string STR_JacFilePath, [MarshalAs(UnmanagedType.BStr)] string STR_SetFilePath);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(11)]
        int TransferPatReady(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(12)]
        int RequestSin();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(13)]
        int RequestSinFailed(OnlineErrors ecOnlineError);
        
        /// <summary>
        /// TransferSin, like the Jac, Set, Lib, Ord, Seq and Sel transfers, takes a file name first
        /// and a file path second; passing them in the other order still compiles.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(14)]
        int TransferSin([MarshalAs(UnmanagedType.BStr)] string STR_FileName, [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(15)]
        int TransferSinReady(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(16)]
        int RequestJac();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(17)]
        int RequestJacFailed(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(18)]
        int TransferJac([MarshalAs(UnmanagedType.BStr)] string STR_FileName, [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(19)]
        int TransferJacReady(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(20)]
        int RequestSet();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(21)]
        int RequestSetFailed(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(22)]
        int TransferSet([MarshalAs(UnmanagedType.BStr)] string STR_FileName, [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(23)]
        int TransferSetReady(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(24)]
        int RequestLib();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(25)]
        int RequestLibFailed(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(26)]
        int TransferLib([MarshalAs(UnmanagedType.BStr)] string STR_FileName, [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(27)]
        int TransferLibReady(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(28)]
        int RequestOrd();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(29)]
        int RequestOrdFailed(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(30)]
        int TransferOrd([MarshalAs(UnmanagedType.BStr)] string STR_FileName, [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(31)]
        int TransferOrdReady(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(32)]
        int RequestSeq();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(33)]
        int RequestSeqFailed(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(34)]
        int TransferSeq([MarshalAs(UnmanagedType.BStr)] string STR_FileName, [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(35)]
        int TransferSeqReady(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(36)]
        int RequestSel();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(37)]
        int RequestSelFailed(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(38)]
        int TransferSel([MarshalAs(UnmanagedType.BStr)] string STR_FileName, [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(39)]
        int TransferSelReady(OnlineErrors ecOnlineError);
        
        /// <summary>
        /// TransferBin picks its operation with a BinaryOperations enum value and takes only a
        /// path; this kind has a Ready partner at 41 but no Request members.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(40)]
        int TransferBin(BinaryOperations ecOperation, [MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(41)]
        int TransferBinReady(OnlineErrors ecOnlineError);
        
        /// <summary>
        /// TransferJal takes only a path, with no name argument, and has no Request members; its
        /// Ready partner follows at 43.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(42)]
        int TransferJal([MarshalAs(UnmanagedType.BStr)] string STR_FilePath);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(43)]
        int TransferJalReady(OnlineErrors ecOnlineError);
        
        /// <summary>
        /// The GetLoaded members sit at even ids 44 to 58, take no argument and return only an int.
        /// Each SetLoaded partner sits at the next odd id and takes the name as a BSTR; for example
        /// GetLoadedSeqName is 56 and SetLoadedSeqName is 57.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(44)]
        int GetLoadedPatName();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(45)]
        int SetLoadedPatName([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(46)]
        int GetLoadedSinName();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(47)]
        int SetLoadedSinName([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(48)]
        int GetLoadedJacName();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(49)]
        int SetLoadedJacName([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(50)]
        int GetLoadedSetName();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(51)]
        int SetLoadedSetName([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(52)]
        int GetLoadedLibName();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(53)]
        int SetLoadedLibName([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(54)]
        int GetLoadedOrdName();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(55)]
        int SetLoadedOrdName([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(56)]
        int GetLoadedSeqName();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(57)]
        int SetLoadedSeqName([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(58)]
        int GetLoadedSelName();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(59)]
        int SetLoadedSelName([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        
        /// <summary>
        /// GetPatternType returns a plain int while SetPatternType takes a PatternTypes value;
        /// casting the int back to PatternTypes is not range-checked in C#, so a number with no
        /// named member still converts.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(60)]
        int GetPatternType();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(61)]
        int SetPatternType(PatternTypes ecPatternType);
        
        /// <summary>
        /// TransferZip here and TransferZipLib at 66 each take a name and a zip file path, and each
        /// has a Ready member at the next id that takes OnlineErrors.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(62)]
        int TransferZip([MarshalAs(UnmanagedType.BStr)] string STR_Name, [MarshalAs(UnmanagedType.BStr)] string STR_ZipFilePath);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(63)]
        int TransferZipReady(OnlineErrors ecOnlineError);
        
        /// <summary>
        /// RequestYlc5 and RequestYlc5Failed sit at 64 and 65, between the two zip groups, and have
        /// no Transfer members, so this id block is not a four-member group like those above.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(64)]
        int RequestYlc5();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(65)]
        int RequestYlc5Failed(OnlineErrors ecOnlineError);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(66)]
        int TransferZipLib([MarshalAs(UnmanagedType.BStr)] string STR_Name, [MarshalAs(UnmanagedType.BStr)] string STR_ZipFilePath);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(67)]
        int TransferZipLibReady(OnlineErrors ecOnlineError);
        
        /// <summary>
        /// The four FTP setters at ids 68 to 71 return nothing, so the caller gets no result from
        /// them. The two string setters declare LPWStr marshaling where the earlier string
        /// parameters use BStr; keep each attribute as declared when editing.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(68)]
        void SetFtpKnitlanUsername([MarshalAs(UnmanagedType.LPWStr)] string STR_FtpKnitlanUsername);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(69)]
        void SetFtpKnitlanPassword([MarshalAs(UnmanagedType.LPWStr)] string STR_FtpKnitlanPassword);
        
        /// <summary>
        /// The port is a 16-bit signed short, so values above 32767 need an unchecked cast:
        /// unchecked((short)50000) gives -15536, since 50000 - 65536 = -15536.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(70)]
        void SetFtpKnitlanPort(short sFtpKnitlanPort);
        
        /// <summary>
        /// The flag is declared as an int, not a bool, so the caller passes the number directly and
        /// no bool conversion takes place.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(71)]
        void SetFtpKnitlanPassiveMode(int bFtpKnitlanPassiveMode);
        
        /// <summary>
        /// StartServer takes no arguments and returns the control's int result.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(72)]
        int StartServer();
        
        /// <summary>
        /// EnableLogfile takes a directory path as an LPWStr rather than a BSTR and returns an int
        /// result that callers must read themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(73)]
        int EnableLogfile([MarshalAs(UnmanagedType.LPWStr)] string STR_LogfileDir);
    }
}
