using System.ComponentModel;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.Status
{
    /// <summary>
    /// Represents the reporting state used for tracking operational changes.
    /// This state determines whether changes are reported at the project or order level,
    /// or specifically to the currently active view.
    /// </summary>
    public enum ReportingState
    {
        /// <summary>
        /// Reporting changes to the whole project
        /// </summary>
        Project,

        /// <summary>
        /// Reporting changes to the active order
        /// </summary>
        Order,

        /// <summary>
        /// Reporting changes to the design element which is currently active, e.g. order, pattern element, etc.
        /// </summary>
        CurrentView
    }

    /// <summary>
    /// Status view model.
    /// </summary>
    public interface IStatusViewModel : IRepositoryBindingBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether changes are reported to the full project or to the current order being displayed.
        /// </summary>
        ReportingState ReportingState { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether changes are reported to the full project or to the current order being displayed.
        /// </summary>
        bool ToggleReportingStateProjectAndOrder { get; set; }

        /// <summary>
        /// Sets the state of the specified single shape to active.
        /// </summary>
        /// <param name="singleShapeData">The single shape data to activate.</param>
        void SetSingleShapeActive(ISingleShapeData singleShapeData);

        /// <summary>
        /// Sets the specified single shape to inactive.
        /// </summary>
        /// <param name="singleShape">The single shape to set as inactive.</param>
        void SetSingleShapeInactive(ISingleShapeData singleShape);

        /// <summary>
        /// Sets the specified single pattern as active.
        /// </summary>
        /// <param name="singlePatternData">The single pattern data to set as active.</param>
        void SetSinglePatternActive(ISinglePatternData singlePatternData);

        /// <summary>
        /// Sets the specified single pattern as inactive.
        /// </summary>
        /// <param name="singlePatternData">The single pattern data to set as inactive.</param>
        void SetSinglePatternInactive(ISinglePatternData singlePatternData);

        /// <summary>
        /// Gets the <see cref="IUsedInformationViewModel"/> of this <see cref="IStatusViewModel"/>.
        /// </summary>
        IUsedInformationViewModel UsedInformationViewModel { get; }

        /// <summary>
        /// Sets the specified pattern element as active.
        /// </summary>
        /// <param name="patternElement">The pattern element to set as active.</param>
        void SetPatternElementActive(IPatternElementData patternElement);

        /// <summary>
        /// Sets the specified pattern element as inactive.
        /// </summary>
        /// <param name="patternElement">The pattern element to set as inactive.</param>
        void SetPatternElementInactive(IPatternElementData patternElement);

        /// <summary>
        /// Sets the specified module as active.
        /// </summary>
        /// <param name="module">The module data to set as active.</param>
        void SetKnittingElementActive(IModuleData module);

        /// <summary>
        /// Sets the specified module as inactive.
        /// </summary>
        /// <param name="moduleData">The module data to set as inactive.</param>
        void SetKnittingElementInactive(IModuleData moduleData);

        /// <summary>
        /// Sets the color arrangement element as active.
        /// </summary>
        /// <param name="colorArrangementData">The color arrangement data to set as active.</param>
        void SetColorArrangeElementActive(IColorArrangementData colorArrangementData);

        /// <summary>
        /// Sets the specified color arrangement data to inactive.
        /// </summary>
        /// <param name="colorArrangementData">The color arrangement data to set as inactive.</param>
        void SetColorArrangeElementInactive(IColorArrangementData colorArrangementData);

        /// <summary>
        /// Sets the specified module arrangement data as active.
        /// </summary>
        /// <param name="moduleArrangementData">The module arrangement id to activate.</param>
        void SetKnittingArrangeElementActive(IModuleArrangementData moduleArrangementData);

        /// <summary>
        /// Sets the specified knitting arrangement element to inactive.
        /// </summary>
        /// <param name="moduleArrangementData">The knitting arrangement element to set as inactive.</param>
        void SetKnittingArrangeElementInactive(IModuleArrangementData moduleArrangementData);
    }
}
