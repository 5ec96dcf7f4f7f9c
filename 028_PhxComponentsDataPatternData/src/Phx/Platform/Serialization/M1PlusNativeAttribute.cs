using System;

namespace Phx.Platform.Serialization
{
    /// <summary>
    /// Base of the attributes that mark the enums of the pattern data which the native
    /// serialization (Method1.lib) exports and imports; they carry metadata only.
    /// </summary>
    public abstract class M1PlusNativeAttribute : Attribute
    {
        /// <summary>
        /// The meta module that owns an exported type.
        /// </summary>
        public enum MetaModuleType
        {
            Domain
        }
    }

    /// <summary>
    /// Marks an enum that the native serialization exports, owned by <see cref="OwnerMetaModuleType"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class M1PlusNativeExportAttribute : M1PlusNativeAttribute
    {
        public MetaModuleType OwnerMetaModuleType { get; set; }
    }

    /// <summary>
    /// Marks an enum that the native serialization imports.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class M1PlusNativeImportAttribute : M1PlusNativeAttribute
    {
    }
}
