using System.Collections.Generic;

namespace System.Xml.Linq
{
    /// <summary>
    /// Turns element and attribute names into their <see cref="XmlKind"/> and back.
    /// </summary>
    internal static class XmlKinds
    {
        private static readonly Dictionary<XmlKind, string> s_names = BuildNames();

        /// <summary>
        /// The kind of a name: for each character c, h = (h + c) * 149, in 32-bit arithmetic.
        /// </summary>
        public static XmlKind Of(string name)
        {
            unchecked
            {
                int hash = 0;
                foreach (char c in name)
                {
                    hash = (hash + c) * 149;
                }

                return (XmlKind)hash;
            }
        }

        /// <summary>
        /// The name that a kind stands for: of the members with this value, the one whose own name
        /// hashes to it (so an alias such as Version gives "v").
        /// </summary>
        public static string NameOf(XmlKind kind)
        {
            return s_names.TryGetValue(kind, out string name) ? name : kind.ToString();
        }

        private static Dictionary<XmlKind, string> BuildNames()
        {
            var names = new Dictionary<XmlKind, string>();
            foreach (string name in Enum.GetNames(typeof(XmlKind)))
            {
                XmlKind kind = Of(name);
                if ((XmlKind)Enum.Parse(typeof(XmlKind), name) == kind)
                {
                    names[kind] = name;
                }
            }

            return names;
        }
    }
}
