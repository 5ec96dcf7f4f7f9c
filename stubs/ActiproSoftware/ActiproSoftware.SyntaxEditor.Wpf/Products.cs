// Stand-in for ActiproSoftware.Products.SyntaxEditor: the syntax editor's custom strings (SR, SRName).
using System.Collections.Generic;

namespace ActiproSoftware.Products.SyntaxEditor
{
    public static class SR
    {
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static void SetCustomString(string name, string value) => strings[name] = value;

        /// <summary>The custom string set under the name, else the name itself.</summary>
        public static string GetString(string name) => strings.TryGetValue(name, out var value) ? value : name;
    }

    /// <summary>The names of the syntax editor's strings; the callers set none of them.</summary>
    public enum SRName
    {
    }
}
