#region Using Directives

using System;
using JetBrains.Annotations;

using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
#endregion
namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// The common base of knitting elements: identity, state, metadata, edit mode and file storage.
/// </summary>
public interface IKnittingElementBaseData : IDataContractRef, IUsedInformationPresenter, IModifyEnqueue, ICleanup
{
    [NotNull]
    IPatternProjectData PatternProject { get; }

    /// <summary>
    /// A Guid identity that ChangeIdentity replaces, optionally with a Guid the caller supplies.
    /// </summary>
    Guid Id { get; }

    KnittingElementTypes KnittingElementType { get; }

    /// <summary>Gets the state data.</summary>
    State.IStateDataBase StateData { get; }

    IKnittingElementMetaBaseData MetaData { get; }

    /// <summary>
    /// Set when the element is not part of a project collection.
    /// </summary>
    bool IsStandAlone { get; }

    /// <summary>
    /// This means that the element "lives" somewhere in the ProjectData.
    /// In case of the ColorArrangement it also means that the element is attached
    /// to the elements Collection(map). On the other hand, it might also be a local
    /// element only used within a Command and has never touched the ColorArrangementCollection.
    /// </summary>
    bool IsLocalAndAttached { get; }

    /// <summary>
    /// This is true if the element is referenced or it is
    /// a copy of an element that has been edited.
    /// </summary>
    bool IsInEditMode { get; }



    /* other methods */
    void UpdateThumbnail();

    /// <summary>Changes the identity.</summary>
    /// <param name="changeColor">if set to <c>true</c> [change color].</param>
    void ChangeIdentity(bool changeColor = true, Guid? newGuid = null);
    /// <summary>
    /// Changes the identity when the element is edited locally.
    /// </summary>
    void ChangeIdentityByLocalEdit();

    /// <summary>Saves the file.</summary>
    /// <param name="fileName">The file path.</param>
    /// <param name="schema">The schema.</param>
    /// <param name="isModifyHistory">Indicates whether the <see cref="IModifyEnqueue"/> list should be saved.</param>
    /// <returns>
    ///   <c>true</c> if the file was successfully saved; otherwise <c>false</c>.
    /// </returns>
    bool SaveFile([NotNull] string fileName, IStorageSchema schema, bool isModifyHistory = true);
    /// <summary>
    /// Returns a success flag rather than throwing; createMetaBlock and isModifyHistory control
    /// what is written.
    /// </summary>
    bool SaveAsFileStream(IStorageSchema schema, System.IO.Stream stream, bool createMetaBlock = true, bool isModifyHistory = true);
    /// <summary>
    /// Returns a success flag, so the result must be checked before the element is used.
    /// </summary>
    bool LoadFromFileStream(System.IO.Stream stream);

    /// <summary>Loads the file.</summary>
    /// <param name="filename">The filename.</param>
    /// <returns>True if successful.</returns>
    bool LoadFile(string filename);

    /// <summary>
    /// Writes the top level data when an operation fails, and returns a string for it.
    /// </summary>
    string SaveTopLevelDataOnFailure();
}
