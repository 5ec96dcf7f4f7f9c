/*
 * Network access kinds whose values start at one, with no zero member.
 */
namespace Sns
{
    public enum NetworkAccessType
    {
        File = 1,
        Ftp = 2,
        FileFpt = 3
    }
}
