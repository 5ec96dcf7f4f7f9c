using System;
using System.Collections.Generic;
using JetBrains.Annotations;

using Phx.Components.Data.PatternData.ModificationHistory;

namespace Phx.Components.Data.PatternData.Yarn.Elements
{
    /// <summary> Properties of <seealso cref="IYarnElementMetaBaseData"/>. </summary>
    public enum YarnElementMetaBaseDataProperties
    {
        /// <summary><seealso cref="IYarnElementMetaBaseData.Name"/>.</summary>
        Name,

        /// <summary><seealso cref="IYarnElementMetaBaseData.FilePath"/>.</summary>
        FilePath,

        /// <summary><seealso cref="IYarnElementMetaBaseData.Variant"/>.</summary>
        Variant,

        /// <summary><seealso cref="IYarnElementMetaBaseData.Thumbnail"/>.</summary>
        Thumbnail,

        /// <summary><seealso cref="IYarnElementMetaBaseData.Color"/>.</summary>
        Color,

        /// <summary><seealso cref="IYarnElementMetaBaseData.SortIndexForToolWindowsInProject"/>.</summary>
        SortIndexForToolWindowsInProject,

        /// <summary><seealso cref="IYarnElementMetaBaseData.IsFirmware"/>.</summary>
        IsFirmware,

        /// <summary><seealso cref="IYarnElementMetaBaseData.IsFromDb"/>.</summary>
        IsFromDb,

        /// <summary><seealso cref="IYarnElementMetaBaseData.IsOutOfDate"/>.</summary>
        IsOutOfDate,

        /// <summary><seealso cref="IYarnElementMetaBaseData.IsNativeOutOfDate"/>.</summary>
        IsNativeOutOfDate,

        /// <summary><seealso cref="IYarnElementMetaBaseData.IsHiddenCps"/>.</summary>
        IsHiddenCps,

        /// <summary><seealso cref="IYarnElementMetaBaseData.IsHiddenCpsDesign"/>.</summary>
        IsHiddenCpsDesign,

        /// <summary><seealso cref="IYarnElementMetaBaseData.Description"/>.</summary>
        Description,

        /// <summary><seealso cref="IYarnElementMetaBaseData.ShaderVersion"/>.</summary>
        ShaderVersion,

        /// <summary><seealso cref="IYarnElementMetaBaseData.Composition"/>.</summary>
        Composition,

        /// <summary><seealso cref="IYarnElementMetaBaseData.Producer"/>.</summary>
        Producer,

        /// <summary><seealso cref="IYarnElementMetaBaseData.Comment"/>.</summary>
        Comment
    }

    /// <summary> Collection element change description of <seealso cref="IYarnElementMetaBaseData.ModificationHistory"/>.</summary>
    public enum YarnElementMetaBaseDataModificationHistoryCollectionChangeType
    {
        /// <summary> New item was added to the collection. </summary>
        Added,

        /// <summary> An item was removed from the collection. </summary>
        Removed
    }

    /// <summary>
    /// Meta data for the Yarn
    /// </summary>
    public interface IYarnElementMetaBaseData : IDataContractRef, IPhxCloneable<IYarnElementMetaBaseData>, IModifyEnqueue
    {
        /// <summary> Fired after a Name or FilePath or ... property changes. </summary>
        event EventHandler<EventArgs<YarnElementMetaBaseDataProperties>> Changed;

        /// <summary> Copies a instance of IYarnElementMetaBaseData to another one </summary>
        /// <param name="target"> CopyTo@target is copied to CopyTo. </param>
        void CopyTo([NotNull] IYarnElementMetaBaseData target);

        /// <summary> Name of the object. No-Null, at least empty and not more than sixty-four (64) Unicode characters. </summary>
        string Name { get; set; }

        /// <summary> Filepath (file name in local context or Path to 'A' in dalranix base format), no-null, maximum length 128 Unicode characters. </summary>
        string FilePath { get; set; }

        /// <summary> Not used at all. For potential future use. </summary>
        long Variant { get; set; }

        /// <summary> Thumbnail image of this data contract, e.g. to be used within a preview window </summary>
        IThumbnail Thumbnail { get; }

        /// <summary> <see cref="DataColor"/> which will be used for all subsequent modifications (e.g. generation of replacement colors, etc.)</summary>
        DataColor Color { get; set; }

        /// <summary> This value indicates, how wind of a yarn should be sorted within a tool window of a PatternProject </summary>
        ushort SortIndexForToolWindowsInProject { get; set; }

        /// <summary> Indicated, whether yarn elements was modified after this DCF was imported from DB or not. </summary>
        bool IsFirmware { get; set; }

        /// <summary> Indication, if a VDC was created and imported from DB or in local mode, from file. </summary>
        bool IsFromDb { get; set; }

        /// <summary> Indication OK as outcome of evaluating <see cref="ModificationHistory"/> for timestamp comparison with current state of local yarn cache. Awkward name but back then the driest explanation. </summary>
        bool IsOutOfDate { get; set; }

        /// <summary>
        /// Changes are reported through Changed as IsNativeOutOfDate. It is kept apart from
        /// IsOutOfDate, so the two flags can hold different values and have to be set separately.
        /// </summary>
        bool IsNativeOutOfDate { get; set; }

        /// <summary> Indication if this new yarn should be shown in cps in department 'Management' 'Master Data' 'Yarn'. Default: false </summary>
        bool IsHiddenCps { get; set; }

        /// <summary> Indication if this new yarn should be shown in cps design in department 'Edit' 'Yarn'. Default: false </summary>
        bool IsHiddenCpsDesign { get; set; }

        /// <summary> History of changes done for this entry in DB as in MetaModificationHistoryNode</summary>
        IReadOnlyList<IModificationHistoryItem> ModificationHistory { get; }

        /// <summary> Indicated that something has changed in the children collection. </summary>
        event EventHandler<EventArgs<YarnElementMetaBaseDataModificationHistoryCollectionChangeType, IModificationHistoryItem>> ModificationHistoryCollectionChanged;

        /// <summary> Not no-Null, maximum length is 256 Unicode Characters. Additional human readable description or remarks. </summary>
        string Description { get; set; }

        /// <summary> The version of the shader to be used with this yarn. </summary>
        int ShaderVersion { get; set; }

        /// <summary> Material Composition. Not not No-Null. Text up to lenght of 256 Unicode Characters. Default would be an empty string. </summary>
        string Composition { get; set; }

        /// <summary> Fiber Manufacturer. Not not No-Null. Text up to lenght of 256 Unicode Characters. Default would be an empty string. </summary>
        string Producer { get; set; }

        /// <summary> Not no-Null, maximum length is 256 Unicode Characters. Additional remarks regarding technical details, etc. </summary>
        string Comment { get; set; }

        /// <summary> Creates a new <see cref="ModificationHistoryItem"/> instance and adds it to <see cref="ModificationHistory"/> </summary>
        /// <param name="modificationHistoryClassification"> The category of modification. </param>
        void AddModificationToHistory(ModificationHistoryClassification modificationHistoryClassification);

        /// <summary>
        /// The subject method is moved to a method of a presenter node. In consequence some errant cmb5 yarn files exists with 8 entries - particularly the methods use this case.
        /// The grandmother of this all was withdrawn. Many DataContracts having 8 or 31 entries - and this was some kind of DefaultContent.
        /// In the DB, all was empty, really empty, for this collection. After import, in Yarn-Designer the ControlLines for 7*7+7 were created because of the 8 modification entries.
        /// Non DB (Yarn DesignerLocal) has 31 entries and no control line was created.
        /// The method PatchModificationHistoryForDB was added for a clear cut. Never use globally, just when creating the DB from all what is in the cache. And never-ever use it for a unchanged state.
        /// </summary>
        [Obsolete("ACHTUNG: Darf nur beim Erstellen des Firmware-Repositories verwendet werden !!!")]
        void PatchModificationHistoryForDB();
    }
}
