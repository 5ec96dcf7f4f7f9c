/*
 * Builds both headers once, when the type is first used: Header joins five text pieces with the
 * platform newline, and FullHeader puts one more line before it.
 */
using global::System;

internal static class MessageTexts
{
    public static string Header;

    public static string FullHeader;

    static MessageTexts()
    {
        Header = ds.aqd(132735657) + global::System.Environment.NewLine + ds.aqd(132735736) + global::System.Environment.NewLine + ds.aqd(132735499) + global::System.Environment.NewLine + ds.aqd(132735558) + global::System.Environment.NewLine + ds.aqd(132735902);
        FullHeader = ds.aqd(132735885) + global::System.Environment.NewLine + Header;
    }

    public static string FormatText(string format, object[] args)
    {
        return string.Format(format, args);
    }
}
