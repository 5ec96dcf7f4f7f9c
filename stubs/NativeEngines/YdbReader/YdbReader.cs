// Stand-in for the native reader of the yarn database files (.ydb, a format of earlier versions
// that C++ code in no file reads), which 042 ImportYdb calls to bring a file's yarns into a
// pattern project or into the yarn repository. It reads no file and finds no yarn, so nothing is
// added.
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;

internal partial class Module1
{
    internal static void ImportYdbToProject(IPatternProjectData data, string fileName)
    {
    }

    internal static void ImportYdbToDatabase(IRepositoryProvider repositoryProvider, string fileName)
    {
    }
}
