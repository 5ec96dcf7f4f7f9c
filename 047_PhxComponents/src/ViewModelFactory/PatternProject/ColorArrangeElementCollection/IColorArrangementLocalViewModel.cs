/*
 * Defines a single color arrangement as seen by the UI: its metadata view model, identity as both
 * Guid and Key16, a link back to its collection, a state view model and an optional insert mode.
 * Three events report changes in use, changes in reference and content exchange.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection
{
    public interface IColorArrangementLocalViewModel :
        IColorArrangementViewModelBase
        , IDocumentContentInformation
    {
        /// <summary>
        /// This property has a setter, so the whole metadata view model can be swapped; holders of
        /// the old instance keep listening to that instance.
        /// </summary>
        IColorArrangementMetaDataViewModel MetaDataViewModel { get; set; }
        bool IsWarpSupported { get; }
        /// <summary>
        /// A ushort, so the value ranges from 0 to 65535.
        /// </summary>
        ushort NumberDesignRowsForStart { get; }
        /// <summary>
        /// Two identities sit side by side; the Key16 value is the one the collection's Key16
        /// lookup overload accepts.
        /// </summary>
        Guid Id { get; }
        Key16 Key { get; }
        IColorArrangementCollectionViewModel ColorArrangementCollectionViewModel { get; }

        /// <summary>
        /// Nullable, so null is a legal value for both getter and setter, and callers must handle
        /// it.
        /// </summary>
        GlobalStatusInsertMode? ActiveGlobalStatusInsertMode { get; set; }

        IColorArrangementStateViewModel StateViewModel { get; }

        /// <summary>
        /// Both flags travel as EventArgs&lt;bool&gt;, so a handler reads the new state from the
        /// argument without querying the view model.
        /// </summary>
        event EventHandler<EventArgs<bool>> IsUsedChanged;
        event EventHandler<EventArgs<bool>> IsReferencedChanged;
        /// <summary>
        /// The payload is typed as this same interface, so a handler receives another local view
        /// model as the argument.
        /// </summary>
        event EventHandler<EventArgs<IColorArrangementLocalViewModel>> ContentExchange;
    }
}
