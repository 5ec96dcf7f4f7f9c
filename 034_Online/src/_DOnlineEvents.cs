/*
 * Declares the set of callbacks that a COM component raises to its managed host. A host object
 * that implements this interface receives connection state, error codes, file request and transfer
 * results, transfer progress, loaded-name replies and unknown telegram names. No method has a
 * managed body: the interop layer delivers each incoming call to the sink by its DispId and
 * converts every BSTR argument into a managed string. Several handler delegate types elsewhere in
 * this namespace repeat these signatures parameter for parameter.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Online
{
    /// <summary>
    /// The Guid is the interface identity that a COM connection point checks when a sink is
    /// advised, so changing or regenerating it stops all delivery. ComImport marks the interface as
    /// defined by an external type library rather than by managed code. The members carry DispIds 1
    /// to 66 with no gaps, and callers select a method by that number. Renaming a member is
    /// therefore harmless, while renumbering one, or changing its parameter list, breaks delivery
    /// of that event.
    /// </summary>
    [Guid("BD8CC0CB-7A82-4D21-8C42-FD19B82489F3")]
    [TypeLibType(4096)]
    [ComImport]
    [InterfaceType(2)]
    public interface _DOnlineEvents
    {
        /// <summary>
        /// PreserveSig keeps the declared void signature, so no HRESULT is turned into an
        /// exception. The InternalCall/Runtime MethodImpl means the runtime's interop layer
        /// supplies the body. Both attributes hold for every member below. This event passes a
        /// ConnectionStates value together with an int and a BSTR string.
        /// </summary>
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(1)]
        void ConnectionState(ConnectionStates eState, int lParam1, [MarshalAs(UnmanagedType.BStr)] string STR_Param2);
        /// <summary>
        /// Reports an ErrorCodes value, a different type from the OnlineErrors value that the
        /// request and transfer events carry.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void ErrorEvent(ErrorCodes eErrorCode);
        /// <summary>
        /// Passes one command string in. The event at DispId 4 then carries an OnlineErrors value
        /// and a transfer file path.
        /// </summary>
        [DispId(3)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RequestDirectCmdEvent([MarshalAs(UnmanagedType.BStr)] string STR_DirectCommand);
        [DispId(4)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RequestDirectCmdReadyEvent(OnlineErrors eError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        /// <summary>
        /// Opens the Pat group, which differs from the other file kinds. Its request-ready and
        /// transfer events carry a pattern name, an OnlineErrors value and three separate paths
        /// named for Sin, Jac and Set files, instead of one transfer file.
        /// </summary>
        [PreserveSig]
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RequestPatEvent();
        /// <summary>
        /// Arguments arrive by position in the order name, error, Sin path, Jac path, Set path. A
        /// handler that swaps two of the string parameters would silently receive the wrong paths,
        /// because all of them are BSTRs.
        /// </summary>
        [DispId(6)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RequestPatReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_PatternName, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_SinFilePath, [MarshalAs(UnmanagedType.BStr)] string STR_JacFilePath, [MarshalAs(UnmanagedType.BStr)] string STR_SetFilePath);
        /// <summary>
        /// Takes the same five arguments in the same order as RequestPatReadyEvent at DispId 6.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void TransferPatEvent([MarshalAs(UnmanagedType.BStr)] string STR_PatternName, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_SinFilePath, [MarshalAs(UnmanagedType.BStr)] string STR_JacFilePath, [MarshalAs(UnmanagedType.BStr)] string STR_SetFilePath);
        /// <summary>
        /// Closes the Pat transfer with only an OnlineErrors value, without names or paths.
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void TransferPatReadyEvent(OnlineErrors ecOnlineError);
        /// <summary>
        /// From here the kinds Sin, Jac, Set, Lib, Ord, Seq and Sel each repeat four events in
        /// DispId order. These are a request with no arguments, a request-ready and a transfer that
        /// both take title, error and transfer file, and a transfer-ready that takes only the
        /// error. Sin uses DispIds 9 to 12.
        /// </summary>
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void RequestSinEvent();
        /// <summary>
        /// STR_Title comes before the error and STR_TransferFile after it. Every request-ready and
        /// transfer event of this block keeps that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        [DispId(10)]
        void RequestSinReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [DispId(11)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void TransferSinEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        /// <summary>
        /// Like every transfer-ready event in the block, it carries no file, so a handler that
        /// needs the path has to keep it from the preceding transfer event.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void TransferSinReadyEvent(OnlineErrors ecOnlineError);
        /// <summary>
        /// Jac group, DispIds 13 to 16, with the same shape as Sin.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        [DispId(13)]
        void RequestJacEvent();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        [DispId(14)]
        void RequestJacReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(15)]
        void TransferJacEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        [DispId(16)]
        void TransferJacReadyEvent(OnlineErrors ecOnlineError);
        /// <summary>
        /// Set group, DispIds 17 to 20, with the same shape as Sin.
        /// </summary>
        [DispId(17)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RequestSetEvent();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        [DispId(18)]
        void RequestSetReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(19)]
        [PreserveSig]
        void TransferSetEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [DispId(20)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void TransferSetReadyEvent(OnlineErrors ecOnlineError);
        /// <summary>
        /// Lib group, DispIds 21 to 24, with the same shape as Sin.
        /// </summary>
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(21)]
        void RequestLibEvent();
        [DispId(22)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RequestLibReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [PreserveSig]
        [DispId(23)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void TransferLibEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        [DispId(24)]
        void TransferLibReadyEvent(OnlineErrors ecOnlineError);
        /// <summary>
        /// Ord group, DispIds 25 to 28, with the same shape as Sin.
        /// </summary>
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(25)]
        void RequestOrdEvent();
        [DispId(26)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void RequestOrdReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [PreserveSig]
        [DispId(27)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void TransferOrdEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [DispId(28)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void TransferOrdReadyEvent(OnlineErrors ecOnlineError);
        /// <summary>
        /// Seq group, DispIds 29 to 32, with the same shape as Sin.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(29)]
        [PreserveSig]
        void RequestSeqEvent();
        [DispId(30)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RequestSeqReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(31)]
        [PreserveSig]
        void TransferSeqEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [DispId(32)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void TransferSeqReadyEvent(OnlineErrors ecOnlineError);
        /// <summary>
        /// Sel group, DispIds 33 to 36, the last kind that follows the four-event pattern.
        /// </summary>
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(33)]
        void RequestSelEvent();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(34)]
        [PreserveSig]
        void RequestSelReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [DispId(35)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void TransferSelEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [DispId(36)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void TransferSelReadyEvent(OnlineErrors ecOnlineError);
        /// <summary>
        /// The Bin transfer takes a BinaryOperations value instead of a title or a file. Its ready
        /// event at DispId 38 returns only an OnlineErrors value.
        /// </summary>
        [DispId(37)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void TransferBinEvent(BinaryOperations ecOperation);
        [DispId(38)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void TransferBinReadyEvent(OnlineErrors ecOnlineError);
        /// <summary>
        /// Jal has no request events. Its transfer puts the error first and the file second, with
        /// no title, unlike the file kinds above.
        /// </summary>
        [DispId(39)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void TransferJalEvent(OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [DispId(40)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void TransferJalReadyEvent(OnlineErrors ecOnlineError);
        /// <summary>
        /// The only progress callback in the interface carries a ProgressStates value, and it
        /// exists for Pat alone; no other kind has a progress event.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        [DispId(41)]
        void TransferPatProgressEvent(ProgressStates ecProgressState);
        /// <summary>
        /// Name queries follow for Pat, Sin, Jac, Set, Lib, Ord, Seq and Sel, in that order, at
        /// DispIds 42 to 57. Each event without arguments is followed by a ready event that carries
        /// one BSTR name.
        /// </summary>
        [DispId(42)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void GetLoadedPatNameEvent();
        /// <summary>
        /// A null BSTR reaches managed code as a null string, so a handler has to allow STR_Name to
        /// be null.
        /// </summary>
        [DispId(43)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void GetLoadedPatNameReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        [DispId(44)]
        void GetLoadedSinNameEvent();
        [DispId(45)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void GetLoadedSinNameReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        [PreserveSig]
        [DispId(46)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetLoadedJacNameEvent();
        [DispId(47)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void GetLoadedJacNameReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        [DispId(48)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetLoadedSetNameEvent();
        [DispId(49)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetLoadedSetNameReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(50)]
        void GetLoadedLibNameEvent();
        [DispId(51)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void GetLoadedLibNameReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        [DispId(52)]
        void GetLoadedOrdNameEvent();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        [DispId(53)]
        void GetLoadedOrdNameReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        [DispId(54)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetLoadedSeqNameEvent();
        [DispId(55)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        void GetLoadedSeqNameReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(56)]
        void GetLoadedSelNameEvent();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(57)]
        [PreserveSig]
        void GetLoadedSelNameReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Name);
        /// <summary>
        /// Pattern type query. Its ready event at DispId 59 carries a PatternTypes value rather
        /// than a string.
        /// </summary>
        [PreserveSig]
        [DispId(58)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetPatternTypeEvent();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        [DispId(59)]
        void GetPatternTypeReadyEvent(PatternTypes ecPatternType);
        /// <summary>
        /// The Zip transfer uses STR_Name, not STR_Title, before the error and the file, and Zip
        /// has no request events.
        /// </summary>
        [PreserveSig]
        [DispId(60)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void TransferZipEvent([MarshalAs(UnmanagedType.BStr)] string STR_Name, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        [DispId(61)]
        void TransferZipReadyEvent(OnlineErrors ecOnlineError);
        /// <summary>
        /// Ylc5 has only the two request events, at DispIds 62 and 63. Its request-ready event uses
        /// the same title, error and file order as the file kinds, and Ylc5 has no transfer pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(62)]
        [PreserveSig]
        void RequestYlc5Event();
        [DispId(63)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RequestYlc5ReadyEvent([MarshalAs(UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        /// <summary>
        /// Carries a single string, with no error value or file path alongside it.
        /// </summary>
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(64)]
        void UnknownTelegramEvent([MarshalAs(UnmanagedType.BStr)] string STR_UnknownTelegramName);
        /// <summary>
        /// Mirrors TransferZipEvent at DispIds 65 and 66, with the same name, error and file order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [PreserveSig]
        [DispId(65)]
        void TransferZipLibEvent([MarshalAs(UnmanagedType.BStr)] string STR_Name, OnlineErrors ecOnlineError, [MarshalAs(UnmanagedType.BStr)] string STR_TransferFile);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(66)]
        [PreserveSig]
        void TransferZipLibReadyEvent(OnlineErrors ecOnlineError);
    }
}
