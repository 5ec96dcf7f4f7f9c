using System;
using System.Globalization;
using System.IO;

namespace Phx.Components.Infrastructure.Development;

/// <summary>
/// The program's build information that the start page shows (declared nowhere; written from the
/// start page's reads): the release is the program's version; a build here is no sprint build (no
/// sprint name); the last build date and its calendar week are those of the core assembly's file.
/// </summary>
public static class BuildInfo
{
    public static string Sprint => string.Empty;

    public static string Release => Phx.Version.VersionString;

    public static string LastBuildDate => BuildDate.ToShortDateString();

    public static string CalendarWeek => ISOWeek.GetWeekOfYear(BuildDate).ToString(CultureInfo.InvariantCulture);

    private static DateTime BuildDate => File.GetLastWriteTime(typeof(BuildInfo).Assembly.Location);
}
