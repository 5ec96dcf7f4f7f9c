using System.Collections.Generic;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;
using Phx.Components.ViewModelFactory.StaticRepositories.KwLayer;
using Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind;
using static Phx.Components.ViewModelFactory.ViewModel;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection
{
    /// <summary>
    /// Erweitert einen "UnionKeKeyOrId" an sich um Informationen zum ViewModel und der jeweiligen ViewModelBase
    /// <para></para>
    /// sollten von durchzuführenden Änderungen Sprachressourcen betroffen sein, folgen Sie bitte den Hinweisen zur Lokalisierung:
    /// <para>"..Entwicklungsrichtlinien/Lokalisierung"</para>
    /// </summary>
    public partial interface IKnittingActionIdentifierViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Selects which repository lookup UpdateKnittingAction uses; IsPatternElement takes
        /// priority over IsColorArrangement. Changing it does not run the lookup again until
        /// UnionKeKeyOrId changes.
        /// </summary>
        bool IsPatternElement { get; set; }
        bool IsColorArrangement { get; set; }
        /// <summary>
        /// Setting a different value runs the view-model lookup again before PropertyChanged is
        /// raised.
        /// </summary>
        UnionKeKeyOrId UnionKeKeyOrId { get; set; }
        IRepositoryCollectionViewModel RepositoryCollectionViewModel { get; }

        /// <summary>
        /// gibt an ob der aktuelle "UnionKeKeyOrId" vom Typ EmptyUnion ist
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// gibt die KnittingActionViewModel für den aktuellen UnionKeKeyOrId zurück
        /// <para></para>
        /// ist für einen leeren unionKeKeyOrId "null" 
        /// </summary>
        IKnittingActionViewModelBase KnittingActionViewModel { get; }

        /// <summary>
        /// gibt die SpiegelungsDaten für den aktuellen "UnionKeKeyOrId" zurück
        /// <para></para>
        /// ist für einen leeren "unionKeKeyOrId" "null" 
        /// </summary>
        IMirrorKindItemViewModel KnittingElementMirrorKindViewModel { get; }

        /// <summary>
        /// gibt die KnittingTechnologieDaten für den aktuellen "UnionKeKeyOrId" zurück
        /// <para></para>
        /// ist für einen leeren "unionKeKeyOrId" "null" 
        /// </summary>
        IKnittingTechnologyItemViewModel KnittingElementKnittingTechnologyViewModel { get; }

        /// <summary>
        /// gibt die StrickLageDaten für den aktuellen "UnionKeKeyOrId" zurück
        /// <para></para>
        /// ist für einen leeren "unionKeKeyOrId" "null" 
        /// </summary>
        IKwLayerItemViewModel KnittingElementKwLayerViewModel { get; }
    }
}
