using Phx.Platform.Serialization;

#if NET

using M1PlusExportAttribute = Phx.Platform.Serialization.M1PlusNativeExportAttribute;
using M1PlusImportAttribute = Phx.Platform.Serialization.M1PlusNativeImportAttribute;
using M1PlusExportOwner = Phx.Platform.Serialization.M1PlusNativeAttribute.MetaModuleType;

#else

using M1PlusExportAttribute = Phx.Platform.Serialization.M1PlusExportAttribute;
using M1PlusImportAttribute = Phx.Platform.Serialization.M1PlusImportAttribute;
using M1PlusExportOwner = Phx.Platform.Serialization.M1PlusAttribute.MetaModuleType;

#endif

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Ranges of aux symbols.
    /// </summary>
    [M1PlusExport(OwnerMetaModuleType = M1PlusExportOwner.Domain)] // also native for Method1.lib
    public enum SymbolAuxDefaults : short
    {
        /// <summary>
        /// Default symbol id. Symbol.
        /// </summary>
        DefaultSymbol = 1198,     
        
        /// <summary>
        /// The constrainer in CAD uses this symbol, if a symbol is not available - to indicate that symbols are missing.
        /// </summary>
        MissingSymbolsToDevelop = 1199        
    }
}
