// ReSharper disable CheckNamespace
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// Class StorageSchema. Implements the <see cref="IStorageSchema" />.
    /// </summary>
    /// <seealso cref="IStorageSchema" />
    internal class StorageSchema : IStorageSchema
    {
        #region Constants

        /// <summary>
        /// The latest schema version
        /// </summary>
        internal const string LATEST_SCHEMA_VERSION = @"19.3";

        #endregion
        #region Members

        /// <summary>
        /// The version table
        /// </summary>
        private readonly Dictionary<string, int> versionTable = new Dictionary<string, int>();

        /// <summary>
        /// The current version
        /// </summary>
        private string currentVersion = string.Empty;

        /// <summary>
        /// The current title
        /// </summary>
        private string currentTitle = string.Empty;

        /// <summary>
        /// The minimal supported version
        /// </summary>
        private string minimalSupportedVersion = @"0.0.0";
        #endregion

        #region Load schema

        /// <summary>
        /// Loads the schema.
        /// </summary>
        /// <param name="version">The version of our schema file.</param>
        /// <returns>True if load successfully</returns>
        public bool LoadSchema(string version)
        {
            // Load xml schema file
            var name = Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(n => n.Contains(@"Schema_" + version + @".xml"));
            // No embedded resource matched, so the schema fields keep their previous or default
            // values.
            if (name == null)
            {
                return false;
            }
            using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream($"{name}"))
            {
                if (manifestResourceStream != null)
                {
                    XmlTextReader schema = new XmlTextReader(manifestResourceStream);
                    while (schema.Read())
                    {
                        if (schema.NodeType == XmlNodeType.Element)
                        {
                            if (schema.Name == @"Version")
                            {
                                // The Version element supplies the schema metadata. Any attribute
                                // it lacks becomes null.
                                currentVersion = schema.GetAttribute(@"Name");
                                currentTitle = schema.GetAttribute(@"Title");
                                minimalSupportedVersion = schema.GetAttribute(@"MinimalSupportedVersion");
                            }
                            else if (!versionTable.ContainsKey(schema.Name))
                            {
                                string versionNode = schema.GetAttribute(@"Version");
                                // Any other element must carry an integer Version attribute. A
                                // missing one parses an empty string and throws FormatException.
                                versionTable.Add(schema.Name, int.Parse(versionNode ?? string.Empty));
                            }
                            else
                            {
                                // Element names act as dataset keys and must be unique within one
                                // schema. A later LoadSchema on the same instance also throws on
                                // keys it already holds.
                                throw new FormatException(@"duplicate key: " + schema.Name);
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the latest schema version
        /// </summary>
        /// <value>The latest schema version.</value>
        public string LatestSchemaVersion => LATEST_SCHEMA_VERSION;

        /// <summary>
        /// Gets the minimal supported software version
        /// </summary>
        /// <value>The minimal supported software version</value>
        public string MinimalSupportedSoftwareVersion => minimalSupportedVersion;

        /// <summary>
        /// Loads the latest schema.
        /// </summary>
        /// <returns><c>true</c> if load successfully; <c>false</c> otherwise</returns>
        public bool LoadLatestSchema()
        {
            return this.LoadSchema(LATEST_SCHEMA_VERSION);
        }

        /// <summary>
        /// Gets the schema version.
        /// </summary>
        /// <value>The schema version.</value>
        public string SchemaVersion => currentVersion;

        /// <summary>
        /// Gets the schema version numeric.
        /// </summary>
        /// <value>The schema version numeric.</value>
        public double SchemaVersionNumeric
        {
            // Parsed with the invariant culture so that "19.3" reads the same under any locale. It
            // throws if no schema has been loaded, because the version is still empty.
            get { return double.Parse(currentVersion, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture); }
        }
        #endregion

        #region methods

        /// <summary>
        /// Gets the schema title
        /// </summary>
        /// <value>The schema title.</value>
        public string SchemaTitle => currentTitle;

        /// <summary>
        /// Gets the <see cref="System.Int32" /> with the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>The <see cref="System.Int32" />. -1 version id for schema is not found</returns>
        public int this[Enum id]
        {
            get
            {
                // Unknown ids map to -1, which the Save methods treat as "do not write this
                // dataset".
                if (!versionTable.TryGetValue(id.ToString(), out int version))
                {
                    version = -1;
                }

                return version;
            }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>The <see cref="System.Int32" />. -1 version id for schema is not found</returns>
        public int GetVersion(Enum id)
        {
            return this[id];
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is shortName.
        /// </summary>
        /// <value><c>true</c> if this instance is shortName; otherwise, <c>false</c>.</value>
        public bool IsShortName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the output file is GKass4 file.
        /// </summary>
        /// <value><c>true</c> if the output file is GKass4 file; otherwise, <c>false</c>.</value>
        public bool IsTargetNative { get; set; }

        /// <summary>
        /// Gets the possible schemas.
        /// </summary>
        /// <returns>IEnumerable&lt;IStorageSchema&gt;.</returns>
        public IEnumerable<IStorageSchema> GetPossibleSchemas()
        {
            foreach (string name in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                int index = name.IndexOf(@"Schema_", StringComparison.Ordinal);
                // Requires a prefix before "Schema_", so a resource name that starts with it is
                // skipped.
                if (index > 0)
                {
                    // Seven is the length of "Schema_". The extension after the last dot is then
                    // cut off, so "X.Schema_19.3.xml" yields "19.3".
                    string schemaName = name.Substring(index + 7);
                    schemaName = schemaName.Substring(0, schemaName.LastIndexOf('.'));
                    var schema = new StorageSchema();
                    if (schema.LoadSchema(schemaName))
                        yield return schema;
                }
            }
        }

        /// <summary>
        /// Determines whether [is possible to load] [the specified last possible version].
        /// </summary>
        /// <param name="lastPossibleVersion">The last possible version.</param>
        /// <returns>
        ///   <c>true</c> if [is possible to load] [the specified last possible version]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPossibleToLoad(string lastPossibleVersion)
        {
            // Checks against a fixed current software version.
            return IsPossibleToLoad(lastPossibleVersion, "2.11.3700.0");
        }

        /// <summary>
        /// Determines whether it is possible to load to the current version.
        /// </summary>
        /// <param name="lastPossibleVersion">The last possible version.</param>
        /// <param name="currentVersion">The current version.</param>
        /// <returns>
        ///   <c>true</c> if it is possible to load to the current version based on the specified last possible version; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPossibleToLoad(string lastPossibleVersion, string currentVersion)
        {
            // Versions starting with "0." are treated as development builds and always pass.
            if (currentVersion.StartsWith("0."))
            {
                return true;
            }

            if (lastPossibleVersion == "1.0.0")
            {
                return true;
            }

            // Every part must be an integer, or this throws FormatException.
            var requiredVersionNumbers = lastPossibleVersion.Split(".".ToCharArray()).Select(int.Parse).ToArray();
            var currentVersionNumbers = currentVersion.Split(".".ToCharArray()).Select(int.Parse).ToArray();

            // Required versions with fewer than three parts always pass. The current version needs
            // at least three parts, or indexing fails.
            if (requiredVersionNumbers.Length < 3)
            {
                return true;
            }

            // Compares the first three parts lexicographically. For example, "2.11.3700" against a
            // required "2.12.0" fails at the second part.
            for (var index = 0; index < 3; index++)
            {
                if (currentVersionNumbers[index] < requiredVersionNumbers[index])
                {
                    return false;
                }

                if (currentVersionNumbers[index] > requiredVersionNumbers[index])
                {
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares the current schema version with the one, given as an argument.
        /// </summary>
        /// <param name="schemaVersion">The schema version.</param>
        /// <returns>
        /// Returns -1 when schemaVersion is smaller than the current one, 0 when it
        /// matches with the current one and +1 otherwise.
        /// </returns>
        public int CompareToCurrent(string schemaVersion)
        {
            // A null or empty version counts as older than the latest schema.
            if (string.IsNullOrEmpty(schemaVersion))
            {
                return -1;
            }

            // The comparison is against the fixed latest version, not the version this instance
            // loaded.
            return Phx.Version.Compare(schemaVersion, LATEST_SCHEMA_VERSION);
        }
        #endregion
    }
}
