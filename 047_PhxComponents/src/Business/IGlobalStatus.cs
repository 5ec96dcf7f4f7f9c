namespace Phx.Components.Business;

using Components.Data;
using Components.Data.PatternData;
using Components.Data.PatternData.KnittingElements;
using Components.Data.PatternData.PatternProject;
using Components.Data.PatternData.State;
using Components.Data.PatternData.Tables;
using Components.Infrastructure.Root;
using Components.ViewModelFactory.Drawing;
using Components.ViewModelFactory.PatternProject;
using Components.Business.SelectionService;
using System;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Type;

/// <summary>
/// The global status interfce - centralization of all the system's global state variables (some are read only by modules)
/// </summary>
[ Singleton ]
[Guid( "5906A18A-E96F-4A12-A5C1-4037F950A518" )]
public interface IGlobalStatus : IDisposable
{
    /// <summary>
    /// Gets the current insert range options.
    /// Range similar to current UseSCModelWithColorRestriction
    /// </summary>
    /// <value>The current insert range options.</value>
    InsertRangeOptions CurrentInsertRangeOptions { get; set; }

    /// <summary>
    /// Gets the selection service.
    /// </summary>
    /// <value>The selection service.</value>
    ISelectionService SelectionService { get; }

    /// <summary>
    /// Gets a value indicating whether this instance is working with yarn.
    /// </summary>
    /// <value><c>true</c> if this instance is working with yarn; otherwise, <c>false</c>.</value>
    bool IsGksWorkingWithYarn { get; set; }

    /// <summary>
    /// Gets or sets the pattern project data view model.
    /// </summary>
    /// <value>The GKS pattern project data view model.</value>
    IPatternProjectDataViewModel PatternProjectDataViewModel { get; set; }

    /// <summary>
    /// Gets the pattern project data.
    /// </summary>
    /// <value>The pattern project data.</value>
    IPatternProjectData PatternProjectData { get; }

    /// <summary>
    /// Gets the yarn carrier selection service.
    /// </summary>
    /// <value>The yarn carrier selection service.</value>
    IYarnCarrierSelectionService YarnCarrierSelectionService { get; }


    /// <summary>
    /// Gets or sets string which describes all the shape lines of the selectedShapes.
    /// </summary>
    /// <value>The output of the selected shapes.</value>
    string SelectedShapeLinesInfoOutput { get; set; }

    /// <summary>
    /// Raises when one of the values has changed
    /// </summary>
    event EventHandler<EventArgs<string>> Changed;

    /// <summary>
    /// Checks the and Sets the Last Drawing
    /// </summary>
    bool CheckAndSetLastDrawing();

    /// <summary>
    /// Raises when CurrentInsertRangeOptions has changed
    /// </summary>
    event EventHandler<EventArgs<InsertRangeOptions>> CurrentInsertRangeOptionsChanged;

    /// <summary>
    /// Raised when a preview reset occured.
    /// e.g. the zoom action is finished
    /// </summary>
    event EventHandler PreviewResetOccured;

    /// <summary>
    /// Resets this instance.
    /// </summary>
    void Reset( );

    /// <summary>
    /// Raised when a reset occured
    /// </summary>
    event EventHandler ResetOccured;

    /// <summary>
    /// CurrentDrawingTable (TD, RD, CD or TD)
    /// </summary>
    IDrawingCdAreaBaseViewModel CurrentActiveDrawingCdAreaViewModel { get; set; }

    /// <summary>
    /// CurrentDrawingZone (MD, GD or ND)
    /// </summary>
    IDrawingNdAreaBaseViewModel CurrentActiveDrawingNdAreaViewModel { get; set; }

    /// <summary>
    /// CurrentDrawingBar
    /// </summary>
    IDrawingNdBarAreaBaseViewModel CurrentActiveDrawingNdBarAreaViewModel { get; set; }

    /// <summary>
    /// Gets or sets the current active drawing table view model.
    /// The first is the one that has the focus and the second the one that had just had the focus.
    /// </summary>
    /// <value>The current active drawing table view model.</value>
    (IDrawingNdAreaBaseViewModel Current, IDrawingNdAreaBaseViewModel Last) CurrentAndLastActiveDrawingViewModel { get; set; }

    /// <summary>
    /// Gets or sets Current design state for search and replace on pattern process.
    /// </summary>
    /// <value>State of the current DrawingS.</value>
    IStateDataBase CurrentDrawingStateForSearchAndReplace { get; set; }

    /// <summary>
    /// Gets or sets the current edging type.
    /// </summary>
    /// <value>The current edging type.</value>
    EdgingType CurrentEdgingType { get; set; }

    /// <summary>
    /// Gets or sets the current insert (yarn) needle bed option
    /// </summary>
    /// <value>The current insert needle bed type.</value>
    InsertNeedleBedType CurrentInsertNeedleBedType { get; set; }

    /// <summary>
    /// Gets the object to get and set the Current Drawing Attribute Insert Mode on the Gui
    /// IDrawingAttributeInsertMode
    /// </summary>
    IDrawingAttribute.IDrawingAttributeInsertMode DrawingAttributeInsertMode { get; }

    /// <summary>
    /// Holds the current valid values for all drawing attributes
    /// </summary>
    IDrawingAttribute.IDictionaryDrawingAttributes DrawingAttributes { get; }

    /// <summary>
    /// Gets or sets a commad, that toggles the DrawingToolEchoMode.
    /// </summary>
    /// <value>The drawing tool echo mode command.</value>
    ICommand DrawingToolEchoModeCommand { get; }

    /// <summary>
    /// Gets or sets a command, that toggles the DrawingWithSelectionMode.
    /// </summary>
    /// <value>The drawing with selection mode command.</value>
    ICommand DrawingWithSelectionModeCommand { get; }

    /// <summary>
    /// Gets a value indicating whether this instance is any drawing attribute is active in the global status.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is any drawing attribute  active in the global status; otherwise, <c>false</c>.
    /// </value>
    bool IsAnyDrawingAttributeInGlobalStatus { get; }

    /// <summary>
    /// Gets or sets if we are currently in drawing tool echo mode.
    /// </summary>
    /// <value><c>true</c> if this instance is  is drawing tool echo mode active; otherwise, <c>false</c>.</value>
    bool IsDrawingToolEchoModeActive { get; }

    /// <summary>
    /// Gets or sets if we are currently in drawing with selection mode.
    /// </summary>
    /// <value><c>true</c> if  DrawingWithSelection is active; otherwise, <c>false</c>.</value>
    bool IsDrawingWithSelectionModeActive { get; }

    /// <summary>
    /// Gets or sets a value indicating whether global delete needle data status is active.
    /// </summary>
    /// <value><c>true</c> if global delete needle data status is active; otherwise, <c>false</c>.</value>
    bool IsGlobalDeleteNeedleData { get; set; }

    /// <summary>
    /// Gets a value indicating whether this instance is any pattern element data active.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is any pattern element data active; otherwise, <c>false</c>.
    /// </value>
    bool IsPatternElementInGlobalStatus { get; }

    /// <summary>
    /// Gets or sets the last active drawing nd area view model.
    /// Holds the last valid drawing nd object
    /// </summary>
    /// <value>The last active drawing nd area view model.</value>
    IDrawingNdAreaBaseViewModel LastActiveDrawingNdAreaViewModel { get; set; }

    /// <summary>
    /// Holds the current valid values for all drawing attributes of the table
    /// </summary>
    IDrawingAttribute.IDictionaryTableDrawingAttributes TableDrawingAttributes { get; }

    /// <summary>
    /// Raised when current drawing table changed
    /// </summary>
    event EventHandler<EventArgs<IDrawingCdAreaBaseViewModel>> CurrentDrawingCdAreaViewModelChanged;

    /// <summary>
    /// Raised when current drawing zone changed
    /// </summary>
    event EventHandler<EventArgs<IDrawingNdAreaBaseViewModel>> CurrentDrawingNdAreaViewModelChanged;

    /// <summary>
    /// Raised when current drawing bar changed
    /// </summary>
    event EventHandler<EventArgs<IDrawingNdBarAreaBaseViewModel>> CurrentDrawingNdBarAreaViewModelChanged;

    /// <summary>
    /// Raised when current drawing tool change controls change the drawing tool
    /// </summary>
    event EventHandler<EventArgs<IDrawingNdAreaBaseViewModel>> CurrentDrawingToolChangeRequestChanged;

    /// <summary>
    /// Raised when drawing tool echo mode has changed
    /// </summary>
    event EventHandler<bool> CurrentDrawingToolEchoModeChanged;

    /// <summary>
    /// Raised when CurrentEdgingType has changed
    /// </summary>
    event EventHandler<EventArgs<EdgingType>> CurrentEdgingTypeChanged;

    /// <summary>
    /// Raised when CurrentInsertNeedleBedType has changed
    /// </summary>
    event EventHandler<EventArgs<InsertNeedleBedType>> CurrentInsertNeedleBedTypeChanged;

    /// <summary>
    /// Raised when drawing with selection mode has changed
    /// </summary>
    event EventHandler<bool> DrawingWithSelectionModeChanged;

    /// <summary>
    /// Raised when current drawing table changed
    /// </summary>
    event EventHandler<EventArgs<IDrawingCdAreaBaseViewModel>> PreviewCurrentDrawingCdAreaViewModelChanged;

    /// <summary>
    /// Raised when current drawing zone changed
    /// </summary>
    event EventHandler<EventArgs<IDrawingNdAreaBaseViewModel>> PreviewCurrentDrawingNdAreaViewModelChanged;

    /// <summary>
    /// Raised when current drawing bar changed
    /// </summary>
    event EventHandler<EventArgs<IDrawingNdBarAreaBaseViewModel>> PreviewCurrentDrawingNdBarAreaViewModelChanged;
}
