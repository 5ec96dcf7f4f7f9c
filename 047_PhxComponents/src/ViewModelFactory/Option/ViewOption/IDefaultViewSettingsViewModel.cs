/*
 * Keeps default settings for many kinds of view option models and works with them through three
 * verbs. For each of eighteen view kinds the interface declares a Set, a Use and a Reset method
 * taking that kind's options view model, so adding a kind means adding all three here and in every
 * implementation. The verbs differ only by name at this level; what each copies, and in which
 * direction, is left to the implementing class.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;

namespace Phx.Components.ViewModelFactory.Option.ViewOption
{
  public interface IDefaultViewSettingsViewModel : IOptionBase
  {
    /// <summary>
    /// Exposes one design view options instance directly; no other view kind has such a property on
    /// this interface, so other defaults are reached only through the methods below.
    /// </summary>
    IVmfDesignViewOptionsViewModel VmfDesignViewOptionsViewModel { get; }

    /// <summary>
    /// The three fabric methods share one parameter type, IFabricViewOptionViewModel, so only the
    /// method name picks the expanded, expanded design or technic slot; passing a model to the
    /// wrong one still compiles.
    /// </summary>
    void SetFabricViewExpandedOptionDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel);
    void SetFabricViewExpandedOptionDesignDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel);
    void SetFabricViewTechnicOptionDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel);
    void SetLineShapeViewOptionDefault(ILineShapeViewOptionViewModel vmfYcViewOptionsViewModel);
    /// <summary>
    /// Design and design Kw take different interfaces, although both derive from
    /// IVmfDesignViewBaseOptionsViewModel, so each needs its own call.
    /// </summary>
    void SetSinglePatternDesignOptionDefault(IVmfDesignViewOptionsViewModel vmfDesignViewOptionsViewModel);
    void SetSinglePatternDesignKwOptionDefault(IVmfDesignKwViewOptionsViewModel vmfDesignViewOptionsViewModel);
    void SetYarnCarrierOptionDefault(IVmfYcViewOptionsViewModel vmfYcViewOptionsViewModel);
    void SetPatternElementOptionDefault(IVmfPatternElementViewOptionsViewModel vmfPatternElementViewOptionsViewModel);
    void SetPatternElementRasterformOptionDefault(IVmfPatternElementRasterformViewOptionsViewModel vmfPatternElementRasterformViewOptionsViewModel);
    void SetJacquardOptionDefault(IVmfJacquardViewOptionsViewModel vmfJacquardViewOptionsViewModel);
    void SetArgyleOptionDefault(IVmfArgyleViewOptionsViewModel vmfArgyleViewOptionsViewModel);
    void SetRasterformPreviewOptionDefault(IVmfRasterformPreviewOptionsViewModel vmfRasterformPreviewOptionsViewModel);
    void SetSinglePatternExpandedOptionDefault(IVmfExpandedViewOptionsViewModel vmfExpandedViewOptionsViewModel);
    void SetSinglePatternPartlyExpandedOptionDefault(IVmfPartlyExpandedViewOptionsViewModel vmfPartlyExpandedViewOptionsViewModel);
    void SetSinglePatternTechnicOptionDefault(IVmfTechnicViewOptionsViewModel vmfTechnicViewOptionsViewModel);
    /// <summary>
    /// Knitting element defaults alone also take a ModuleTypes value, so every call must name the
    /// module type; the Use and Reset counterparts need it too.
    /// </summary>
    void SetKnittingElementOptionDefault(IVmfKnittingElementViewOptionsViewModel rasterViewKnittingElementOptionViewModel, ModuleTypes moduleType);
    /// <summary>
    /// IVmfCaViewOptionsViewModel derives from IVmfKnittingElementViewOptionsViewModel, so a Ca
    /// model also fits SetKnittingElementOptionDefault; pick the method deliberately.
    /// </summary>
    void SetCaOptionDefault(IVmfCaViewOptionsViewModel caViewOptionsViewModel);
    void SetMaOptionDefault(IVmfMaViewOptionsViewModel maViewOptionsViewModel);

    /// <summary>
    /// Use methods cover the same eighteen kinds as Set, with fabric and line shape moved to the
    /// end.
    /// </summary>
    void UseSinglePatternDesignOptionDefault(IVmfDesignViewOptionsViewModel vmfDesignViewOptionsViewModel);
    void UseSinglePatternDesignKwOptionDefault(IVmfDesignKwViewOptionsViewModel vmfDesignKwViewOptionsViewModel);
    void UseYarnCarrierOptionDefault(IVmfYcViewOptionsViewModel vmfYcViewOptionsViewModel);
    void UsePatternElementOptionDefault(IVmfPatternElementViewOptionsViewModel vmfPatternElementViewOptionsViewModel);
    void UsePatternElementRasterformOptionDefault(IVmfPatternElementRasterformViewOptionsViewModel vmfPatternElementRasterformViewOptionsViewModel);
    void UseJacquardOptionDefault(IVmfJacquardViewOptionsViewModel vmfJacquardViewOptionsViewModel);
    void UseArgyleOptionDefault(IVmfArgyleViewOptionsViewModel vmfArgyleViewOptionsViewModel);
    void UseRasterformPreviewOptionDefault(IVmfRasterformPreviewOptionsViewModel vmfRasterformPreviewOptionsViewModel);
    void UseSinglePatternExpandedOptionDefault(IVmfExpandedViewOptionsViewModel vmfExpandedViewOptionsViewModel);
    void UseSinglePatternPartlyExpandedOptionDefault(IVmfPartlyExpandedViewOptionsViewModel vmfPartlyExpandedViewOptionsViewModel);
    void UseSinglePatternTechnicOptionDefault(IVmfTechnicViewOptionsViewModel vmfTechnicViewOptionsViewModel);
    void UseKnittingElementOptionDefault(IVmfKnittingElementViewOptionsViewModel rasterViewKnittingElementOptionViewModel, ModuleTypes moduleType);
    void UseCaOptionDefault(IVmfCaViewOptionsViewModel caViewOptionsViewModel);
    void UseMaOptionDefault(IVmfMaViewOptionsViewModel maViewOptionsViewModel);
    void UseFabricViewExpandedOptionDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel);
    void UseFabricViewExpandedOptionDesignDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel);
    void UseFabricViewTechnicOptionDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel);
    void UseLineShapeViewOptionDefault(ILineShapeViewOptionViewModel vmfYcViewOptionsViewModel);


    /// <summary>
    /// Reset methods again cover the same eighteen kinds, each with the same parameter type as its
    /// Set and Use counterparts.
    /// </summary>
    void ResetSinglePatternDesignOptionDefault(IVmfDesignViewOptionsViewModel vmfDesignViewOptionsViewModel);
    void ResetSinglePatternDesignKwOptionDefault(IVmfDesignKwViewOptionsViewModel vmfDesignViewOptionsViewModel);
    void ResetYarnCarrierOptionDefault(IVmfYcViewOptionsViewModel vmfYcViewOptionsViewModel);
    void ResetFabricViewExpandedOptionDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel);
    void ResetFabricViewExpandedOptionDesignDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel);
    void ResetFabricViewTechnicOptionDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel);
    void ResetPatternElementOptionDefault(IVmfPatternElementViewOptionsViewModel vmfPatternElementViewOptionsViewModel);
    void ResetPatternElementRasterformOptionDefault(IVmfPatternElementRasterformViewOptionsViewModel vmfPatternElementRasterformViewOptionsViewModel);
    void ResetJacquardOptionDefault(IVmfJacquardViewOptionsViewModel vmfJacquardViewOptionsViewModel);
    void ResetArgyleOptionDefault(IVmfArgyleViewOptionsViewModel vmfArgyleViewOptionsViewModel);
    void ResetRasterformPreviewOptionDefault(IVmfRasterformPreviewOptionsViewModel vmfRasterformPreviewOptionsViewModel);
    void ResetSinglePatternExpandedOptionDefault(IVmfExpandedViewOptionsViewModel vmfExpandedViewOptionsViewModel);
    void ResetSinglePatternPartlyExpandedOptionDefault(IVmfPartlyExpandedViewOptionsViewModel vmfPartlyExpandedViewOptionsViewModel);
    void ResetSinglePatternTechnicOptionDefault(IVmfTechnicViewOptionsViewModel vmfTechnicViewOptionsViewModel);
    void ResetKnittingElementOptionDefault(IVmfKnittingElementViewOptionsViewModel rasterViewKnittingElementOptionViewModel, ModuleTypes moduleType);
    void ResetCaOptionDefault(IVmfCaViewOptionsViewModel caViewOptionsViewModel);
    void ResetMaOptionDefault(IVmfMaViewOptionsViewModel maViewOptionsViewModel);
    void ResetLineShapeViewOptionDefault(ILineShapeViewOptionViewModel viewOptionsViewModel);
  }
}
