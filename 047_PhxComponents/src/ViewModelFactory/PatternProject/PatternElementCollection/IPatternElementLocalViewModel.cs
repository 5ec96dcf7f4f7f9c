using System;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

/// <summary>
/// Provides an abstraction for a pattern element which usage is restricted to the Pattern/PatternProject inheritance
/// tree and does not belong to the collection of shared repository items because the item is only valid within a
/// single specific context/instance. Main use case is stateful information within a work state of an <see cref="IPatternProjectData"/>
/// entity.
/// </summary>
///
/// <remarks>
/// Complements the functionality available via <see cref="IPatternElementViewModelBase"/> and enables the view-binding
/// of a bindable <see cref="IPatternElementMetaData"/>container.
/// </remarks>
public interface IPatternElementLocalViewModel : IPatternElementViewModelBase
{
    /// <summary>
    /// Gets the ID/Guid value.
    /// </summary>
    /// <returns>
    /// The ID/Guid value.
    /// </returns>
    Guid Id { get; }

    /// <summary>
    /// Gets <see cref="IPatternElementCollectionViewModel"/> object the element is added to.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternElementCollectionViewModel"/> object.
    /// </returns>
    [NotNull]
    IPatternElementCollectionViewModel PatternElementCollectionViewModel { get; }

    /// <summary>
    /// Gets <see cref="IPatternElementMetaData"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternElementMetaData"/> object.
    /// </returns>
    [NotNull]
    IPatternElementMetaDataViewModel MetaDataViewModel { get; }

    /// <summary>
    /// Gets or sets the key. (This is the index in case of an ordered Collection).
    /// </summary>
    /// <returns>
    /// The key.
    /// </returns>
    Key16 Key { get; set; }

    /// <summary>
    /// Gets <see cref="IPatternElementStateData"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternElementStateData"/> object.
    /// </returns>
    IPatternElementStateData State { get; }

    /// <summary>
    /// Gets <see cref="IPatternElementStateViewModel"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternElementStateViewModel"/> object.
    /// </returns>
    IPatternElementStateViewModel StateViewModel { get; }

    /// <summary>
    /// Gets <see cref="ITableFormMarksViewModel"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="ITableFormMarksViewModel"/> object.
    /// </returns>
    ITableFormMarksViewModel TableFormMarksViewModel { get; }

    /// <summary>
    /// Gets <see cref="ITableFormBorderColorViewModel"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="ITableFormBorderColorViewModel"/> object.
    /// </returns>
    ITableFormBorderColorViewModel TableFormBorderColorViewModel { get; }

    /// <summary>
    /// Gets <see cref="ITableFormPieceViewModel"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="ITableFormPieceViewModel"/> object.
    /// </returns>
    ITableFormPieceViewModel TableFormPieceViewModel { get; }

    /// <summary>
    /// Gets <see cref="IGeneralOptionViewModel"/> object.
    /// </summary>
    IGeneralOptionViewModel GeneralOptionViewModel { get; }
}

/// <summary>
/// Extends <see cref="IPatternElementLocalViewModel"/>, which represents pattern which only exist as temporary instances
/// and are single task only. The <i>single task only</i> means that after the specific task is done it will be
/// thrown away.
/// </summary>
public interface IPatternElementMcJacquardLocalViewModel : IPatternElementLocalViewModel
{
    /// <summary>
    /// Gets <see cref="IMcJacquardPatternElementData"/> object; (which is only used in the JacquardView).
    /// </summary>
    /// <returns>
    /// The <see cref="IMcJacquardPatternElementData"/> object.
    /// </returns>
    IMcJacquardPatternElementData McJacquardPatternElementData { get; }

    /// <summary>
    /// Gets or sets High level (number of rows above black) used for creating the pattern data.
    /// </summary>
    ushort JacquardStartLine { get; set; }

    /// <summary>
    /// Gets or sets Low level (number of rows below black) used for creating the pattern data.
    /// </summary>
    ushort JacquardEndingLine { get; set; }

    /// <summary>
    /// Gets or sets A value indicating whether the <see cref="JacquardEndingLine"/> should be used.
    /// </summary>
    /// <returns>
    /// A value indicating whether the <see cref="JacquardEndingLine"/> should be used.
    /// </returns>
    bool JacquardUseEndingLine { get; set; }

    /// <summary>
    /// Gets or sets step/stitch width along the x direction for knitting - this value has more impact for COMPOSO knitting but also for OrgaKnit-S.
    /// </summary>
    ushort JacquardStepWidth { get; set; }
}

/// <summary>
/// Provides an object to hold the descriptive data and the object to maintain the state of a <see cref="IPatternElementLocalViewModel"/> object.
/// </summary>
public interface IPatternElementMetaDataViewModel
{
    /// <summary>
    /// Gets interpreted <see cref="DataColor"/> value.
    /// </summary>
    /// <returns>
    /// The interpreted <see cref="DataColor"/> value.
    /// </returns>
    [NotNull]
    DataColor DataColor { get; set; }

    /// <summary>
    /// Gets or sets description.
    /// </summary>
    /// <returns>
    /// The description.
    /// </returns>
    [NotNull]
    string Description { get; set; }

    /// <summary>
    /// Gets or sets a flag that indicates a close connection to color settings and machine specific parameters of an INTARSIA / Electra machine.
    /// </summary>
    /// <returns>
    /// A flag that indicates a close connection to color settings and machine specific parameters of an INTARSIA / Electra machine.
    /// </returns>
    FabricType FabricType { get; set; }

    /// <summary>
    /// Gets or sets the file path.
    /// </summary>
    /// <returns>
    /// The file path.
    /// </returns>
    [NotNull]
    string FilePath { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether <i>isFirmware</i> value was read and loaded from a firmware folder.
    /// </summary>
    /// <returns>
    /// A value indicating whether <i>isFirmware</i> value was read and loaded from a firmware folder.
    /// </returns>
    bool IsFirmware { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether <i>IsFromDb</i> value was read and loaded from a WissenDb data object.
    /// </summary>
    /// <returns>
    /// A value indicating whether <i>IsFromDb</i> value was read and loaded from a WissenDb data object.
    /// </returns>
    bool IsFromDb { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether <i>isRepetition</i> value was read and loaded from an AnaKon XML file.
    /// </summary>
    /// <returns>
    /// A value indicating whether <i>isRepetition</i> value was read and loaded from an AnaKon XML file.
    /// </returns>
    bool IsRepetition { get; set; }

    /// <summary>
    /// Gets or sets index value for sorting inside the tool windows (Working area) of the application.
    /// </summary>
    /// <returns>
    /// The index value for sorting inside a grid.
    /// </returns>
    ushort SortIndexForToolWindowsInProject { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the <see cref="IPatternElementData"/> is used as an initial file image for KnittingElements.
    /// </summary>
    /// <returns>
    /// A value indicating whether the <see cref="IPatternElementData"/> is used as an initial file image for KnittingElements.
    /// </returns>
    bool IsUsed { get; set; }

    /// <summary>
    /// Gets or sets a value that indicates if <see cref="IPatternElementData"/> object is referenced.
    /// </summary>
    bool IsReferenced { get; set; }

    /// <summary>
    /// Gets a value indicating whether the <see cref="IPatternElementData"/> file has an AnaKon file extensions (*.asf, *.axf or *.akn).
    /// </summary>
    /// <remarks>
    /// This functionality has been used in AnaKon during transition phase from *.asf/*.axf to *.akn file format.
    /// For now it is not used in PátternModeling, but it has been kept for future purposes and perspective.
    /// </remarks>
    bool IsKw { get; }

    /// <summary>
    /// Gets or sets the knitting technology a specific module has been prepared for. The value is used to check "support availability" in code.
    /// </summary>
    /// <returns>
    /// The knitting technology a specific module has been prepared for.
    /// </returns>
    KnittingTechnology KnittingTechnology { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="IPatternProjectData"/> schema version read from disk.
    /// </summary>
    [NotNull]
    string LoadedSchemaVersion { get; set; }

    /// <summary>
    /// Gets the detailed modification history.
    /// </summary>
    /// <returns>
    /// The detailed modification history.
    /// </returns>
    IModificationHistoryItem[] ModificationHistory { get; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <returns>
    /// The name (alphanumeric unique identifier) of the module.
    /// </returns>
    [NotNull]
    string Name { get; set; }

    /// <summary>
    /// Gets <see cref="IPatternElementMetaData"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternElementMetaData"/> object.
    /// </returns>
    IPatternElementMetaData PatternElementMetaData { get; }

    /// <summary>
    /// Gets or sets the source of a <see cref="IPatternElementData"/> object.
    /// </summary>
    /// <returns>
    /// The source of a <see cref="IPatternElementData"/> object.
    /// </returns>
    PatternElementSource Source { get; set; }

    /// <summary>
    /// Gets or sets a value for the source kind of a <see cref="IPatternElementData"/> object.
    /// </summary>
    /// <returns>
    /// A value for the source kind of a <see cref="IPatternElementData"/> object.
    /// </returns>
    StateKind SourceStateKind { get; set; }

    /// <summary>
    /// Gets a value indicating whether <see cref="IPatternElementData"/> object has been modified out of the <see cref="IPatternProjectData"/> context.
    /// </summary>
    /// <remarks>
    /// The MasterInstance of a <see cref="IPatternElementData"/> equals the reference in a <see cref="IPatternProjectData"/> container.
    /// </remarks>
    bool IsOutOfDate { get; }

    /// <summary>
    /// Gets thumbnail composed of all needle actions of the module without any specific context or container definition.
    /// </summary>
    /// <returns>
    /// The thumbnail.
    /// </returns>
    [NotNull]
    IThumbnail Thumbnail { get; }

    /// <summary>
    /// Gets thumbnail  view model.
    /// </summary>
    /// <returns>
    /// The thumbnail  view model.
    /// </returns>
    IThumbnailViewModel ThumbnailViewModel { get; }

    /// <summary>
    /// Occurs upon changes.
    /// </summary>
    event EventHandler<EventArgs<PatternElementMetaDataProperties>> Changed;
}
