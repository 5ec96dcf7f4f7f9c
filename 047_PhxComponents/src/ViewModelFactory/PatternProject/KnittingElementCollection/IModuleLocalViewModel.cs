/*
 * Defines a single module as seen by the UI. It carries cast-off settings, a KeKey16 key, a flag,
 * a collection back-reference, and view models for predefined distortions, state and row range
 * marks. Four events report typed property changes, content exchange, reference changes and use
 * changes.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.PredefinedDistortion;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection
{
    public interface IModuleLocalViewModel :
        IModuleViewModelBase
        , IDocumentContentInformation
        , IKnittingActionPropertyId
    {
        /// <summary>
        /// A byte, so the row count ranges from 0 to 255.
        /// </summary>
        byte CastOffDelayedPatternRows { get; set; }
        bool IsCastOffDelayedForBindOffModules { get; set; }
        IModuleCollectionViewModel ModuleCollectionViewModel { get; }
        /// <summary>
        /// Typed KeKey16, matching the KeKey16 lookup overload on the collection.
        /// </summary>
        KeKey16 Key { get; }
        bool IsDalranixDbStart { get; }
        /// <summary>
        /// Each module exposes its own predefined distortion collection and row range mark table
        /// view models.
        /// </summary>
        IPredefinedDistortionCollectionViewModel PredefinedDistortionCollectionViewModel { get; }
        IKnittingElementStateViewModel StateViewModel { get; }
        ITableRowRangeMarkViewModel TableRowRangeMarkViewModel { get; }

        /// <summary>
        /// Handlers receive ModuleDataProperties arguments.
        /// </summary>
        event EventHandler<EventArgs<ModuleDataProperties>> Changed;
        event EventHandler<EventArgs<IModuleLocalViewModel>> ContentExchange;
        /// <summary>
        /// The bool payload carries the new state, so handlers need not query the view model.
        /// </summary>
        event EventHandler<EventArgs<bool>> IsReferencedChanged;
        event EventHandler<EventArgs<bool>> IsUsedChanged;
    }
}
