using Phx.Components.Data.PatternData.Yarn.Elements;
using JetBrains.Annotations;
using System;
using System.Data.SqlTypes;
using System.Linq;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.Yarn
{
    /// <summary>
    /// Interface for native adaption of yarn cache for updating yarns without OnlineApp reboot
    /// </summary>
    [Guid("3CCB1E07-F8FA-494A-BC3D-6DBEE490BD77")]
    [Singleton]
    public interface IYarnNativeCache
    {
        /// <summary>
        /// Adds or updates a yarn within the C++ Yarn cache
        /// </summary>
        /// <param name="element"></param>
        void AddOrUpdateElement(IYarnBaseElementData element);

        /// <summary>
        /// Loads an texture from a native C++ cache.
        /// </summary>
        /// <returns>Returns null or the requested image</returns>
        IFileImportResult LoadImageFromFile(string filePath);
    }
}
