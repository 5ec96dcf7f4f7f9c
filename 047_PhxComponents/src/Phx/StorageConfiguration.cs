/*
 * Supplies fixed storage settings, a server port and a root directory path.
 */
namespace Phx;
internal static class StorageConfiguration
{
    public static int ServerPort { get { return 8902; } }

    public static string StorageRootDirectory { get { return @"C:\ProgramData\Dalranix Shared\Storages\"; } }
}
