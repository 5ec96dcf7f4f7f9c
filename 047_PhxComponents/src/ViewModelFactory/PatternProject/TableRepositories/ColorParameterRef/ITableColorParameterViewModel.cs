using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farbparameter (ColorParameterRef)</b>.
    /// </summary>
    public interface ITableColorParameterViewModel : ITableRefBaseViewModel<ITableRefColorParameter, ITableItemRefColorParameter, ITableItemColorParameterViewModel>
    {
        /// <summary>
        /// Default item of the color parameter table.
        /// </summary>
        ITableItemColorParameterViewModel DefaultItem { get; }

        /// <summary>
        /// Tritt auf, wenn <b>Gestrickausgabe-Parameter</b> [geändert].
        /// </summary>
        event EventHandler<EventArgs<IKnitOutParameterViewModel, KnitOutParameterRefProperties>> KnitOutParameterChanged;

        /// <summary>
        /// Tritt auf, wenn <b>Gestrickeingabe-Parameter</b> [geändert].
        /// </summary>
        event EventHandler<EventArgs<IKnitInParameterViewModel, KnitInParameterRefProperties>> KnitInParameterChanged;

        /// <summary>
        /// Tritt auf, wenn <b>Bordverarbeitung</b> [geändert].
        /// </summary>
        event EventHandler<EventArgs<IBorderProcessingParameterViewModel, BorderProcessingParameterRefProperties>> BorderProcessingParameterChanged;

        /// <summary>
        /// Tritt auf, wenn <b>Ausklammerung</b> [geändert].
        /// </summary>
        event EventHandler<EventArgs<IClampParameterViewModel, ClampParameterRefProperties>> ClampProcessingParameterChanged;

        /// <summary>
        /// Tritt auf, wenn <b>Intarsienbindung</b> [geändert].
        /// </summary>
        event EventHandler<EventArgs<IIntarsiaBindingParameterViewModel, IntarsiaBindingParameterRefProperties>> IntarsiaBindingParameterChanged;

        /// <summary>
        /// Tritt auf, wenn <b>Fadenführer/Gang</b> [geändert].
        /// </summary>
        event EventHandler<EventArgs<IYarnCarrierParameterViewModel, YarnCarrierParameterRefProperties>> YarnCarrierParameterChanged;

        /// <summary>
        /// Tritt auf, wenn <b>Zusätzliche Parameter</b> [geändert].
        /// </summary>
        event EventHandler<EventArgs<IAdditionalParameterViewModel, AdditionalParameterRefProperties>> AdditionalParameterChanged;

        /// <summary>
        /// Gets or sets the undo group id.
        /// </summary>
        /// <value>The undo group id.</value>
        Guid UndoGroupId { get; set; }
    } // interface ITableColorParameterViewModel
} // namespace
