namespace Phx.Components.UserTemplateEditor
{
    // The smartcard runtime's numbers as the program's start handles them. The message ids and
    // return codes are the ones the other starts pass and test as numbers (030_CpsScripting's
    // Program, the core's LicenseManager): message texts 0 and 31551-31558; return 0 no error,
    // 10 incompatible interprocess data, 7 and 8 image update needed, 1 and 9 no valid card.

    /// <summary>
    /// The ids of the message texts the program gives the smartcard runtime (AddPhxMessageText).
    /// </summary>
    internal enum SystemMessage : uint
    {
        /// <summary>The caption of the runtime's messages (the version text).</summary>
        Null = 0,
        InsertCard = 31551,
        CardLimit = 31552,
        CardInvalid = 31553,
        ReaderNotFound = 31554,
        ApiNotFound = 31555,
        CardNotAvailable = 31556,
        CardInitFailed = 31557,
        CardChanged = 31558,
    }

    /// <summary>
    /// The return codes of the runtime's Startup that the start tells apart.
    /// </summary>
    internal static class SmartcardError
    {
        public const int NoError = 0;
        public const int SCARD_E_UNKNOWN_READER = 1;
        public const int ApiNotInitializedError = 7;
        public const int InvalidParameterError = 8;
        public const int MultipleReaderError = 9;
        public const int SCARD_E_INVALID_PARAMETER = 10;
    }

    /// <summary>
    /// The licence bits of the runtime's Startup that open this program (a product's bit is 1
    /// shifted by its licence entry id, as the LicenseManager forms it). Cad is the bit besides
    /// the auto create one (2) that the scripting console's mask 20 accepts; the editor's own bit
    /// is chosen (the next one): no file gives it.
    /// </summary>
    [System.Flags]
    internal enum SmartcardBits
    {
        Cad = 1 << 4,
        UserTemplateEditor = 1 << 5,
    }
}
