/*
 * Declares the delegate types whose signatures define every event payload in the Online namespace,
 * one delegate per event, each returning void. Most come in pairs: a plain delegate, often
 * parameterless for the Request and Get kinds, and a matching Ready delegate that carries the
 * outcome as an OnlineErrors value plus strings such as a title and a transfer file path. Every
 * string parameter is marked to marshal as a COM BSTR when the delegate crosses into or out of
 * native code, and every type is marked ComVisible(false) so it is left out of what COM clients
 * see. Because nothing is returned, a handler can report back only through state or calls outside
 * these signatures.
 */
namespace Online
{
    /// <summary>
    /// The Get and Request delegates that take no parameters leave a subscriber only the fact that
    /// the event fired, and any data comes with the matching Ready delegate, here the one that
    /// follows.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_GetLoadedSinNameEventEventHandler();
    /// <summary>
    /// MarshalAs BStr affects only native transitions; a managed raiser invoking this delegate
    /// passes the string reference as is, so a null name reaches the handler as null rather than as
    /// an empty BSTR.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_GetLoadedSinNameReadyEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Name);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_GetPatternTypeEventEventHandler();
    /// <summary>
    /// Carries its result as a PatternTypes value instead of a string, the only delegate in this
    /// set that uses that type.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_GetPatternTypeReadyEventEventHandler(PatternTypes ecPatternType);
    /// <summary>
    /// Unlike the other Request delegates, this one takes an input, the direct command text, so a
    /// handler can see what was asked for.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestDirectCmdEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_DirectCommand);
    /// <summary>
    /// The parameter order here is error first and file second, which differs from the title,
    /// error, file layout of the other Ready delegates, so a handler copied from one of those will
    /// not compile against this type.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestDirectCmdReadyEventEventHandler(OnlineErrors eError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestJacEventEventHandler();
    /// <summary>
    /// Sets the three-part layout shared by many delegates below: a title string, an OnlineErrors
    /// value, then a transfer file string.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestJacReadyEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestLibEventEventHandler();
    /// <summary>
    /// The Ready delegates for Lib, Ord, Sel, Seq, Set, Sin and Ylc5 all repeat the title, error,
    /// file signature exactly. Because title and file are both strings, a handler that swaps them
    /// still compiles, so argument positions must be checked by hand.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestLibReadyEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestOrdEventEventHandler();
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestOrdReadyEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestPatEventEventHandler();
    /// <summary>
    /// The Pat variant extends the layout to five parameters: a pattern name, the error, then three
    /// separate path strings named for Sin, Jac and Set files, in that fixed order, and all four
    /// strings marshal independently as BSTRs.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestPatReadyEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_PatternName, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_SinFilePath, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_JacFilePath, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_SetFilePath);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestSelEventEventHandler();
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestSelReadyEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestSeqEventEventHandler();
    /// <summary>
    /// Same title, error, file shape as the other Ready delegates; the types must stay identical if
    /// one handler method is meant to serve several of them.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestSeqReadyEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestSetEventEventHandler();
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestSetReadyEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestSinEventEventHandler();
    /// <summary>
    /// Identical in shape to the Request Ready delegates above; only the delegate type differs, so
    /// subscribers bind to it by signature alone.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestSinReadyEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestYlc5EventEventHandler();
    /// <summary>
    /// Ylc5 follows the same layout; its name is kept as declared.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_RequestYlc5ReadyEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    /// <summary>
    /// The Bin transfer delegate takes a BinaryOperations value instead of the title, error, file
    /// triple, so its handlers are not interchangeable with those of the other Transfer delegates.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferBinEventEventHandler(BinaryOperations ecOperation);
    /// <summary>
    /// Each Transfer Ready delegate carries only an OnlineErrors value, so any file or title
    /// information has to be taken from the earlier Transfer delegate for the same kind.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferBinReadyEventEventHandler(OnlineErrors ecOnlineError);
    /// <summary>
    /// Has the same parameter list as the Jac Request Ready delegate, so one method can be
    /// subscribed to both; the two delegate types still cannot be assigned to each other directly.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferJacEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferJacReadyEventEventHandler(OnlineErrors ecOnlineError);
    /// <summary>
    /// The Jal transfer delegate has no title parameter and takes the error first, then the file,
    /// matching the direct command Ready layout rather than the triple.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferJalEventEventHandler(OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferJalReadyEventEventHandler(OnlineErrors ecOnlineError);
    /// <summary>
    /// Lib, Ord, Sel, Seq, Set and Sin transfer delegates below all use the title, error, file
    /// triple followed by a Ready delegate that carries only the error.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferLibEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferLibReadyEventEventHandler(OnlineErrors ecOnlineError);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferOrdEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferOrdReadyEventEventHandler(OnlineErrors ecOnlineError);
    /// <summary>
    /// Matches the five-parameter Pat Request Ready signature parameter for parameter, so a single
    /// handler can serve both.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferPatEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_PatternName, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_SinFilePath, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_JacFilePath, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_SetFilePath);
    /// <summary>
    /// The only delegate here that takes a ProgressStates value, separate from the Pat transfer and
    /// its Ready delegate, which carry no progress data.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferPatProgressEventEventHandler(ProgressStates ecProgressState);
    /// <summary>
    /// Carries only the error, like every other Transfer Ready delegate.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferPatReadyEventEventHandler(OnlineErrors ecOnlineError);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferSelEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferSelReadyEventEventHandler(OnlineErrors ecOnlineError);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferSeqEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferSeqReadyEventEventHandler(OnlineErrors ecOnlineError);
    /// <summary>
    /// Same triple as the other Transfer delegates; changing any parameter type here breaks every
    /// handler method bound to it.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferSetEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferSetReadyEventEventHandler(OnlineErrors ecOnlineError);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferSinEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Title, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferSinReadyEventEventHandler(OnlineErrors ecOnlineError);
    /// <summary>
    /// Uses STR_Name in the first slot where the others use a title; the type and position are the
    /// same, so a handler written for the triple shape binds without change.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferZipEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Name, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    /// <summary>
    /// The ZipLib variant has the same signature as the Zip delegate above; the two exist as
    /// separate types, so subscriptions to one do not receive calls made through the other.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferZipLibEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_Name, OnlineErrors ecOnlineError, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_TransferFile);
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferZipLibReadyEventEventHandler(OnlineErrors ecOnlineError);
    /// <summary>
    /// Declared after the ZipLib Ready delegate; the order of declarations in this file has no
    /// effect on behavior.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_TransferZipReadyEventEventHandler(OnlineErrors ecOnlineError);
    /// <summary>
    /// Carries only the telegram name as a BSTR-marshaled string and no OnlineErrors value, so a
    /// handler learns what was received but gets no error code with it.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DOnlineEvents_UnknownTelegramEventEventHandler([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string STR_UnknownTelegramName);
}
