using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;
using Phx.Components.ViewModelFactory.StaticRepositories.KwLayer;
using Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;

/// <summary>
/// Provides an abstraction for a choice to pick a knitting action, which is either a
/// replacement symbol/pattern or a modifier.
/// </summary>
///
/// <remarks>
/// Depending on the actual establishment in a UI control (e.g. <i>KnittingActionListBox </i>,
/// <i>KnittingActionComboBox</i>) a specific <see cref="KnittingActionComboBox.SelectionMode"/> can be set.
/// </remarks>
public partial interface IKnittingActionIdentifierViewModel : IRepositoryBindingBase
{
    // The members stand in the fuller piece beside the class (046 KnittingActionIdentifierViewModel.cs).
}

/// <summary>
/// Provides an abstraction for a choice to pick a knitting action, which is either a
/// replacement symbol/pattern or a modifier, and in addition it allows the mode <i>with inheritance</i>.
/// </summary>
///
/// <remarks>
/// Depending on the actual establishment in context of a UI control (e.g. <i>KnittingActionCaptionColumnEditor </i>,
/// <i>KnittingActionColumnEditor</i>) a specific <see cref="KnittingActionColumnEditor.SelectionMode"/> can be set.
/// The view model object supports the propagation of different modes (e.g. <i>KnittingAction</i>,
/// <i>MirrorMode ...</i>) from the inheritance level to the <i>Pattern/PatternProject/PatternElement</i> level,
/// respectively. Usually user can opt to <i>inherit</i> a specific property from the higher
/// hierarchy (<i>Inheritance</i>) or <i>manually select</i> one which will serve to overwrite the
/// valid and underlying inherited parameters.
/// </remarks>
public interface IKnittingActionIdentifierWithInheritanceViewModel : IRepositoryBindingBase
{
    /// <summary>
    /// Gets the combined key or id representing a specific (dependent) pattern element.
    /// </summary>
    /// <returns>
    /// The combined key or id representing a specific (dependent) pattern element.
    /// </returns>
    UnionKeKeyOrId? UnionKeKeyOrId { get; }

    /// <summary>
    /// Gets the combined key or id representing a specific (inherited) default pattern element.
    /// </summary>
    /// <returns>
    /// The combined key or id representing a specific (inherited) default pattern element.
    /// </returns>
    UnionKeKeyOrId DefaultUnionKeKeyOrId { get; }

    /// <summary>
    /// Gets a value indicating if there has been a selection at all.
    /// </summary>
    /// <returns>
    /// A value indicating if there has been a selection at all.
    /// </returns>
    bool IsNull { get; }

    /// <summary>
    /// Gets a value indicating whether a knitting action has been selected.
    /// </summary>
    /// <returns>
    /// A value indicating whether a knitting action has been selected.
    /// </returns>
    bool IsEmpty { get; }

    /// <summary>
    /// Gets selected <see cref="IKnittingActionViewModelBase"/> target (dependent) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IKnittingActionViewModelBase"/> target (dependent) object.
    /// </returns>
    IKnittingActionViewModelBase KnittingActionViewModel { get; }

    /// <summary>
    /// Gets the selected <see cref="IMirrorKindItemViewModel"/> target (dependent) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IMirrorKindItemViewModel"/> target (dependent) object.
    /// </returns>
    IMirrorKindItemViewModel KnittingElementMirrorKindViewModel { get; }

    /// <summary>
    /// Gets the selected <see cref="IKnittingTechnologyItemViewModel"/> target (dependent) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IKnittingTechnologyItemViewModel"/> target (dependent) object.
    /// </returns>
    IKnittingTechnologyItemViewModel KnittingElementKnittingTechnologyViewModel { get; }

    /// <summary>
    /// Gets selected <see cref="IKwLayerItemViewModel"/> target (dependent) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IKwLayerItemViewModel"/> target (dependent) object.
    /// </returns>
    IKwLayerItemViewModel KnittingElementKwLayerViewModel { get; }

    /// <summary>
    /// Gets a value indicating whether a default/inherited knitting action has been selected.
    /// </summary>
    /// <returns>
    /// A value indicating whether a default/inherited knitting action has been selected.
    /// </returns>
    bool IsDefaultEmpty { get; }

    /// <summary>
    /// Gets selected <see cref="IKnittingActionViewModelBase"/> target (inherited/default) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IKnittingActionViewModelBase"/> target (inherited/default) object.
    /// </returns>
    IKnittingActionViewModelBase DefaultKnittingActionViewModel { get; }

    /// <summary>
    /// Gets the selected <see cref="IMirrorKindItemViewModel"/> target (inherited/default) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IMirrorKindItemViewModel"/> target (inherited/default) object.
    /// </returns>
    IMirrorKindItemViewModel DefaultKnittingElementMirrorKindViewModel { get; }

    /// <summary>
    /// Gets the selected <see cref="IKnittingTechnologyItemViewModel"/> target (inherited/default) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IKnittingTechnologyItemViewModel"/> target (inherited/default) object.
    /// </returns>
    IKnittingTechnologyItemViewModel DefaultKnittingElementKnittingTechnologyViewModel { get; }

    /// <summary>
    /// Gets selected <see cref="IKwLayerItemViewModel"/> target (inherited/default) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IKwLayerItemViewModel"/> target (inherited/default) object.
    /// </returns>
    IKwLayerItemViewModel DefaultKnittingElementKwLayerViewModel { get; }

    /// <summary>
    /// Gets selected <see cref="IRegionizedModuleViewModel"/> target (dependent) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IRegionizedModuleViewModel"/> target (dependent) object.
    /// </returns>
    IRegionizedModuleViewModel CurrentRegionizedModuleViewModel { get; }

    /// <summary>
    /// Gets selected <see cref="IRegionizedModuleViewModel"/> target (inherited/default) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IRegionizedModuleViewModel"/> target (inherited/default) object.
    /// </returns>
    IRegionizedModuleViewModel DefaultCurrentRegionizedModuleViewModel { get; }
}

/// <summary>
/// Provides an abstraction for a choice to pick a knitting action, which is either a
/// replacement symbol/pattern or a modifier, and in addition it allows the mode <i>with inheritance</i>.
/// </summary>
///
/// <remarks>
/// Depending on the actual establishment in context of a UI control (e.g. <i>KnittingActionCaptionColumnEditor </i>,
/// <i>KnittingActionColumnEditor</i>) a specific <see cref="KnittingActionColumnEditor.SelectionMode"/> can be set.
/// The view model object supports the propagation of different modes (e.g. <i>KnittingAction</i>,
/// <i>MirrorMode ...</i>) from the inheritance level to the <i>Pattern/PatternProject/PatternElement</i> level,
/// respectively. Usually user can opt to <i>inherit</i> a specific property from the higher
/// hierarchy (<i>Inheritance</i>) or <i>manually select</i> one which will serve to overwrite the
/// valid and underlying inherited parameters.
/// </remarks>
public interface IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel : IRepositoryBindingBase
{
    /// <summary>
    /// Gets or sets the combined key or id representing a specific (dependent) repository (modifier/replacement symbol) object.
    /// </summary>
    /// <returns>
    /// The combined key or id representing a specific (dependent) repository (modifier/replacement symbol) object.
    /// </returns>
    UnionKeKeyOrId? UnionKeKeyOrId { get; set; }

    /// <summary>
    /// Gets the combined key or id representing a specific (inherited) default repository (modifier/replacement symbol) object.
    /// </summary>
    /// <returns>
    /// The default combined key or id representing a specific (inherited) default repository (modifier/replacement symbol) object.
    /// </returns>
    UnionKeKeyOrId DefaultUnionKeKeyOrId { get; set; }

    /// <summary>
    /// Gets or sets the combined key or id representing a specific (dependent) pattern element.
    /// </summary>
    /// <returns>
    /// The combined key or id representing a specific (dependent) pattern element.
    /// </returns>
    UnionKeyOrId? PatternElementKeyOrId { get; set; }

    /// <summary>
    /// Gets the combined key or id representing a specific (inherited) default pattern element.
    /// </summary>
    /// <returns>
    /// The combined key or id representing a specific (inherited) default pattern element.
    /// </returns>
    UnionKeyOrId DefaultPatternElementKeyOrId { get; set; }

    /// <summary>
    /// Gets a value indicating if there has been a selection at all.
    /// </summary>
    /// <returns>
    /// A value indicating if there has been a selection at all.
    /// </returns>
    bool IsNull { get; }

    /// <summary>
    /// Gets a value indicating whether a knitting action has been selected.
    /// </summary>
    /// <returns>
    /// A value indicating whether a knitting action has been selected.
    /// </returns>
    bool IsEmpty { get; }

    /// <summary>
    /// Gets selected <see cref="IKnittingActionViewModelBase"/> target (dependent) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IKnittingActionViewModelBase"/> target (dependent) object.
    /// </returns>
    IKnittingActionViewModelBase KnittingActionViewModel { get; }

    /// <summary>
    /// Gets the selected <see cref="IMirrorKindItemViewModel"/> target (dependent) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IMirrorKindItemViewModel"/> target (dependent) object.
    /// </returns>
    IMirrorKindItemViewModel KnittingElementMirrorKindViewModel { get; }

    /// <summary>
    /// Gets the selected <see cref="IKnittingTechnologyItemViewModel"/> target (dependent) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IKnittingTechnologyItemViewModel"/> target (dependent) object.
    /// </returns>
    IKnittingTechnologyItemViewModel KnittingElementKnittingTechnologyViewModel { get; }

    /// <summary>
    /// Gets a value indicating whether a default/inherited knitting action has been selected.
    /// </summary>
    /// <returns>
    /// A value indicating whether a default/inherited knitting action has been selected.
    /// </returns>
    bool IsDefaultEmpty { get; }

    /// <summary>
    /// Gets selected <see cref="IKnittingActionViewModelBase"/> target (inherited/default) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IKnittingActionViewModelBase"/> target (inherited/default) object.
    /// </returns>
    IKnittingActionViewModelBase DefaultKnittingActionViewModel { get; }

    /// <summary>
    /// Gets the selected <see cref="IMirrorKindItemViewModel"/> target (inherited/default) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IMirrorKindItemViewModel"/> target (inherited/default) object.
    /// </returns>
    IMirrorKindItemViewModel DefaultKnittingElementMirrorKindViewModel { get; }

    /// <summary>
    /// Gets the selected <see cref="IKnittingTechnologyItemViewModel"/> target (inherited/default) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IKnittingTechnologyItemViewModel"/> target (inherited/default) object.
    /// </returns>
    IKnittingTechnologyItemViewModel DefaultKnittingElementKnittingTechnologyViewModel { get; }

    /// <summary>
    /// Gets selected <see cref="IKwLayerItemViewModel"/> target (inherited/default) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IKwLayerItemViewModel"/> target (inherited/default) object.
    /// </returns>
    IKwLayerItemViewModel DefaultKnittingElementKwLayerViewModel { get; }

    /// <summary>
    /// Gets selected <see cref="IRegionizedModuleViewModel"/> target (dependent) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IRegionizedModuleViewModel"/> target (dependent) object.
    /// </returns>
    IRegionizedModuleViewModel CurrentRegionizedModuleViewModel { get; }

    /// <summary>
    /// Gets selected <see cref="IRegionizedModuleViewModel"/> target (inherited/default) object.
    /// </summary>
    /// <returns>
    /// The selected <see cref="IRegionizedModuleViewModel"/> target (inherited/default) object.
    /// </returns>
    IRegionizedModuleViewModel DefaultCurrentRegionizedModuleViewModel { get; }
}
