/*
 * Defines plain data holders, one per event of the Online component's event interface, each
 * carrying that event's arguments as public fields. Each constructor takes its arguments in the
 * order the fields are declared and stores them unchanged, with no checks, conversions or
 * defaults. The holders have no methods beyond their constructor, no base class and no shared
 * state. A caller fills one through its constructor, and readers take values straight from its
 * fields. Enum-typed fields use types nested in the Online class, so their meaning comes from that
 * class.
 */
using AxOnline;

namespace AxOnline
{

    /// <summary>
    /// EventArgs class for event ConnectionState
    /// </summary>
    public class _DOnlineEvents_ConnectionStateEvent
    {

        /// <summary>
        /// Stored exactly as passed. The field is public and not readonly, so any code holding the
        /// instance can reassign it after construction, and every other reader of that same
        /// instance then sees the new value.
        /// </summary>
        public Online.ConnectionStates eState;

        /// <summary>
        /// Kept as a raw int. This class attaches no meaning to it and sets no range, so zero and
        /// negative values are stored unchanged.
        /// </summary>
        public int lParam1;

        /// <summary>
        /// Null and empty strings pass through as given, because the constructor checks nothing
        /// before storing.
        /// </summary>
        public string sTR_Param2;

        /// <summary>
        /// This is the only constructor, so there is no parameterless form and object-initializer
        /// syntax alone cannot create the holder. Each parameter has the same name as its field,
        /// which is why the body must write this. on the left side; without it the parameter would
        /// just be assigned to itself.
        /// </summary>
        public _DOnlineEvents_ConnectionStateEvent(Online.ConnectionStates eState, int lParam1, string sTR_Param2)
        {
            this.eState = eState;
            this.lParam1 = lParam1;
            this.sTR_Param2 = sTR_Param2;
        }
    }

    /// <summary>
    /// EventArgs class for event ErrorEvent
    /// </summary>
    public class _DOnlineEvents_ErrorEventEvent
    {

        /// <summary>
        /// C# enums accept any value of their underlying type, so an integer cast to
        /// Online.ErrorCodes that names no defined member is stored here too. A switch over it then
        /// falls to its default branch.
        /// </summary>
        public Online.ErrorCodes eErrorCode;

        /// <summary>
        /// With no other constructor, an instance cannot exist without an error code supplied by
        /// the caller.
        /// </summary>
        public _DOnlineEvents_ErrorEventEvent(Online.ErrorCodes eErrorCode)
        {
            this.eErrorCode = eErrorCode;
        }
    }

    /// <summary>
    /// EventArgs class for event RequestDirectCmdEvent
    /// </summary>
    public class _DOnlineEvents_RequestDirectCmdEventEvent
    {

        /// <summary>
        /// The command text as passed in, with no trimming, parsing or null check.
        /// </summary>
        public string sTR_DirectCommand;

        /// <summary>
        /// Only the string reference is stored. Strings are immutable, so the stored text changes
        /// only if the field itself is reassigned.
        /// </summary>
        public _DOnlineEvents_RequestDirectCmdEventEvent(string sTR_DirectCommand)
        {
            this.sTR_DirectCommand = sTR_DirectCommand;
        }
    }

    /// <summary>
    /// EventArgs class for event RequestDirectCmdReadyEvent
    /// </summary>
    public class _DOnlineEvents_RequestDirectCmdReadyEventEvent
    {

        /// <summary>
        /// Named eError here, while every other holder carrying an Online.OnlineErrors value names
        /// that field ecOnlineError. Code that reads errors across holders must use each class's
        /// own field name.
        /// </summary>
        public Online.OnlineErrors eError;

        /// <summary>
        /// Transfer file as passed; nothing checks its existence or format.
        /// </summary>
        public string sTR_TransferFile;

        /// <summary>
        /// The error comes first here, unlike the holders that open with a title string, so callers
        /// must pass error, then file.
        /// </summary>
        public _DOnlineEvents_RequestDirectCmdReadyEventEvent(Online.OnlineErrors eError, string sTR_TransferFile)
        {
            this.eError = eError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event RequestPatReadyEvent
    /// </summary>
    public class _DOnlineEvents_RequestPatReadyEventEvent
    {

        /// <summary>
        /// This holder and the TransferPat holder are the only ones that carry three separate file
        /// paths besides a name.
        /// </summary>
        public string sTR_PatternName;

        /// <summary>
        /// Sits between the name and the paths, so in the constructor the enum separates the first
        /// string from the other three.
        /// </summary>
        public Online.OnlineErrors ecOnlineError;

        /// <summary>
        /// The three path fields are all strings and sit next to each other in the constructor. A
        /// call that passes them in the wrong order still compiles and stores each path under the
        /// wrong field.
        /// </summary>
        public string sTR_SinFilePath;

        public string sTR_JacFilePath;

        /// <summary>
        /// The last constructor argument. All five fields are set during construction, so none
        /// keeps its default null or zero unless the caller passes that value.
        /// </summary>
        public string sTR_SetFilePath;

        /// <summary>
        /// Assignment follows parameter position only. For example, new
        /// _DOnlineEvents_RequestPatReadyEventEvent(name, err, a, b, c) leaves sTR_SinFilePath as
        /// a, sTR_JacFilePath as b and sTR_SetFilePath as c.
        /// </summary>
        public _DOnlineEvents_RequestPatReadyEventEvent(string sTR_PatternName, Online.OnlineErrors ecOnlineError, string sTR_SinFilePath, string sTR_JacFilePath, string sTR_SetFilePath)
        {
            this.sTR_PatternName = sTR_PatternName;
            this.ecOnlineError = ecOnlineError;
            this.sTR_SinFilePath = sTR_SinFilePath;
            this.sTR_JacFilePath = sTR_JacFilePath;
            this.sTR_SetFilePath = sTR_SetFilePath;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferPatEvent
    /// </summary>
    public class _DOnlineEvents_TransferPatEventEvent
    {

        /// <summary>
        /// Same five fields in the same order as the RequestPatReady holder. The two types share no
        /// base class or interface, so one cannot be passed where the other is expected, and values
        /// must be copied field by field.
        /// </summary>
        public string sTR_PatternName;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_SinFilePath;

        public string sTR_JacFilePath;

        public string sTR_SetFilePath;

        /// <summary>
        /// Stores the references given; the path strings are not normalised or validated.
        /// </summary>
        public _DOnlineEvents_TransferPatEventEvent(string sTR_PatternName, Online.OnlineErrors ecOnlineError, string sTR_SinFilePath, string sTR_JacFilePath, string sTR_SetFilePath)
        {
            this.sTR_PatternName = sTR_PatternName;
            this.ecOnlineError = ecOnlineError;
            this.sTR_SinFilePath = sTR_SinFilePath;
            this.sTR_JacFilePath = sTR_JacFilePath;
            this.sTR_SetFilePath = sTR_SetFilePath;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferPatReadyEvent
    /// </summary>
    public class _DOnlineEvents_TransferPatReadyEventEvent
    {

        /// <summary>
        /// The sole payload of this holder; no name or path travels with it.
        /// </summary>
        public Online.OnlineErrors ecOnlineError;

        public _DOnlineEvents_TransferPatReadyEventEvent(Online.OnlineErrors ecOnlineError)
        {
            this.ecOnlineError = ecOnlineError;
        }
    }

    /// <summary>
    /// EventArgs class for event RequestSinReadyEvent
    /// </summary>
    public class _DOnlineEvents_RequestSinReadyEventEvent
    {

        /// <summary>
        /// Title, error and transfer file form the trio used by the request-ready and transfer
        /// holders for Sin, Jac, Set, Lib, Ord, Seq and Sel, and by RequestYlc5Ready. Each is a
        /// separate class that repeats the same field names.
        /// </summary>
        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// Like every holder here, it inherits Equals from object. Two instances with identical
        /// fields therefore compare unequal unless they are the same object.
        /// </summary>
        public _DOnlineEvents_RequestSinReadyEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferSinEvent
    /// </summary>
    public class _DOnlineEvents_TransferSinEventEvent
    {

        /// <summary>
        /// Title as passed; no default replaces a null value.
        /// </summary>
        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// ToString is inherited from object and returns the type name, not any field value, so
        /// logging the holder directly shows none of its data.
        /// </summary>
        public _DOnlineEvents_TransferSinEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferSinReadyEvent
    /// </summary>
    public class _DOnlineEvents_TransferSinReadyEventEvent
    {

        /// <summary>
        /// Only the error is kept; the title and file from the matching transfer holder are not
        /// repeated here.
        /// </summary>
        public Online.OnlineErrors ecOnlineError;

        public _DOnlineEvents_TransferSinReadyEventEvent(Online.OnlineErrors ecOnlineError)
        {
            this.ecOnlineError = ecOnlineError;
        }
    }

    /// <summary>
    /// EventArgs class for event RequestJacReadyEvent
    /// </summary>
    public class _DOnlineEvents_RequestJacReadyEventEvent
    {

        /// <summary>
        /// Field names match the Sin holders exactly, so code written against one reads the same
        /// names on the other. Each access is still bound to its own class at compile time.
        /// </summary>
        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// Both strings are stored without copying or checking, and the enum value is stored even
        /// if it names no defined member.
        /// </summary>
        public _DOnlineEvents_RequestJacReadyEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferJacEvent
    /// </summary>
    public class _DOnlineEvents_TransferJacEventEvent
    {

        /// <summary>
        /// Holds the title given to the TransferJac event. No link to the matching RequestJacReady
        /// instance exists in this class.
        /// </summary>
        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// The argument order is title, error, file, the same as the RequestJacReady holder. A call
        /// written for one type therefore needs only the type name changed to build the other.
        /// </summary>
        public _DOnlineEvents_TransferJacEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferJacReadyEvent
    /// </summary>
    public class _DOnlineEvents_TransferJacReadyEventEvent
    {

        public Online.OnlineErrors ecOnlineError;

        /// <summary>
        /// A single-argument constructor, like the other ready holders that carry nothing but an
        /// Online.OnlineErrors value.
        /// </summary>
        public _DOnlineEvents_TransferJacReadyEventEvent(Online.OnlineErrors ecOnlineError)
        {
            this.ecOnlineError = ecOnlineError;
        }
    }

    /// <summary>
    /// EventArgs class for event RequestSetReadyEvent
    /// </summary>
    public class _DOnlineEvents_RequestSetReadyEventEvent
    {

        /// <summary>
        /// Title for the RequestSetReady event, with the same name and position as in the other
        /// title-carrying holders.
        /// </summary>
        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// Only the references are stored, so two holders built from the same strings share those
        /// string objects.
        /// </summary>
        public _DOnlineEvents_RequestSetReadyEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferSetEvent
    /// </summary>
    public class _DOnlineEvents_TransferSetEventEvent
    {

        /// <summary>
        /// Same shape as the RequestSetReady holder, but the two are distinct types and cannot be
        /// assigned to one another.
        /// </summary>
        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        public _DOnlineEvents_TransferSetEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferSetReadyEvent
    /// </summary>
    public class _DOnlineEvents_TransferSetReadyEventEvent
    {

        public Online.OnlineErrors ecOnlineError;

        /// <summary>
        /// Nothing but the error value is captured.
        /// </summary>
        public _DOnlineEvents_TransferSetReadyEventEvent(Online.OnlineErrors ecOnlineError)
        {
            this.ecOnlineError = ecOnlineError;
        }
    }

    /// <summary>
    /// EventArgs class for event RequestLibReadyEvent
    /// </summary>
    public class _DOnlineEvents_RequestLibReadyEventEvent
    {

        /// <summary>
        /// Title string for the Lib request; empty and null are both accepted.
        /// </summary>
        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// The enum sits in the middle argument. Because both neighbours are strings, swapping
        /// title and file at a call site still compiles and stores them reversed.
        /// </summary>
        public _DOnlineEvents_RequestLibReadyEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferLibEvent
    /// </summary>
    public class _DOnlineEvents_TransferLibEventEvent
    {

        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// Copies each argument into the field of the same name and does nothing else.
        /// </summary>
        public _DOnlineEvents_TransferLibEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferLibReadyEvent
    /// </summary>
    public class _DOnlineEvents_TransferLibReadyEventEvent
    {

        public Online.OnlineErrors ecOnlineError;

        /// <summary>
        /// Stores the error only; there is no separate success flag, so any success or failure
        /// reading comes from the Online.OnlineErrors value itself.
        /// </summary>
        public _DOnlineEvents_TransferLibReadyEventEvent(Online.OnlineErrors ecOnlineError)
        {
            this.ecOnlineError = ecOnlineError;
        }
    }

    /// <summary>
    /// EventArgs class for event RequestOrdReadyEvent
    /// </summary>
    public class _DOnlineEvents_RequestOrdReadyEventEvent
    {

        /// <summary>
        /// Title for the Ord request, stored as given.
        /// </summary>
        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// Title, error, file order, as in the other request-ready holders.
        /// </summary>
        public _DOnlineEvents_RequestOrdReadyEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferOrdEvent
    /// </summary>
    public class _DOnlineEvents_TransferOrdEventEvent
    {

        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// Assigns all three fields. The class has no other members that could derive further data
        /// from them.
        /// </summary>
        public _DOnlineEvents_TransferOrdEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferOrdReadyEvent
    /// </summary>
    public class _DOnlineEvents_TransferOrdReadyEventEvent
    {

        public Online.OnlineErrors ecOnlineError;

        /// <summary>
        /// Error-only holder, constructed the same way as the other ready holders.
        /// </summary>
        public _DOnlineEvents_TransferOrdReadyEventEvent(Online.OnlineErrors ecOnlineError)
        {
            this.ecOnlineError = ecOnlineError;
        }
    }

    /// <summary>
    /// EventArgs class for event RequestSeqReadyEvent
    /// </summary>
    public class _DOnlineEvents_RequestSeqReadyEventEvent
    {

        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// Fills title, error and transfer file for the Seq request without validating any of them.
        /// </summary>
        public _DOnlineEvents_RequestSeqReadyEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferSeqEvent
    /// </summary>
    public class _DOnlineEvents_TransferSeqEventEvent
    {

        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// Identical in shape to the RequestSeqReady holder.
        /// </summary>
        public _DOnlineEvents_TransferSeqEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferSeqReadyEvent
    /// </summary>
    public class _DOnlineEvents_TransferSeqReadyEventEvent
    {

        public Online.OnlineErrors ecOnlineError;

        public _DOnlineEvents_TransferSeqReadyEventEvent(Online.OnlineErrors ecOnlineError)
        {
            this.ecOnlineError = ecOnlineError;
        }
    }

    /// <summary>
    /// EventArgs class for event RequestSelReadyEvent
    /// </summary>
    public class _DOnlineEvents_RequestSelReadyEventEvent
    {

        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// Title, error, file for the Sel request, each stored unchanged.
        /// </summary>
        public _DOnlineEvents_RequestSelReadyEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferSelEvent
    /// </summary>
    public class _DOnlineEvents_TransferSelEventEvent
    {

        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// The last of the title-error-file transfer holders in this group, with the same field
        /// names as the rest.
        /// </summary>
        public _DOnlineEvents_TransferSelEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferSelReadyEvent
    /// </summary>
    public class _DOnlineEvents_TransferSelReadyEventEvent
    {

        public Online.OnlineErrors ecOnlineError;

        /// <summary>
        /// Holds only the Sel transfer result code.
        /// </summary>
        public _DOnlineEvents_TransferSelReadyEventEvent(Online.OnlineErrors ecOnlineError)
        {
            this.ecOnlineError = ecOnlineError;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferBinEvent
    /// </summary>
    public class _DOnlineEvents_TransferBinEventEvent
    {

        /// <summary>
        /// The only holder in the file whose payload is an Online.BinaryOperations value. It
        /// carries no error field, unlike the TransferBinReady holder that follows.
        /// </summary>
        public Online.BinaryOperations ecOperation;

        public _DOnlineEvents_TransferBinEventEvent(Online.BinaryOperations ecOperation)
        {
            this.ecOperation = ecOperation;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferBinReadyEvent
    /// </summary>
    public class _DOnlineEvents_TransferBinReadyEventEvent
    {

        /// <summary>
        /// The Bin result is reported through this error field alone.
        /// </summary>
        public Online.OnlineErrors ecOnlineError;

        public _DOnlineEvents_TransferBinReadyEventEvent(Online.OnlineErrors ecOnlineError)
        {
            this.ecOnlineError = ecOnlineError;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferJalEvent
    /// </summary>
    public class _DOnlineEvents_TransferJalEventEvent
    {

        /// <summary>
        /// The error comes first and there is no title, unlike the other transfer holders that
        /// begin with a title string. The constructor follows the same order.
        /// </summary>
        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        public _DOnlineEvents_TransferJalEventEvent(Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferJalReadyEvent
    /// </summary>
    public class _DOnlineEvents_TransferJalReadyEventEvent
    {

        /// <summary>
        /// Stores only the Jal result code.
        /// </summary>
        public Online.OnlineErrors ecOnlineError;

        public _DOnlineEvents_TransferJalReadyEventEvent(Online.OnlineErrors ecOnlineError)
        {
            this.ecOnlineError = ecOnlineError;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferPatProgressEvent
    /// </summary>
    public class _DOnlineEvents_TransferPatProgressEventEvent
    {

        /// <summary>
        /// Typed by Online.ProgressStates and stored without any range check, so values cast from
        /// integers outside the defined members are kept as well.
        /// </summary>
        public Online.ProgressStates ecProgressState;

        public _DOnlineEvents_TransferPatProgressEventEvent(Online.ProgressStates ecProgressState)
        {
            this.ecProgressState = ecProgressState;
        }
    }

    /// <summary>
    /// EventArgs class for event GetLoadedPatNameReadyEvent
    /// </summary>
    public class _DOnlineEvents_GetLoadedPatNameReadyEventEvent
    {

        /// <summary>
        /// One of eight GetLoaded...NameReady holders: Pat, Sin, Jac, Set, Lib, Ord, Seq and Sel.
        /// Each has a single string field named sTR_Name and a one-argument constructor.
        /// </summary>
        public string sTR_Name;

        public _DOnlineEvents_GetLoadedPatNameReadyEventEvent(string sTR_Name)
        {
            this.sTR_Name = sTR_Name;
        }
    }

    /// <summary>
    /// EventArgs class for event GetLoadedSinNameReadyEvent
    /// </summary>
    public class _DOnlineEvents_GetLoadedSinNameReadyEventEvent
    {

        /// <summary>
        /// Same single-field shape as the Pat name holder; a null name is stored as null.
        /// </summary>
        public string sTR_Name;

        public _DOnlineEvents_GetLoadedSinNameReadyEventEvent(string sTR_Name)
        {
            this.sTR_Name = sTR_Name;
        }
    }

    /// <summary>
    /// EventArgs class for event GetLoadedJacNameReadyEvent
    /// </summary>
    public class _DOnlineEvents_GetLoadedJacNameReadyEventEvent
    {

        public string sTR_Name;

        public _DOnlineEvents_GetLoadedJacNameReadyEventEvent(string sTR_Name)
        {
            this.sTR_Name = sTR_Name;
        }
    }

    /// <summary>
    /// EventArgs class for event GetLoadedSetNameReadyEvent
    /// </summary>
    public class _DOnlineEvents_GetLoadedSetNameReadyEventEvent
    {

        /// <summary>
        /// Name string for the Set variant, stored without trimming.
        /// </summary>
        public string sTR_Name;

        public _DOnlineEvents_GetLoadedSetNameReadyEventEvent(string sTR_Name)
        {
            this.sTR_Name = sTR_Name;
        }
    }

    /// <summary>
    /// EventArgs class for event GetLoadedLibNameReadyEvent
    /// </summary>
    public class _DOnlineEvents_GetLoadedLibNameReadyEventEvent
    {

        public string sTR_Name;

        public _DOnlineEvents_GetLoadedLibNameReadyEventEvent(string sTR_Name)
        {
            this.sTR_Name = sTR_Name;
        }
    }

    /// <summary>
    /// EventArgs class for event GetLoadedOrdNameReadyEvent
    /// </summary>
    public class _DOnlineEvents_GetLoadedOrdNameReadyEventEvent
    {

        /// <summary>
        /// Name string for the Ord variant, stored unchanged.
        /// </summary>
        public string sTR_Name;

        public _DOnlineEvents_GetLoadedOrdNameReadyEventEvent(string sTR_Name)
        {
            this.sTR_Name = sTR_Name;
        }
    }

    /// <summary>
    /// EventArgs class for event GetLoadedSeqNameReadyEvent
    /// </summary>
    public class _DOnlineEvents_GetLoadedSeqNameReadyEventEvent
    {

        public string sTR_Name;

        public _DOnlineEvents_GetLoadedSeqNameReadyEventEvent(string sTR_Name)
        {
            this.sTR_Name = sTR_Name;
        }
    }

    /// <summary>
    /// EventArgs class for event GetLoadedSelNameReadyEvent
    /// </summary>
    public class _DOnlineEvents_GetLoadedSelNameReadyEventEvent
    {

        /// <summary>
        /// The last of the eight name holders; the same rules apply.
        /// </summary>
        public string sTR_Name;

        public _DOnlineEvents_GetLoadedSelNameReadyEventEvent(string sTR_Name)
        {
            this.sTR_Name = sTR_Name;
        }
    }

    /// <summary>
    /// EventArgs class for event GetPatternTypeReadyEvent
    /// </summary>
    public class _DOnlineEvents_GetPatternTypeReadyEventEvent
    {

        /// <summary>
        /// The Online.PatternTypes value as passed. Any value of the enum's underlying type is
        /// accepted.
        /// </summary>
        public Online.PatternTypes ecPatternType;

        public _DOnlineEvents_GetPatternTypeReadyEventEvent(Online.PatternTypes ecPatternType)
        {
            this.ecPatternType = ecPatternType;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferZipEvent
    /// </summary>
    public class _DOnlineEvents_TransferZipEventEvent
    {

        /// <summary>
        /// The first field is sTR_Name rather than sTR_Title as in the title-carrying holders, so
        /// code shared with those holders cannot read the same field name here.
        /// </summary>
        public string sTR_Name;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        /// <summary>
        /// The order is name, error, transfer file, and each argument is stored without checks.
        /// </summary>
        public _DOnlineEvents_TransferZipEventEvent(string sTR_Name, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Name = sTR_Name;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferZipReadyEvent
    /// </summary>
    public class _DOnlineEvents_TransferZipReadyEventEvent
    {

        /// <summary>
        /// Holds only the Zip result code.
        /// </summary>
        public Online.OnlineErrors ecOnlineError;

        public _DOnlineEvents_TransferZipReadyEventEvent(Online.OnlineErrors ecOnlineError)
        {
            this.ecOnlineError = ecOnlineError;
        }
    }

    /// <summary>
    /// EventArgs class for event RequestYlc5ReadyEvent
    /// </summary>
    public class _DOnlineEvents_RequestYlc5ReadyEventEvent
    {

        /// <summary>
        /// The same title-error-file trio as the other request-ready holders, here for Ylc5.
        /// </summary>
        public string sTR_Title;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        public _DOnlineEvents_RequestYlc5ReadyEventEvent(string sTR_Title, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Title = sTR_Title;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event UnknownTelegramEvent
    /// </summary>
    public class _DOnlineEvents_UnknownTelegramEventEvent
    {

        /// <summary>
        /// The telegram name as passed, stored even when null or empty.
        /// </summary>
        public string sTR_UnknownTelegramName;

        public _DOnlineEvents_UnknownTelegramEventEvent(string sTR_UnknownTelegramName)
        {
            this.sTR_UnknownTelegramName = sTR_UnknownTelegramName;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferZipLibEvent
    /// </summary>
    public class _DOnlineEvents_TransferZipLibEventEvent
    {

        /// <summary>
        /// Same fields and constructor order as the TransferZip holder: name, error, transfer file.
        /// </summary>
        public string sTR_Name;

        public Online.OnlineErrors ecOnlineError;

        public string sTR_TransferFile;

        public _DOnlineEvents_TransferZipLibEventEvent(string sTR_Name, Online.OnlineErrors ecOnlineError, string sTR_TransferFile)
        {
            this.sTR_Name = sTR_Name;
            this.ecOnlineError = ecOnlineError;
            this.sTR_TransferFile = sTR_TransferFile;
        }
    }

    /// <summary>
    /// EventArgs class for event TransferZipLibReadyEvent
    /// </summary>
    public class _DOnlineEvents_TransferZipLibReadyEventEvent
    {

        public Online.OnlineErrors ecOnlineError;

        /// <summary>
        /// The final holder in the file. Like every other, it stores its one argument and adds no
        /// behaviour.
        /// </summary>
        public _DOnlineEvents_TransferZipLibReadyEventEvent(Online.OnlineErrors ecOnlineError)
        {
            this.ecOnlineError = ecOnlineError;
        }
    }
}
