using JetBrains.Annotations;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
    /// <summary>
    /// Represents the base class of the application view model for the colour arrangement viewModels. Abstraction.
    /// </summary>
    public interface IDocumentWindowCaViewViewModel : IDocumentWindowDrawingViewViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the vmf raster view options base view model.
        /// </summary>
        [CanBeNull]
        IVmfCaViewOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        OpenRasterViewCaParameter OpenViewParameter { get; }

        /// <summary>
        /// Gets the colour arrangement view model.
        /// </summary>
        IColorArrangementLocalViewModel ColorArrangementLocalViewModel { get; }

        /// <summary>
        ///  Gets the state data.
        /// </summary>
        IColorArrangementStateData StateData { get; }

        /// <summary>
        /// Gets the colour arrangement temporary view model.
        /// </summary>
        IColorArrangementLocalTemporaryViewModel ColorArrangementLocalInEditModeViewModel { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Selects the colour segment.
        /// </summary>
        /// <param name="colorKey">The colour key.</param>
        /// <param name="insideShapeSpanIndex">Index of the inside shape span.</param>
        void SelectColorSegment(Key16 colorKey, int insideShapeSpanIndex);

        #endregion
    }


    /// <summary>
    /// Represents the application view model of the design window.
    /// Implements the type <see cref="ApplicationViewModel" /> and
    /// implements the type <see cref="IDocumentWindowDesignKwViewViewModel" />.
    /// </summary>
    /// <seealso cref="ApplicationViewModel" />
    /// <seealso cref="IDocumentWindowDesignKwViewViewModel" />
    public interface IDocumentWindowDesignKwViewViewModel : IDocumentWindowPatternViewViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        OpenRasterViewSinglePatternDesignViewParameter OpenViewParameter { get; }

        /// <summary>
        /// Gets the design state data.
        /// </summary>
        IDesignStateData DesignStateData { get; }

        /// <summary>Gets the vmf design view options view model (main) base view model.</summary>
        [CanBeNull]
        IVmfDesignKwViewOptionsViewModel VmfDesignKwViewOptionsViewModel { get; }

        #endregion
    }

    /// <summary>
    /// Represents the base class of the application view model of the design window.
    /// Implements the type <see cref="ApplicationViewModel" /> and
    /// implements the type <see cref="IDocumentWindowDesignViewViewModel" />.
    /// </summary>
    /// <seealso cref="ApplicationViewModel" />
    /// <seealso cref="IDocumentWindowDesignViewViewModel" />
    public interface IDocumentWindowDesignViewViewModel : IDocumentWindowPatternViewViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        OpenRasterViewSinglePatternDesignViewParameter OpenViewParameter { get; }

        /// <summary>Gets the design state data.</summary>
        IDesignStateData StateData { get; }

        /// <summary>Gets the design vmf options for merged pattern layer.</summary>
        IPatternElementStateData MergedStateLayerData { get; }

        /// <summary>Gets the vmf design view options view model (main) base view model.</summary>
        [CanBeNull]
        IVmfDesignViewOptionsViewModel VmfDesignViewOptionsViewModel { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the base layer as visible layer.
        /// </summary>
        void SetBaseLayerVisible();

        /// <summary>
        /// Determines whether the finishing layer is selected.
        /// </summary>
        bool IsFinishingLayerSelected { get; }

        /// <summary>
        /// This method is declared without a summary in the Methods region, directly after the
        /// IsFinishingLayerSelected property. The expanded view declares the same signature, so
        /// both views accept one evidence message to select.
        /// </summary>
        void SelectEvidenceMessage(IEvidenceMessageData messageData);

        #endregion
    }

    /// <summary>
    /// Represents the base class of the application view model of the drawing view.
    /// Implements the type <see cref="ApplicationViewModel" /> and
    /// implements the type <see cref="IDocumentWindowDrawingViewViewModelBase" />.
    /// </summary>
    /// <seealso cref="ApplicationViewModel" />
    /// <seealso cref="IDocumentWindowDrawingViewViewModelBase" />
    public interface IDocumentWindowDrawingViewViewModelBase : IDocumentWindowStateDataViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        OpenStateDataViewParameterBase OpenViewParameter { get; }

        /// <summary>
        /// Sets the error message.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        void SetErrorMessage(string errorMessage);

        /// <summary>
        /// Gets the vmf raster view options base.
        /// </summary>
        [CanBeNull]
        IVmfRasterViewBaseOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }

        /// <summary>
        /// Gets the needle modification area.
        /// </summary>
        IStateFilter NeedleExecutionAreaFilter { get; }

        /// <summary>
        /// Gets the transaction group identifier.
        /// </summary>
        Guid TransactionGroupId { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the supported control data kinds.
        /// </summary>
        IEnumerable<ControlDataKind> GetSupportedControlDataKinds();

        /// <summary>
        /// Centers the view.
        /// </summary>
        /// <param name="needlePositionIndex">Index of the needle position.</param>
        void CenterView(Data.Position<int> needlePositionIndex);

        /// <summary>
        /// Centers the column index in view.
        /// </summary>
        /// <param name="columnPositionIndex">Index of the column position.</param>
        void CenterColumnIndexInView(int columnPositionIndex);

        /// <summary>
        /// Centers the line index in view.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        void CenterRowIndexInView(int rowIndex);

        /// <summary>Centers the line by row id in view.</summary>
        /// <param name="rowId">Id of the row.</param>
        void CenterRowIdInView(uint rowId);

        /// <summary>
        /// Copies the drawing echo to clipboard.
        /// </summary>
        /// <returns>A value indicating whether to cancel clipboard operation and found ref start position for paste operations.</returns>
        (bool Success, Data.Position<int> Offset) CopyDrawingEchoToClipboard();

        /// <summary>
        /// Copies the selection to clipboard.
        /// </summary>
        /// <returns>A value indicating whether to cancel clipboard operation and found ref start position for paste operations.</returns>
        (bool Success, Data.Position<int> Offset) CopySelectionToClipboard();

        /// <summary>
        /// Creates the pattern element from the selection.
        /// </summary>
        /// <param name="usePatternElementForRotateSelection">
        ///     if set to <c>true</c> [use pattern element for rotate selection].
        /// </param>
        /// <returns>The pattern element data and found ref start position for create pattern operation.</returns>
        (IPatternElementData PatternElementData, Data.Position<int> Offset) CreatePatternElementFromSelection(bool usePatternElementForRotateSelection);

        /// <summary>
        /// Determines whether [is needle position in view port] [the specified needle position].
        /// </summary>
        /// <param name="needlePositionIndex">Index of the needle position.</param>
        /// <returns>Return true if the needle position index is in the view port.</returns>
        bool IsNeedlePositionInsideViewport(Data.Position<int> needlePositionIndex);

        /// <summary>
        /// Shows the needle position reference mark.
        /// </summary>
        /// <param name="needlePosition">The needle position.</param>
        void ShowNeedlePositionReferenceMark(Data.Position<int> needlePosition);

        /// <summary>
        /// Set the visibility state for the given control data kind
        /// </summary>
        /// <param name="controlDataKind">Supported control data kind</param>
        /// <param name="isVisible">indicator for set the visibility of the controlData</param>
        void SetVisibilityOfControlDataKind(ControlDataKind controlDataKind, bool isVisible = true);

        /// <summary>
        /// Applies the drawing when the "ContinueDrawing"-option is not set.
        /// </summary>
        void ApplyDrawing();

        /// <summary>
        /// Applies the drawing and save positions to continue with the same drawing tool.
        /// </summary>
        void ApplyContinueDrawing();

        /// <summary>
        /// Reinitializes the drawing.
        /// </summary>
        void ReInitialiseDrawing();

        #endregion
    }

    /// <summary>
    /// Represents the application view model of the expanded view.
    /// Implements the type <see cref="IDocumentWindowExpandedViewViewModel" />.
    /// </summary>
    /// <seealso cref="IDocumentWindowExpandedViewViewModel" />
    /// <seealso cref="ApplicationViewModel" />
    /// <seealso cref="Phx.Components.ViewModelFactory.Settings.IStateDataPropertiesViewModel" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public interface IDocumentWindowExpandedViewViewModel : IDocumentWindowPatternViewViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        OpenRasterViewSinglePatternExpandedViewParameter OpenViewParameter { get; }

        /// <summary>
        /// Gets the expanded state data.
        /// </summary>
        IExpandedStateData StateData { get; }

        /// <summary>
        /// Gets the vmf raster view options base view model.
        /// </summary>
        [CanBeNull]
        IVmfExpandedViewOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }

        #endregion

        #region Methods
        /// <summary>
        /// This has the same signature as the design view's SelectEvidenceMessage. Callers that
        /// handle both view kinds can pass the same IEvidenceMessageData to either one. If one
        /// signature changes, the other must change with it, or such callers will no longer compile
        /// against both.
        /// </summary>
        void SelectEvidenceMessage(IEvidenceMessageData messageData);
        #endregion
    }

    /// <summary>
    /// Represents the application view model of the expanded FabricView2 window.
    /// Implements the type <see cref="IDocumentWindowStateDataViewModelBase" />.
    /// </summary>
    /// <seealso cref="IDocumentWindowStateDataViewModelBase" />
    /// <seealso cref="ApplicationViewModel" />
    /// <seealso cref="Phx.Components.ViewModelFactory.Settings.IStateDataPropertiesViewModel" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public interface IDocumentWindowFabricView2ExpandedViewModel : IDocumentWindowFabricView2ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the state data.
        /// </summary>
        IExpandedStateData StateData { get; }

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        OpenFabricView2ExpandedStateParameter OpenViewParameter { get; }

        #endregion
    }

    /// <summary>
    /// Represents the application view model of the FabricView2 for the technical process.
    /// Implements the type <see cref="IDocumentWindowStateDataViewModelBase" />.
    /// </summary>
    /// <seealso cref="IDocumentWindowStateDataViewModelBase" />
    /// <seealso cref="ApplicationViewModel" />
    /// <seealso cref="Phx.Components.ViewModelFactory.Settings.IStateDataPropertiesViewModel" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public interface IDocumentWindowFabricView2TechnicViewModel : IDocumentWindowFabricView2ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the state data.
        /// </summary>
        ITechnicStateData StateData { get; }

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        OpenFabricView2TechnicStateParameter OpenViewParameter { get; }

        #endregion
    }

    /// <summary>
    /// Represents the base class of the view model of a FabricView2.
    /// Derived from <see cref="IDocumentWindowStateDataViewModelBase" />.
    /// </summary>
    /// <seealso cref="IDocumentWindowStateDataViewModelBase" />
    /// <seealso cref="ApplicationViewModel" />
    /// <seealso cref="Phx.Components.ViewModelFactory.Settings.IStateDataPropertiesViewModel" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public interface IDocumentWindowFabricView2ViewModelBase : IDocumentWindowStateDataViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the state data.
        /// </summary>
        ISinglePatternStateDataBase StateData { get; }

        /// <summary>
        /// Gets the fabric view option view model.
        /// </summary>
        IFabricViewOptionViewModel FabricViewOptionViewModel { get; }

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        OpenFabricView2ParameterBase OpenViewParameter { get; }

        #endregion
    }


    /// <summary>
    /// Represents the application view model of the expanded fabric view.
    /// Implements the type <see cref="IDocumentWindowFabricViewExpandedViewModel" />.
    /// </summary>
    /// <seealso cref="IDocumentWindowFabricViewExpandedViewModel" />
    /// <seealso cref="ApplicationViewModel" />
    /// <seealso cref="Phx.Components.ViewModelFactory.Settings.IStateDataPropertiesViewModel" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public interface IDocumentWindowFabricViewExpandedViewModel : IDocumentWindowFabricViewViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the expanded state data.
        /// </summary>
        IExpandedStateData StateData { get; }

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        OpenFabricViewExpandedStateParameter OpenViewParameter { get; }

        #endregion
    }

    /// <summary>
    /// Represents the application view model of the technic fabric view.
    /// Implements the type <see cref="IDocumentWindowFabricViewViewModelBase" />.
    /// </summary>
    /// <seealso cref="IDocumentWindowFabricViewViewModelBase" />
    /// <seealso cref="ApplicationViewModel" />
    /// <seealso cref="Phx.Components.ViewModelFactory.Settings.IStateDataPropertiesViewModel" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public interface IDocumentWindowFabricViewTechnicViewModel : IDocumentWindowFabricViewViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the state data.
        /// </summary>
        ITechnicStateData StateData { get; }

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        OpenFabricViewTechnicStateParameter OpenViewParameter { get; }

        #endregion
    }

    /// <summary>
    /// Represents the base class of the view model of a FabricView.
    /// Derived from <see cref="IDocumentWindowStateDataViewModelBase" />.
    /// </summary>
    /// <seealso cref="IDocumentWindowStateDataViewModelBase" />
    /// <seealso cref="ApplicationViewModel" />
    /// <seealso cref="Phx.Components.ViewModelFactory.Settings.IStateDataPropertiesViewModel" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public interface IDocumentWindowFabricViewViewModelBase : IDocumentWindowStateDataViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the state data.
        /// </summary>
        ISinglePatternStateDataBase StateData { get; }

        /// <summary>
        /// Gets the fabric view option view model.
        /// </summary>
        IFabricViewOptionViewModel FabricViewOptionViewModel { get; }

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        OpenFabricViewParameterBase OpenViewParameter { get; }

        #endregion
    }


    /// <summary>
    /// Represents the application view model of the grading view.
    /// Implements the type <see cref="IDocumentWindowGradingViewViewModel" />.
    /// </summary>
    /// <seealso cref="ApplicationViewModel" />
    /// <seealso cref="Phx.Components.ViewModelFactory.Settings.IStateDataPropertiesViewModel" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public interface IDocumentWindowGradingViewViewModel : IDocumentWindowViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        OpenGradingViewParameter OpenViewParameter { get; }

        /// <summary>
        /// Gets the shape collection.
        /// </summary>
        IShapeCollection ShapeCollection { get; }

        #endregion
    }

    /// <summary>
    /// Represents the base class of the application view model for the jacquard viewModels.
    /// Implements the type <see cref="IDocumentWindowJacquardViewViewModel" />
    /// </summary>
    /// <seealso cref="IDocumentWindowJacquardViewViewModel" />
    public interface IDocumentWindowJacquardViewViewModel : IDocumentWindowDrawingViewViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the vmf raster view options base.
        /// </summary>
        [CanBeNull]
        IVmfJacquardViewOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }

        /// <summary>
        /// Gets the open view parameter.
        /// </summary>
        OpenRasterViewJacquardParameter OpenViewParameter { get; }

        /// <summary>
        /// Gets the state data.
        /// </summary>
        IPatternElementStateData StateData { get;}

        /// <summary>
        /// Gets the local view model of the pattern element (McJacquard).
        /// </summary>
        IPatternElementMcJacquardLocalTemporaryViewModel PatternElementMcJacquardUnmanagedViewModel { get; }

        #endregion
    }
}
