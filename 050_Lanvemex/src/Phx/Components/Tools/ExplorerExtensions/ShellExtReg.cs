using System;
using Microsoft.Win32;

namespace Phx.Components.Tools.ExplorerExtensions
{
    /// <summary>
    /// Registers the info tip providers with the Windows shell: the shell asks the handler whose
    /// class id stands under HKEY_CLASSES_ROOT\&lt;extension&gt;\shellex\{IQueryInfo} for the tool
    /// tip of a file of that extension.
    /// </summary>
    public static class ShellExtReg
    {
        /// <summary>
        /// The interface id of IQueryInfo, the key under shellex that names the info tip handler.
        /// </summary>
        private const string QueryInfoKey = "{00021500-0000-0000-C000-000000000046}";

        /// <summary>
        /// Makes the class <paramref name="clsid"/> the info tip handler of the files of
        /// <paramref name="fileType"/> (an extension like ".smd").
        /// </summary>
        public static void RegisterShellExtInfotipHandler(Guid clsid, string fileType)
        {
            if (string.IsNullOrEmpty(fileType))
            {
                throw new ArgumentException("The file type must be given.", nameof(fileType));
            }

            using RegistryKey key = Registry.ClassesRoot.CreateSubKey($@"{fileType}\shellex\{QueryInfoKey}");
            key.SetValue(null, clsid.ToString("B"));
        }

        /// <summary>
        /// Removes the info tip handler of the files of <paramref name="fileType"/>.
        /// </summary>
        public static void UnregisterShellExtInfotipHandler(string fileType)
        {
            if (string.IsNullOrEmpty(fileType))
            {
                throw new ArgumentException("The file type must be given.", nameof(fileType));
            }

            Registry.ClassesRoot.DeleteSubKeyTree($@"{fileType}\shellex\{QueryInfoKey}", false);
        }
    }
}
