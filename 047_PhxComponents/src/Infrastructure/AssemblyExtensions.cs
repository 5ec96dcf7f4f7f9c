using System.Linq;

namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// Names the product's assemblies in full, as Assembly.Load and Assembly.FullName give them.
    /// </summary>
    public static class AssemblyExtensions
    {
        /// <summary>
        /// Gives the full name of a product assembly from its simple name, with the version and
        /// public key token of the assembly holding this class, which all product assemblies
        /// share: "Dalranix.Cps.Theme" gives "Dalranix.Cps.Theme, Version=1.2.3.4, Culture=neutral,
        /// PublicKeyToken=null" for an unsigned build of version 1.2.3.4.
        /// </summary>
        public static string FormatFullQualifiedName(this string assemblyName)
        {
            var name = typeof(AssemblyExtensions).Assembly.GetName();
            var token = name.GetPublicKeyToken();
            var tokenText = token == null || token.Length == 0 ? "null" : string.Concat(token.Select(b => b.ToString("x2")));
            return assemblyName + ", Version=" + name.Version + ", Culture=neutral, PublicKeyToken=" + tokenText;
        }
    }
}
