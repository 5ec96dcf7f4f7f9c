using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData;

[Guid("E84CD744-1F2F-42D4-85D1-B29CC5C074BC")]
public interface IStorageSchema
{
    /// <summary>
    /// SchemaVersion is the text form and SchemaVersionNumeric its numeric form; CompareToCurrent
    /// compares against the numeric form.
    /// </summary>
    string SchemaVersion { get; }
    double SchemaVersionNumeric { get; }
    string SchemaTitle { get; }

    /// <summary>
    /// Looks up the version number for a schema id enum, for example SchemaIds.EdgingType.
    /// </summary>
    int this[System.Enum id] { get; }

    int GetVersion(System.Enum id);

    /// <summary>
    /// Returns false when the requested version could not be loaded; callers must check it before
    /// saving.
    /// </summary>
    bool LoadSchema(string version);

    bool LoadLatestSchema();

    string LatestSchemaVersion { get; }

    string MinimalSupportedSoftwareVersion { get; }

    /// <summary>
    /// Only a flag on the schema; the shown code does not say how it changes saved names.
    /// </summary>
    bool IsShortName { get; set; }

    /// <summary>
    /// On <see langword="false" />, compatibility of changed versions in terms of storage is ignored (will be set to latest schema). 
    /// On <see langword="true" />, <see cref="PowerFixTargetbilityException" /> may be thrown!
    /// Default value of <see cref="IsTargetNative" /> is <see langword="true" />.
    /// </summary>
    bool IsTargetNative { get; set; }

    /// <summary>
    /// Compare <see langword="this" /> <see cref="SchemaVersionNumeric"/> to <paramref name="schemaVersion"/>
    ///
    /// This handles as well an <see langword="null"/> argument
    /// </summary>
    /// <returns>see <see cref="double.CompareTo(double)"/></returns>
    int CompareToCurrent([CanBeNull] string? schemaVersion);

    /// <summary>
    /// Gets the schemas compatible to the current <see cref="IStorageSchema" />
    /// </summary>
    /// <returns>An enumerable of compatible <see cref="IStorageSchema" />s</returns>
    [NotNull]
    IEnumerable<IStorageSchema> GetPossibleSchemas();
}
