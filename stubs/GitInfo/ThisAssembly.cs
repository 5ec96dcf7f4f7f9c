// Stand-in for the ThisAssembly class that the GitInfo build package generates into the assembly
// that uses it (the version of the build from its git repository). That package is not served here;
// the core compiles this file itself. The values come from the core assembly's version (Major,
// Minor, Build as the semantic version, Revision as the commit count); there is no base tag.

internal static partial class ThisAssembly
{
    private static readonly System.Version AssemblyVersion = typeof(ThisAssembly).Assembly.GetName().Version ?? new System.Version(0, 0, 0, 0);

    internal static partial class Git
    {
        /// <summary>The tag the version is based on; none here.</summary>
        internal static readonly string BaseTag = string.Empty;

        /// <summary>Commits since the base version.</summary>
        internal static readonly string Commits = AssemblyVersion.Revision.ToString();

        internal static partial class BaseVersion
        {
            internal static readonly string SemVer = $"{AssemblyVersion.Major}.{AssemblyVersion.Minor}.{AssemblyVersion.Build}";
        }

        internal static partial class SemVer
        {
            internal static readonly string Major = AssemblyVersion.Major.ToString();
            internal static readonly string Minor = AssemblyVersion.Minor.ToString();
            internal static readonly string Patch = AssemblyVersion.Build.ToString();
        }
    }
}
