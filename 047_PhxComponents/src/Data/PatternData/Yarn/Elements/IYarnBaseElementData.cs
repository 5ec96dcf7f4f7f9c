/*
 * Common contract of yarn types, textures, carriers and platings, which all extend it: a Key and
 * Id for identity, metadata, an element kind, and saving or loading through streams or files.
 */
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.Data.PatternData.Tables;
using System;
using JetBrains.Annotations;
using System.IO;
using Phx.Components.Data.PatternData.ModificationHistory;

namespace Phx.Components.Data.PatternData.Yarn.Elements
{
    /// <summary>
    /// Same member names that the carrier and plating property enums repeat.
    /// </summary>
    public enum YarnBaseElementDataProperties
    {
        Key,
        Id,
        MetaData,
        ElementKind,
    }

    public interface IYarnBaseElementData : IDataContractRef
    {
        void CopyTo([NotNull] IYarnBaseElementData target);

        Key16 Key { get; set; }

        Guid Id { get; set; }

        IYarnElementMetaBaseData MetaData { get; }

        YarnElementKind ElementKind { get; }

        /// <summary>
        /// Both optional flags default to true, so a plain call writes a meta block and adds
        /// history.
        /// </summary>
        bool SaveAsFileStream(IStorageSchema schema, Stream stream, bool createMetaBlock = true, bool addHistory = true);

        bool LoadFromFileStream(Stream stream);

        void ChangeIdentity(bool changeColor = true, Guid? newGuid = null);

        bool SaveFile(string fileName, IStorageSchema schema, bool isModifyHistory);
        bool LoadFile(string filename);
    }
}
