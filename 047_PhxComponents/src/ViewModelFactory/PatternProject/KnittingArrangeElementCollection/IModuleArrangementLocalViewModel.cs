/*
 * Defines a single module arrangement as seen by the UI: a replaceable metadata view model, Guid
 * and Key16 identity, a collection back-reference, a state view model and an optional insert mode.
 * Events report use, reference and content-exchange changes.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection
{
    public interface IModuleArrangementLocalViewModel :
        IModuleArrangementViewModelBase
        , IDocumentContentInformation
    {
        /// <summary>
        /// The setter allows replacing the whole metadata view model; existing subscribers stay
        /// attached to the old instance.
        /// </summary>
        IModuleArrangementMetaDataViewModel MetaDataViewModel { get; set; }
        /// <summary>
        /// Two identities: a Guid, and a Key16 that the collection's Key16 lookup overload accepts.
        /// </summary>
        Guid Id { get; }
        Key16 Key { get; }
        IModuleArrangementCollectionViewModel ModuleArrangementCollectionViewModel { get; }

        /// <summary>
        /// Nullable, so null is a valid value to read or assign.
        /// </summary>
        GlobalStatusInsertMode? ActiveGlobalStatusInsertMode { get; set; }

        IModuleArrangementStateViewModel StateViewModel { get; }

        /// <summary>
        /// The bool payload carries the new state, so handlers need not query the view model.
        /// </summary>
        event EventHandler<EventArgs<bool>> IsUsedChanged;
        event EventHandler<EventArgs<bool>> IsReferencedChanged;
        /// <summary>
        /// The payload is another IModuleArrangementLocalViewModel, typed as this same interface.
        /// </summary>
        event EventHandler<EventArgs<IModuleArrangementLocalViewModel>> ContentExchange;
    }
}
