/*
 * Declares one static, writable string shared across the assembly.
 */
namespace Phx.Components.Data.PatternData.PatternProject
{
    internal static class SchemaLock
    {
        public static string StoryStreamLockName = string.Empty;
    }
}
