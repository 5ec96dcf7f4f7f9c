using System;

namespace Phx;

/// <summary>
/// Provides a mapping attribute to export C# Enum to C++/CLI enum for the sake of native calls of same values as well as stay on C++/CLI enum class definition
/// </summary>
/// <remarks>
/// In case of CpsKernel this Attribute is used when setting>Voice>Languages in project settings to know which enum types to export as C++/CLI style - see cpskernel.exe.config
/// </remarks>
[AttributeUsage(AttributeTargets.Enum)]
public sealed class EnumNativeExportAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EnumNativeExportAttribute"/> with AsEnumClass = true class.
    /// </summary>
    public EnumNativeExportAttribute()
    {
        // The parameterless form exports as an enum class by default.
        this.AsEnumClass = true;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EnumNativeExportAttribute"/> class.
    /// </summary>
    /// <param name="asEnumClass">if set to <see langword="true" /> [as enum class].</param>
    public EnumNativeExportAttribute(bool asEnumClass)
    {
        // Pass false to export as a plain C++/CLI enum instead of an enum class.
        this.AsEnumClass = asEnumClass;
    }

    /// <summary>
    /// Gets a value indicating whether [as enum class] when exporting Enum to C++/CLI declaration.
    /// </summary>
    public bool AsEnumClass { get; }
}
