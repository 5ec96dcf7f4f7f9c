/*
 * Holds one application-wide default for each raster, fabric, stitch notation and shape view
 * option, and moves those defaults between embedded XML resources, a persisted XML element and an
 * InterProcessData store. The constructor builds every option view model and hands the
 * non-knitting-element raster options one shared colors-and-settings instance. It fills every
 * option from embedded resources, then overlays whatever defaults InterProcessData holds for some
 * of them. Save writes each option as a named child under a Version 1 root, and Load dispatches
 * the children back by name. The Set, Use and Reset methods store a caller's options as the
 * default, copy the default into a caller's view model, or reload the default from its resource
 * and then copy it out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.Option.ViewOption.StitchNotation;

namespace Phx.Components.ViewModelFactory.Option.ViewOption
{
    /// <summary>
    /// Knitting element options live in a dictionary keyed by module type. Every other option is a
    /// get-only property assigned once in the constructor, so the instances never change and only
    /// their contents are loaded or copied.
    /// </summary>
    public class DefaultViewSettingsViewModel : BindingBase, IDefaultViewSettingsViewModel, IOptionBase
    {
        /// <summary>
        /// Holds one entry per ModuleTypes value. Save writes and Load reads one child element per
        /// key. Setting a knitting element default overwrites all entries with the same XML, while
        /// resources fill each entry separately.
        /// </summary>
        private readonly Dictionary<ModuleTypes, VmfKnittingElementViewOptionsViewModel> knittingElementRasterViewOptions = new();

        /// <summary>
        /// Construction order matters. The options must exist before LoadDefaultSettings fills
        /// them, and LoadDefaultSettings must run before LoadFromInterProcessData so that stored
        /// defaults override the embedded ones rather than the reverse.
        /// </summary>
        public DefaultViewSettingsViewModel()
        {
            // Every module type gets its own template (the types another version skips - MethodCall,
            // Eol, TransferKanten and TransferOsen - do not exist here). The property getters below
            // index the dictionary directly, so removing one of their types from it throws
            // KeyNotFoundException on access.
            foreach (var moduleType in Enum.GetValues(typeof(ModuleTypes)))
            {
                switch 
                    (moduleType)
                {
                    // case ModuleTypes.MethodCall: (other version)
                    // case ModuleTypes.Eol: (other version)
                    //     break;
                    // case ModuleTypes.TransferKanten: (other version)
                    // case ModuleTypes.TransferOsen: break; (other version)
                    default:
                    {
                        knittingElementRasterViewOptions.Add((ModuleTypes)moduleType, new VmfKnittingElementViewOptionsViewModel());
                        break;
                    }
                }
            }

            // A single instance is fetched and passed to every raster option below, so they all
            // share one colors-and-settings object.
            var stateColorsAndSettings = DependencyInjectionFactory.GetInstance<IColorsAndSettingsForRasterViewsData>();

            // The property is typed by its interface, so InitStateColorsAndSettings is reached
            // through a cast to the raster base class. The object was just created as a concrete
            // class, so the cast holds here.
            VmfDesignViewOptionsViewModel = new VmfDesignViewOptionsViewModel();
            ((VmfRasterViewBaseOptionsViewModel)VmfDesignViewOptionsViewModel).InitStateColorsAndSettings(stateColorsAndSettings);

            // DesignKw is also exposed through its interface type, hence the same cast.
            VmfDesignKwViewOptionsViewModel = new VmfDesignKwViewOptionsViewModel();
            ((VmfRasterViewBaseOptionsViewModel)VmfDesignKwViewOptionsViewModel).InitStateColorsAndSettings(stateColorsAndSettings);

            // From here on the properties have concrete types, so InitStateColorsAndSettings is
            // called directly.
            VmfExpandedViewOptionsViewModel = new VmfExpandedViewOptionsViewModel();
            VmfExpandedViewOptionsViewModel.InitStateColorsAndSettings(stateColorsAndSettings);

            VmfPartlyExpandedViewOptionsViewModel = new VmfPartlyExpandedViewOptionsViewModel();
            VmfPartlyExpandedViewOptionsViewModel.InitStateColorsAndSettings(stateColorsAndSettings);

            VmfTechnicViewOptionsViewModel = new VmfTechnicViewOptionsViewModel();
            VmfTechnicViewOptionsViewModel.InitStateColorsAndSettings(stateColorsAndSettings);
            
            // Fabric, stitch notation and shape options get no colors and settings, and neither do
            // the knitting element entries created above.
            SinglePatternFabricViewExpandedOption = new FabricViewOptionViewModel();
            SinglePatternFabricViewTechnicOption = new FabricViewOptionViewModel();
            SinglePatternFabricViewExpandedOptionDesign = new FabricViewOptionViewModel();
            
            SinglePatternStitchNotationViewExpandedOption = new StitchNotationViewOptionViewModel();
            SinglePatternStitchNotationViewTechnicOption = new StitchNotationViewOptionViewModel();
            
            LineShapeViewOption = new LineShapeViewOptionViewModel();
            GradingShapeViewOption = new GradingShapeViewOptionViewModel();

            VmfPatternElementOptionsViewModel = new VmfPatternElementOptionsViewModel();
            VmfPatternElementOptionsViewModel.InitStateColorsAndSettings(stateColorsAndSettings);

            VmfPatternElementRasterformOptionsViewModel = new VmfPatternElementRasterformOptionsViewModel();
            VmfPatternElementRasterformOptionsViewModel.InitStateColorsAndSettings(stateColorsAndSettings);

            VmfJacquardOptionsViewModel = new VmfJacquardOptionsViewModel();
            VmfJacquardOptionsViewModel.InitStateColorsAndSettings(stateColorsAndSettings);

            VmfCaViewOptionsViewModel = new VmfCaViewOptionsViewModel();
            VmfCaViewOptionsViewModel.InitStateColorsAndSettings(stateColorsAndSettings);

            VmfMaViewOptionsViewModel = new VmfMaViewOptionsViewModel();
            VmfMaViewOptionsViewModel.InitStateColorsAndSettings(stateColorsAndSettings);

            VmfYcViewOptionsViewOption = new VmfYcViewOptionsViewModel();
            VmfYcViewOptionsViewOption.InitStateColorsAndSettings(stateColorsAndSettings);
            
            VmfRasterformPreviewOptionsViewModel = new VmfRasterformPreviewOptionsViewModel();
            VmfRasterformPreviewOptionsViewModel.InitStateColorsAndSettings(stateColorsAndSettings);

            VmfArgyleOptionsViewModel = new VmfArgyleOptionsViewModel();
            VmfArgyleOptionsViewModel.InitStateColorsAndSettings(stateColorsAndSettings);
            
            // Fills every option from its embedded XML resource first, giving each a base value
            // before any stored default is applied.
            LoadDefaultSettings();
            // Overlays stored defaults on the resource values just loaded. A null, empty or
            // unparsable stored entry leaves the resource value in place.
            LoadFromInterProcessData();
        }

        /// <summary>
        /// Only Save, Load and LoadDefaultSettings touch this option. It has no Set, Use or Reset
        /// method, and nothing from InterProcessData is applied to it.
        /// </summary>
        public GradingShapeViewOptionViewModel GradingShapeViewOption { get; }

        // (other version: ModuleTypes holds no Tmr, the marking form module this template was kept for)
        // public VmfKnittingElementViewOptionsViewModel KnittingElementMarkingFormElementRasterViewOption
        // {
        //     // Indexes the dictionary directly and throws if Tmr was ever left out of it in the
        //     // constructor. The same holds for every knitting element getter below.
        //     get { return this.knittingElementRasterViewOptions[ModuleTypes.Tmr]; }
        // }

        public LineShapeViewOptionViewModel LineShapeViewOption { get; }

        /// <summary>
        /// The three fabric options are separate instances that are saved, loaded, set and reset
        /// independently, each with its own InterProcessData entry.
        /// </summary>
        public FabricViewOptionViewModel SinglePatternFabricViewExpandedOption { get; }

        public FabricViewOptionViewModel SinglePatternFabricViewExpandedOptionDesign { get; }

        public FabricViewOptionViewModel SinglePatternFabricViewTechnicOption { get; }

        /// <summary>
        /// Like the grading shape option, both stitch notation options are filled only from
        /// resources and by Load, and are written only by Save.
        /// </summary>
        public StitchNotationViewOptionViewModel SinglePatternStitchNotationViewExpandedOption { get; }

        public StitchNotationViewOptionViewModel SinglePatternStitchNotationViewTechnicOption { get; }

        public VmfCaViewOptionsViewModel VmfCaViewOptionsViewModel { get; }

        public VmfExpandedViewOptionsViewModel VmfExpandedViewOptionsViewModel { get; }

        public VmfPartlyExpandedViewOptionsViewModel VmfPartlyExpandedViewOptionsViewModel { get; }

        /// <summary>
        /// Each knitting element getter indexes the dictionary with a fixed key.
        /// SetKnittingElementOptionDefault and LoadFromInterProcessData load the same XML into
        /// every entry, so these getters can return differing values only after per-type resource
        /// loads or Load.
        /// </summary>
        public VmfKnittingElementViewOptionsViewModel VmfKnittingElementBindOffFormModuleViewOptionsViewModel
        {
            get { return this.knittingElementRasterViewOptions[ModuleTypes.BindOffFormModule]; }
        }

        public VmfKnittingElementViewOptionsViewModel VmfKnittingElementDesignTechnicModuleViewOptionsViewModel
        {
            get { return this.knittingElementRasterViewOptions[ModuleTypes.DesignTechnicModule]; }
        }

        public VmfKnittingElementViewOptionsViewModel VmfKnittingElementDrawingModuleViewOptionsViewModel
        {
            get { return this.knittingElementRasterViewOptions[ModuleTypes.DrawingModule]; }
        }

        public VmfKnittingElementViewOptionsViewModel VmfKnittingElementJacquardElementViewOptionsViewModel
        {
            get { return this.knittingElementRasterViewOptions[ModuleTypes.JacquardElement]; }
        }

        public VmfKnittingElementViewOptionsViewModel VmfKnittingElementMultiNarrowingFormModuleViewOptionsViewModel
        {
            get { return this.knittingElementRasterViewOptions[ModuleTypes.MultiNarrowingFormModule]; }
        }

        public VmfKnittingElementViewOptionsViewModel VmfKnittingElementMultiWideningFormModuleViewOptionsViewModel
        {
            get { return this.knittingElementRasterViewOptions[ModuleTypes.MultiWideningFormModule]; }
        }

        public VmfKnittingElementViewOptionsViewModel VmfKnittingElementNarrowingFormModuleViewOptionsViewModel
        {
            get { return this.knittingElementRasterViewOptions[ModuleTypes.NarrowingFormModule]; }
        }

        public VmfKnittingElementViewOptionsViewModel VmfKnittingElementStartElementViewOptionsViewModel
        {
            get { return this.knittingElementRasterViewOptions[ModuleTypes.StartElement]; }
        }

        public VmfKnittingElementViewOptionsViewModel VmfKnittingElementTechnicViewOptionsViewModel
        {
            get { return this.knittingElementRasterViewOptions[ModuleTypes.TechnicModule]; }
        }

        public VmfKnittingElementViewOptionsViewModel VmfKnittingElementWideningFormModuleViewOptionsViewModel
        {
            get { return this.knittingElementRasterViewOptions[ModuleTypes.WideningFormModule]; }
        }

        public VmfMaViewOptionsViewModel VmfMaViewOptionsViewModel { get; }

        public VmfPatternElementOptionsViewModel VmfPatternElementOptionsViewModel { get; }

        public VmfPatternElementRasterformOptionsViewModel VmfPatternElementRasterformOptionsViewModel { get; }

        public VmfJacquardOptionsViewModel VmfJacquardOptionsViewModel { get; }
        public VmfArgyleOptionsViewModel VmfArgyleOptionsViewModel { get; }

        public VmfRasterformPreviewOptionsViewModel VmfRasterformPreviewOptionsViewModel { get; }

        public VmfTechnicViewOptionsViewModel VmfTechnicViewOptionsViewModel { get; }

        public VmfYcViewOptionsViewModel VmfYcViewOptionsViewOption { get; }

        public IVmfDesignViewOptionsViewModel VmfDesignViewOptionsViewModel { get; }
        
        public IVmfDesignKwViewOptionsViewModel VmfDesignKwViewOptionsViewModel { get; }

        /// <summary>
        /// Writes the full set of defaults as children of the given element and returns that same
        /// element. Child names are enum member names, or the KnittingElementRasterView prefix
        /// joined to a module type, ColorArrangement or ModuleArrangement. Load depends on exactly
        /// these names, so renaming a member or suffix makes earlier saved children unrecognised.
        /// </summary>
        public XElement Save(XElement targetElement)
        {
            // Load rejects the whole node unless this attribute reads exactly 1. Changing the
            // number here without changing Load would make newly saved nodes unreadable.
            targetElement.SetAttributeValue("Version", 1);

            // Writes one child per dictionary entry in the dictionary's enumeration order. Load
            // does not depend on this order because it dispatches by name.
            foreach (var singleKnittingElementRasterViewOption in this.knittingElementRasterViewOptions)
            {
                // For ModuleTypes.DrawingModule the name becomes
                // KnittingElementRasterViewDrawingModule, because string concatenation appends the
                // enum member name.
                var knittingElementRasterViewMListeNode = new XElement("KnittingElementRasterView" + singleKnittingElementRasterViewOption.Key);
                singleKnittingElementRasterViewOption.Value.Save(knittingElementRasterViewMListeNode);
                targetElement.Add(knittingElementRasterViewMListeNode);
            }

            // VmfDesignViewOptionsViewModel
            targetElement.Add(this.VmfDesignViewOptionsViewModel.Save(new XElement(DefaultViewSettingsProperties.SinglePatternRasterViewDesign.ToString())));

            // VmfDesignKwViewOptionsViewModel
            targetElement.Add(this.VmfDesignKwViewOptionsViewModel.Save(new XElement(DefaultViewSettingsProperties.SinglePatternRasterViewDesignKw.ToString())));

            // SinglePatternRasterViewExpandedOption
            targetElement.Add(this.VmfExpandedViewOptionsViewModel.Save(new XElement(DefaultViewSettingsProperties.SinglePatternRasterViewExpanded.ToString())));

            // VmfPartlyExpandedViewOptionsViewModel
            targetElement.Add(
                this.VmfPartlyExpandedViewOptionsViewModel.Save(new XElement(DefaultViewSettingsProperties.SinglePatternRasterViewPartlyExpanded.ToString())));

            // SinglePatternRasterViewTechnicOption
            targetElement.Add(this.VmfTechnicViewOptionsViewModel.Save(new XElement(DefaultViewSettingsProperties.SinglePatternRasterViewTechnic.ToString())));

            // SinglePatternFabricViewOption
            targetElement.Add(this.SinglePatternFabricViewExpandedOption.Save(new XElement(DefaultViewSettingsProperties.SinglePatternFabricViewExpanded.ToString())));

            // SinglePatternFabricDesignViewOption
            targetElement.Add(this.SinglePatternFabricViewExpandedOptionDesign.Save(new XElement(DefaultViewSettingsProperties.SinglePatternFabricViewExpandedDesign.ToString())));

            // SinglePatternFabricViewOption
            targetElement.Add(this.SinglePatternFabricViewTechnicOption.Save(new XElement(DefaultViewSettingsProperties.SinglePatternFabricViewTechnic.ToString())));

            // SinglePatternStitchNotationViewExpandedOption
            targetElement.Add(this.SinglePatternStitchNotationViewExpandedOption.Save(new XElement(DefaultViewSettingsProperties.SinglePatternStitchNotationViewExpanded.ToString())));

            // SinglePatternStitchNotationViewTechnicOption
            targetElement.Add(this.SinglePatternStitchNotationViewTechnicOption.Save(new XElement(DefaultViewSettingsProperties.SinglePatternStitchNotationViewTechnic.ToString())));

            // LineShapeView/GradingShapeViewOption
            targetElement.Add(this.LineShapeViewOption.Save(new XElement(DefaultViewSettingsProperties.LineShapeView.ToString())));
            // Both shape options are written with their full Save here, whereas
            // SetLineShapeViewOptionDefault builds its stored XML with SaveWithoutLayout.
            targetElement.Add(this.GradingShapeViewOption.Save(new XElement(DefaultViewSettingsProperties.GradingShapeView.ToString())));
            
            // PatternElementRasterView
            targetElement.Add(this.VmfPatternElementOptionsViewModel.Save(new XElement(DefaultViewSettingsProperties.PatternElementRasterView.ToString())));

            // PatternElementRasterformRasterView
            targetElement.Add(this.VmfPatternElementRasterformOptionsViewModel.Save(new XElement(DefaultViewSettingsProperties.PatternElementRasterformRasterView.ToString())));

            // JacquardRasterView
            targetElement.Add(this.VmfJacquardOptionsViewModel.Save(new XElement(DefaultViewSettingsProperties.JacquardRasterView.ToString())));

            // ArgyleRasterView
            targetElement.Add(this.VmfArgyleOptionsViewModel.Save(new XElement(DefaultViewSettingsProperties.ArgyleRasterView.ToString())));

            // RasterformPreviewRasterView
            targetElement.Add(this.VmfRasterformPreviewOptionsViewModel.Save(new XElement(DefaultViewSettingsProperties.RasterformPreviewRasterView.ToString())));

            // KnittingElementRasterViewColorArrangement
            string knittingElementRasterViewColorArrangement = DefaultViewSettingsProperties.KnittingElementRasterView.ToString() + "ColorArrangement";
            // ColorArrangement and ModuleArrangement are not DefaultViewSettingsProperties
            // members. The name is therefore built from the prefix, and Load finds it through the
            // prefix branch rather than the enum switch.
            targetElement.Add(this.VmfCaViewOptionsViewModel.Save(new XElement(knittingElementRasterViewColorArrangement)));

            // KnittingElementRasterViewModuleArrangement
            string knittingElementRasterViewModuleArrangement = DefaultViewSettingsProperties.KnittingElementRasterView.ToString() + "ModuleArrangement";
            targetElement.Add(this.VmfMaViewOptionsViewModel.Save(new XElement(knittingElementRasterViewModuleArrangement)));

            // VmfYcViewOptionsViewOption
            targetElement.Add(this.VmfYcViewOptionsViewOption.Save(new XElement(DefaultViewSettingsProperties.YarnCarrierDefinitionSymbolView.ToString())));
            
            // Returning the passed element lets a caller nest this call directly inside an Add,
            // the same way each option's Save result is used above.
            return targetElement;
        }

        /// <summary>
        /// Returns false as soon as the version check or any child option's Load fails, and true
        /// otherwise. Children are applied in document order, so after a false result the options
        /// handled before the failing child already hold the new values. Children with unrecognised
        /// names are skipped, and options without a matching child keep their current values.
        /// </summary>
        public bool Load(XElement node)
        {
            // A node without a Version attribute is rejected before any option is touched.
            var versionAttribute = node.Attribute("Version");
            if (versionAttribute == null)
            {
                return false;
            }

            // This is an exact string comparison, so values such as 01 or 1.0 are rejected too.
            if (versionAttribute.Value != "1")
            {
                return false;
            }

            // If two children carry the same name, both are loaded into the same option in turn,
            // so the later one wins unless the earlier one fails.
            foreach (XElement viewOption in node.Elements())
            {
                // Enum.TryParse is case-sensitive in this overload, so only names spelled exactly
                // like a member take this branch.
                if (Enum.TryParse(viewOption.Name.LocalName, out DefaultViewSettingsProperties defaultViewSettingsProperty))
                {
                    // Every case has the same shape: load the child into its one matching option,
                    // and stop the whole Load with false if that option's Load fails.
                    switch (defaultViewSettingsProperty)
                    {
                        case DefaultViewSettingsProperties.SinglePatternRasterViewDesign:
                        {
                            if (!this.VmfDesignViewOptionsViewModel.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }
                        
                        case DefaultViewSettingsProperties.SinglePatternRasterViewDesignKw:
                        {
                            if (!this.VmfDesignKwViewOptionsViewModel.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.SinglePatternRasterViewExpanded:
                        {
                            if (!this.VmfExpandedViewOptionsViewModel.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.SinglePatternRasterViewPartlyExpanded:
                        {
                            if (!this.VmfPartlyExpandedViewOptionsViewModel.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.SinglePatternRasterViewTechnic:
                        {
                            if (!this.VmfTechnicViewOptionsViewModel.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.SinglePatternFabricViewExpanded:
                        {
                            if (!this.SinglePatternFabricViewExpandedOption.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.SinglePatternFabricViewExpandedDesign:
                        {
                            if (!this.SinglePatternFabricViewExpandedOptionDesign.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.SinglePatternFabricViewTechnic:
                        {
                            if (!this.SinglePatternFabricViewTechnicOption.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.SinglePatternStitchNotationViewExpanded:
                        {
                            if (!this.SinglePatternStitchNotationViewExpandedOption.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.SinglePatternStitchNotationViewTechnic:
                        {
                            if (!this.SinglePatternStitchNotationViewTechnicOption.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }
                        
                        case DefaultViewSettingsProperties.LineShapeView:
                        {
                            if (!this.LineShapeViewOption.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.GradingShapeView:
                        {
                            if (!this.GradingShapeViewOption.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.PatternElementRasterView:
                        {
                            if (!this.VmfPatternElementOptionsViewModel.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }
                        
                        case DefaultViewSettingsProperties.PatternElementRasterformRasterView:
                        {
                            if (!this.VmfPatternElementRasterformOptionsViewModel.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.JacquardRasterView:
                        {
                            if (!this.VmfJacquardOptionsViewModel.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.ArgyleRasterView:
                        {
                            if (!this.VmfArgyleOptionsViewModel.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.RasterformPreviewRasterView:
                        {
                            if (!this.VmfRasterformPreviewOptionsViewModel.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }

                        case DefaultViewSettingsProperties.YarnCarrierDefinitionSymbolView:
                        {
                            if (!this.VmfYcViewOptionsViewOption.Load(viewOption))
                            {
                                return false;
                            }

                            break;
                        }
                            
                        // Version and the bare KnittingElementRasterView parse as members but have
                        // no case, so elements with those names are ignored without failing.
                        default:
                        {
                            break;
                        }
                    }

                    // Names that parsed as a member, including the bare KnittingElementRasterView,
                    // must not fall through to the prefix test below.
                    continue;
                }
                
                // Apart from the color and module arrangement names, the rest of the name after the
                // prefix has to parse as a ModuleTypes value and also has a key in the dictionary.
                // Otherwise the element is ignored and does not count as a failure.
                if (viewOption.Name.LocalName.StartsWith("KnittingElementRasterView"))
                {
                    // For KnittingElementRasterViewNarrowingFormModule this leaves
                    // NarrowingFormModule, since the prefix is 25 characters long. A bare prefix
                    // leaves an empty string, but that name has already been handled above.
                    string moduleTypeString = viewOption.Name.LocalName.Substring("KnittingElementRasterView".Length);
                    // The two arrangement suffixes are checked before the module type parse, and
                    // each one continues to the next child on success.
                    if (moduleTypeString == "ColorArrangement")
                    {
                        if (!this.VmfCaViewOptionsViewModel.Load(viewOption))
                        {
                            return false;
                        }

                        continue;
                    }

                    if (moduleTypeString == "ModuleArrangement")
                    {
                        if (!this.VmfMaViewOptionsViewModel.Load(viewOption))
                        {
                            return false;
                        }

                        continue;
                    }

                    if (Enum.TryParse(moduleTypeString, out ModuleTypes moduleType))
                    {
                        if (this.knittingElementRasterViewOptions.TryGetValue(moduleType, out var viewModel))
                        {
                            // Only a failing Load on a matched entry makes the whole call return
                            // false.
                            if (!viewModel.Load(viewOption))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // A node with Version 1 and no children also reaches this point, changes nothing and
            // still reports success.
            return true;
        }

        /// <summary>
        /// Delegates to SetOptionToDefault, which stores the caller's options as one shared default
        /// for the design, Jacquard, Rasterform preview and Argyle options alike.
        /// </summary>
        public void SetSinglePatternDesignOptionDefault(IVmfDesignViewOptionsViewModel vmfDesignViewOptionsViewModel)
        {
            this.SetOptionToDefault(vmfDesignViewOptionsViewModel);
        }
        
        /// <summary>
        /// Stores the caller's options as the DesignKw default and writes them to the separate
        /// DesignKw InterProcessData entry.
        /// </summary>
        public void SetSinglePatternDesignKwOptionDefault(IVmfDesignKwViewOptionsViewModel vmfDesignKwViewOptionsViewModel)
        {
            this.SetOptionToDefault(vmfDesignKwViewOptionsViewModel);
        }

        /// <summary>
        /// Saves the caller's options into a temporary element named Temp, loads that element into
        /// the stored fabric default and persists its string form. Because one Save feeds both, the
        /// in-memory default and the persisted text match. Unlike SetOptionToDefault, there is no
        /// null check, so the argument must not be null.
        /// </summary>
        public void SetFabricViewExpandedOptionDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel)
        {
            var xmlText = vmfYcViewOptionsViewModel.Save(new XElement("Temp"));
            this.SinglePatternFabricViewExpandedOption.Load(xmlText);
            this.InterProcessData.SetDefaultFabricViewExpandedStateOption(xmlText.ToString());
        }
        
        /// <summary>
        /// Same round trip as SetFabricViewExpandedOptionDefault, but it targets the design fabric
        /// default and its own InterProcessData entry.
        /// </summary>
        public void SetFabricViewExpandedOptionDesignDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel)
        {
            var xmlText = vmfYcViewOptionsViewModel.Save(new XElement("Temp"));
            this.SinglePatternFabricViewExpandedOptionDesign.Load(xmlText);
            this.InterProcessData.SetDefaultFabricViewExpandedStateOptionDesign(xmlText.ToString());
        }

        /// <summary>
        /// Same round trip, targeting the technic fabric default and its own InterProcessData
        /// entry.
        /// </summary>
        public void SetFabricViewTechnicOptionDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel)
        {
            var xmlText = vmfYcViewOptionsViewModel.Save(new XElement("Temp"));
            this.SinglePatternFabricViewTechnicOption.Load(xmlText);
            this.InterProcessData.SetDefaultFabricViewTechnicStateOption(xmlText.ToString());
        }

        public void SetLineShapeViewOptionDefault(ILineShapeViewOptionViewModel vmfYcViewOptionsViewModel)
        {
            // Builds the stored and persisted XML with SaveWithoutLayout rather than Save, unlike
            // the fabric Set methods.
            var xmlText = vmfYcViewOptionsViewModel.SaveWithoutLayout(new XElement("Temp"));
            this.LineShapeViewOption.Load(xmlText);
            this.InterProcessData.SetDefaultLineShapeViewOption(xmlText.ToString());
        }

        /// <summary>
        /// Stores the caller's yarn carrier options as the default and persists them. When
        /// LoadFromInterProcessData later reads them back, Zoom is overwritten.
        /// </summary>
        public void SetYarnCarrierOptionDefault(IVmfYcViewOptionsViewModel vmfYcViewOptionsViewModel)
        {
            this.SetOptionToDefault(vmfYcViewOptionsViewModel);
        }

        /// <summary>
        /// Stores the caller's pattern element options as the default and persists them in their
        /// own entry.
        /// </summary>
        public void SetPatternElementOptionDefault(IVmfPatternElementViewOptionsViewModel vmfPatternElementViewOptionsViewModel)
        {
            this.SetOptionToDefault(vmfPatternElementViewOptionsViewModel);
        }

        public void SetPatternElementRasterformOptionDefault(IVmfPatternElementRasterformViewOptionsViewModel vmfPatternElementRasterformViewOptionsViewModel)
        {
            this.SetOptionToDefault(vmfPatternElementRasterformViewOptionsViewModel);
        }

        /// <summary>
        /// Jacquard defaults are not kept apart. SetOptionToDefault writes the caller's Jacquard
        /// options into all four options of the design group and into the shared design entry.
        /// </summary>
        public void SetJacquardOptionDefault(IVmfJacquardViewOptionsViewModel vmfJacquardViewOptionsViewModel)
        {
            this.SetOptionToDefault(vmfJacquardViewOptionsViewModel);
        }
        
        /// <summary>
        /// As with Jacquard, an Argyle default overwrites the design, Jacquard and Rasterform
        /// preview defaults too.
        /// </summary>
        public void SetArgyleOptionDefault(IVmfArgyleViewOptionsViewModel vmfArgyleViewOptionsViewModel)
        {
            this.SetOptionToDefault(vmfArgyleViewOptionsViewModel);
        }
        
        /// <summary>
        /// As with Jacquard, a Rasterform preview default overwrites the design, Jacquard and
        /// Argyle defaults too.
        /// </summary>
        public void SetRasterformPreviewOptionDefault(IVmfRasterformPreviewOptionsViewModel vmfRasterformPreviewOptionsViewModel)
        {
            this.SetOptionToDefault(vmfRasterformPreviewOptionsViewModel);
        }

        /// <summary>
        /// Stores the caller's expanded options as the default and persists them in the expanded
        /// entry.
        /// </summary>
        public void SetSinglePatternExpandedOptionDefault(IVmfExpandedViewOptionsViewModel vmfExpandedViewOptionsViewModel)
        {
            this.SetOptionToDefault(vmfExpandedViewOptionsViewModel);
        }

        public void SetSinglePatternPartlyExpandedOptionDefault(IVmfPartlyExpandedViewOptionsViewModel vmfPartlyExpandedViewOptionsViewModel)
        {
            this.SetOptionToDefault(vmfPartlyExpandedViewOptionsViewModel);
        }

        /// <summary>
        /// Stores the caller's technic options as the default and persists them in the technic
        /// entry.
        /// </summary>
        public void SetSinglePatternTechnicOptionDefault(IVmfTechnicViewOptionsViewModel vmfTechnicViewOptionsViewModel)
        {
            this.SetOptionToDefault(vmfTechnicViewOptionsViewModel);
        }

        /// <summary>
        /// Copies the caller's options into every knitting element entry, not only the one for
        /// moduleType, and persists them as the single shared knitting element default. moduleType
        /// only gates the call. A null argument or a type with no entry returns at once, and a type
        /// missing from the switch below changes nothing.
        /// </summary>
        public void SetKnittingElementOptionDefault(IVmfKnittingElementViewOptionsViewModel rasterViewKnittingElementOptionViewModel, ModuleTypes moduleType)
        {
            if (rasterViewKnittingElementOptionViewModel == null)
            {
                return;
            }

            if (!this.knittingElementRasterViewOptions.ContainsKey(moduleType))
            {
                return;
            }

            // Saved once, so every entry is loaded from the same element and ends with identical
            // values.
            var xmlText = rasterViewKnittingElementOptionViewModel.Save(new XElement("Temp"));

            // A ModuleTypes value not listed here still has a dictionary entry, because the
            // constructor adds every value. Such a value falls out of the switch and the saved XML
            // is discarded.
            switch (moduleType)
            {
                // case ModuleTypes.MethodCall: (other version)
                case ModuleTypes.DesignTechnicModule:
                case ModuleTypes.DrawingModule:
                case ModuleTypes.TechnicModule:
                case ModuleTypes.StartElement:
                case ModuleTypes.MultiNarrowingFormModule:
                case ModuleTypes.NarrowingFormModule:
                case ModuleTypes.MultiWideningFormModule:
                case ModuleTypes.WideningFormModule:
                // case ModuleTypes.Tmr: (other version)
                case ModuleTypes.BindOffFormModule:
                case ModuleTypes.JacquardElement:
                {
                    // Copy settings to all knitting element view options
                    foreach (var knittingElementRasterViewModuleType in this.knittingElementRasterViewOptions.Keys.ToList())
                    {
                        // Iterates a copied key list and replaces each entry's values with the
                        // caller's XML.
                        this.knittingElementRasterViewOptions[knittingElementRasterViewModuleType].Load(xmlText);
                    }

                    // A single InterProcessData entry serves all module types, which is why
                    // LoadFromInterProcessData applies it to every entry.
                    this.InterProcessData.SetDefaultRasterViewKnittingElementOption(xmlText.ToString());
                    break;
                }
            }
        }
        
        /// <summary>
        /// Stores the caller's color arrangement options as the default and persists them.
        /// </summary>
        public void SetCaOptionDefault(IVmfCaViewOptionsViewModel caViewOptionsViewModel)
        {
            this.SetOptionToDefault(caViewOptionsViewModel);
        }

        /// <summary>
        /// Stores the caller's module arrangement options as the default and persists them.
        /// </summary>
        public void SetMaOptionDefault(IVmfMaViewOptionsViewModel maViewOptionsViewModel)
        {
            this.SetOptionToDefault(maViewOptionsViewModel);
        }
        
        /// <summary>
        /// The Use methods work the other way round: the caller's view model is cast to its
        /// concrete class and given the stored default through its own UseValues. The cast throws
        /// InvalidCastException for any other implementation of the interface, and a null argument
        /// throws NullReferenceException.
        /// </summary>
        public void UseSinglePatternDesignOptionDefault(IVmfDesignViewOptionsViewModel vmfDesignViewOptionsViewModel)
        {
            ((VmfDesignViewOptionsViewModel)vmfDesignViewOptionsViewModel).UseValues(this.VmfDesignViewOptionsViewModel);
        }
        
        public void UseSinglePatternDesignKwOptionDefault(IVmfDesignKwViewOptionsViewModel vmfDesignKwViewOptionsViewModel)
        {
            ((VmfDesignKwViewOptionsViewModel)vmfDesignKwViewOptionsViewModel).UseValues(this.VmfDesignKwViewOptionsViewModel);
        }

        /// <summary>
        /// The yarn carrier default handed over here has Zoom set to NaN whenever it was last
        /// filled from InterProcessData.
        /// </summary>
        public void UseYarnCarrierOptionDefault(IVmfYcViewOptionsViewModel vmfYcViewOptionsViewModel)
        {
            ((VmfYcViewOptionsViewModel)vmfYcViewOptionsViewModel).UseValues(this.VmfYcViewOptionsViewOption);
        }

        public void UsePatternElementOptionDefault(IVmfPatternElementViewOptionsViewModel vmfPatternElementViewOptionsViewModel)
        {
            ((VmfPatternElementOptionsViewModel)vmfPatternElementViewOptionsViewModel).UseValues(this.VmfPatternElementOptionsViewModel);
        }

        public void UsePatternElementRasterformOptionDefault(IVmfPatternElementRasterformViewOptionsViewModel vmfPatternElementRasterformViewOptionsViewModel)
        {
            ((VmfPatternElementRasterformOptionsViewModel)vmfPatternElementRasterformViewOptionsViewModel).UseValues(this.VmfPatternElementRasterformOptionsViewModel);
        }

        public void UseJacquardOptionDefault(IVmfJacquardViewOptionsViewModel vmfJacquardViewOptionsViewModel)
        {
            ((VmfJacquardOptionsViewModel)vmfJacquardViewOptionsViewModel).UseValues(this.VmfJacquardOptionsViewModel);
        }

        public void UseArgyleOptionDefault(IVmfArgyleViewOptionsViewModel vmfArgyleViewOptionsViewModel)
        {
            ((VmfArgyleOptionsViewModel)vmfArgyleViewOptionsViewModel).UseValues(this.VmfArgyleOptionsViewModel);
        }
        
        public void UseRasterformPreviewOptionDefault(IVmfRasterformPreviewOptionsViewModel vmfRasterformPreviewOptionsViewModel)
        {
            ((VmfRasterformPreviewOptionsViewModel)vmfRasterformPreviewOptionsViewModel).UseValues(this.VmfRasterformPreviewOptionsViewModel);
        }

        public void UseSinglePatternExpandedOptionDefault(IVmfExpandedViewOptionsViewModel vmfExpandedViewOptionsViewModel)
        {
            ((VmfExpandedViewOptionsViewModel)vmfExpandedViewOptionsViewModel).UseValues(this.VmfExpandedViewOptionsViewModel);
        }

        public void UseSinglePatternPartlyExpandedOptionDefault(IVmfPartlyExpandedViewOptionsViewModel vmfPartlyExpandedViewOptionsViewModel)
        {
            ((VmfPartlyExpandedViewOptionsViewModel)vmfPartlyExpandedViewOptionsViewModel).UseValues(this.VmfPartlyExpandedViewOptionsViewModel);
        }

        public void UseSinglePatternTechnicOptionDefault(IVmfTechnicViewOptionsViewModel vmfTechnicViewOptionsViewModel)
        {
            ((VmfTechnicViewOptionsViewModel)vmfTechnicViewOptionsViewModel).UseValues(this.VmfTechnicViewOptionsViewModel);
        }

        /// <summary>
        /// The three fabric Use methods each read a different stored instance. They share one
        /// parameter type, so the compiler will not catch a view passed to the wrong method.
        /// </summary>
        public void UseFabricViewExpandedOptionDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel)
        {
            ((FabricViewOptionViewModel)vmfYcViewOptionsViewModel).UseValues(this.SinglePatternFabricViewExpandedOption);
        }
        
        public void UseFabricViewExpandedOptionDesignDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel)
        {
            ((FabricViewOptionViewModel)vmfYcViewOptionsViewModel).UseValues(this.SinglePatternFabricViewExpandedOptionDesign);
        }

        public void UseFabricViewTechnicOptionDefault(IFabricViewOptionViewModel vmfYcViewOptionsViewModel)
        {
            ((FabricViewOptionViewModel)vmfYcViewOptionsViewModel).UseValues(this.SinglePatternFabricViewTechnicOption);
        }

        public void UseLineShapeViewOptionDefault(ILineShapeViewOptionViewModel vmfYcViewOptionsViewModel)
        {
            ((LineShapeViewOptionViewModel)vmfYcViewOptionsViewModel).UseValues(this.LineShapeViewOption);
        }

        /// <summary>
        /// Gives the caller the stored entry for moduleType. A type with no entry leaves the caller
        /// unchanged, while a view model of another class throws InvalidCastException at the cast.
        /// </summary>
        public void UseKnittingElementOptionDefault(IVmfKnittingElementViewOptionsViewModel rasterViewKnittingElementOptionViewModel, ModuleTypes moduleType)
        {
            this.UseValuesForKnittingElement((VmfKnittingElementViewOptionsViewModel)rasterViewKnittingElementOptionViewModel, moduleType);
        }

        public void UseCaOptionDefault(IVmfCaViewOptionsViewModel caViewOptionsViewModel)
        {
            ((VmfCaViewOptionsViewModel)caViewOptionsViewModel).UseValues(this.VmfCaViewOptionsViewModel);
        }

        public void UseMaOptionDefault(IVmfMaViewOptionsViewModel maViewOptionsViewModel)
        {
            ((VmfMaViewOptionsViewModel)maViewOptionsViewModel).UseValues(this.VmfMaViewOptionsViewModel);
        }

        /// <summary>
        /// Each Reset method follows the same order: reset the option's InterProcessData entry,
        /// reload the stored default from its embedded resource, then hand that default to the
        /// caller. The reload must come before UseValues, or the caller would receive the previous
        /// default.
        /// </summary>
        public void ResetSinglePatternDesignOptionDefault(IVmfDesignViewOptionsViewModel vmfDesignViewOptionsViewModel)
        {
            this.InterProcessData.ResetToDefaultDefaultRasterViewDesignStateOption();
            // Only the design option is reloaded here. Jacquard, Rasterform preview and Argyle
            // share the entry reset above but keep their current in-memory values.
            this.VmfDesignViewOptionsViewModel.Load(
                DefaultViewSettingsViewModel.GetConfigXElement(
                    DefaultViewSettingsProperties.SinglePatternRasterViewDesign));
            ((VmfDesignViewOptionsViewModel)vmfDesignViewOptionsViewModel).UseValues(this.VmfDesignViewOptionsViewModel);
        }
        
        public void ResetSinglePatternDesignKwOptionDefault(IVmfDesignKwViewOptionsViewModel vmfDesignKwViewOptionsViewModel)
        {
            this.InterProcessData.ResetToDefaultDefaultRasterViewDesignKwStateOption();
            this.VmfDesignKwViewOptionsViewModel.Load(
                DefaultViewSettingsViewModel.GetConfigXElement(
                    DefaultViewSettingsProperties.SinglePatternRasterViewDesignKw));
            ((VmfDesignKwViewOptionsViewModel)vmfDesignKwViewOptionsViewModel).UseValues(this.VmfDesignKwViewOptionsViewModel);
        }

        public void ResetYarnCarrierOptionDefault(IVmfYcViewOptionsViewModel vmfYcViewOptionsViewModel)
        {
            this.InterProcessData.ResetToDefaultDefaultRasterViewYarnCarrierOption();
            this.VmfYcViewOptionsViewOption.Load(
                DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties
                    .YarnCarrierDefinitionSymbolView));
            ((VmfYcViewOptionsViewModel)vmfYcViewOptionsViewModel).UseValues(this.VmfYcViewOptionsViewOption);
        }

        /// <summary>
        /// The resource is found by the member name SinglePatternFabricViewExpanded, through the
        /// substring lookup in GetConfigXElement.
        /// </summary>
        public void ResetFabricViewExpandedOptionDefault(IFabricViewOptionViewModel viewOptionsViewModel)
        {
            this.InterProcessData.ResetToDefaultDefaultFabricViewExpandedStateOption();
            this.SinglePatternFabricViewExpandedOption.Load(
                DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties
                    .SinglePatternFabricViewExpanded));
            ((FabricViewOptionViewModel)viewOptionsViewModel).UseValues(this.SinglePatternFabricViewExpandedOption);
        }
        
        public void ResetFabricViewExpandedOptionDesignDefault(IFabricViewOptionViewModel viewOptionsViewModel)
        {
            this.InterProcessData.ResetToDefaultDefaultFabricViewExpandedStateOptionDesign();
            this.SinglePatternFabricViewExpandedOptionDesign.Load(
                DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties
                    .SinglePatternFabricViewExpandedDesign));
            ((FabricViewOptionViewModel)viewOptionsViewModel).UseValues(this.SinglePatternFabricViewExpandedOptionDesign);
        }

        public void ResetFabricViewTechnicOptionDefault(IFabricViewOptionViewModel viewOptionsViewModel)
        {
            this.InterProcessData.ResetToDefaultDefaultFabricViewTechnicStateOption();
            this.SinglePatternFabricViewTechnicOption.Load(
                DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties
                    .SinglePatternFabricViewTechnic));
            ((FabricViewOptionViewModel)viewOptionsViewModel).UseValues(this.SinglePatternFabricViewTechnicOption);
        }

        public void ResetLineShapeViewOptionDefault(ILineShapeViewOptionViewModel viewOptionsViewModel)
        {
            this.InterProcessData.ResetToDefaultDefaultLineShapeViewOption();
            this.LineShapeViewOption.Load(
                DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties
                    .LineShapeView));
            ((LineShapeViewOptionViewModel)viewOptionsViewModel).UseValues(this.LineShapeViewOption);
        }

        public void ResetPatternElementOptionDefault(IVmfPatternElementViewOptionsViewModel vmfPatternElementViewOptionsViewModel)
        {
            // Instead of a reset call, the entry is set to an empty string. The IsNullOrEmpty test
            // in LoadFromInterProcessData treats that as no stored default.
            this.InterProcessData.SetDefaultRasterViewPatternElementStateOption(string.Empty);
            this.VmfPatternElementOptionsViewModel.Load(
                DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties
                    .PatternElementRasterView));
            ((VmfPatternElementOptionsViewModel)vmfPatternElementViewOptionsViewModel).UseValues(this.VmfPatternElementOptionsViewModel);
        }

        public void ResetPatternElementRasterformOptionDefault(IVmfPatternElementRasterformViewOptionsViewModel vmfPatternElementRasterformViewOptionsViewModel)
        {
            this.InterProcessData.SetDefaultRasterViewPatternElementRasterformStateOption(string.Empty);
            this.VmfPatternElementRasterformOptionsViewModel.Load(
                DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties
                    .PatternElementRasterformRasterView));
            ((VmfPatternElementRasterformOptionsViewModel)vmfPatternElementRasterformViewOptionsViewModel).UseValues(this.VmfPatternElementRasterformOptionsViewModel);
        }

        public void ResetJacquardOptionDefault(IVmfJacquardViewOptionsViewModel vmfJacquardViewOptionsViewModel)
        {
            // Jacquard has no InterProcessData entry of its own. It resets the shared design
            // entry, which is the one SetOptionToDefault writes for the whole design group.
            this.InterProcessData.ResetToDefaultDefaultRasterViewDesignStateOption();
            this.VmfJacquardOptionsViewModel.Load(
                DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties
                    .JacquardRasterView));
            ((VmfJacquardOptionsViewModel)vmfJacquardViewOptionsViewModel).UseValues(this.VmfJacquardOptionsViewModel);
        }

        public void ResetArgyleOptionDefault(IVmfArgyleViewOptionsViewModel vmfArgyleViewOptionsViewModel)
        {
            // Resets the same shared design entry as the design and Jacquard Reset methods, but
            // reloads only the Argyle option.
            this.InterProcessData.ResetToDefaultDefaultRasterViewDesignStateOption();
            this.VmfArgyleOptionsViewModel.Load(
                DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties
                    .ArgyleRasterView));
            ((VmfArgyleOptionsViewModel)vmfArgyleViewOptionsViewModel).UseValues(this.VmfArgyleOptionsViewModel);
        }
        
        public void ResetRasterformPreviewOptionDefault(IVmfRasterformPreviewOptionsViewModel vmfRasterformPreviewViewOptionsViewModel)
        {
            this.InterProcessData.ResetToDefaultDefaultRasterViewDesignStateOption();
            this.VmfRasterformPreviewOptionsViewModel.Load(
                DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties
                    .RasterformPreviewRasterView));
            ((VmfRasterformPreviewOptionsViewModel)vmfRasterformPreviewViewOptionsViewModel).UseValues(this.VmfRasterformPreviewOptionsViewModel);
        }

        /// <summary>
        /// The expanded, partly expanded and technic Reset methods each reset their own entry and
        /// reload only their own option.
        /// </summary>
        public void ResetSinglePatternExpandedOptionDefault(IVmfExpandedViewOptionsViewModel vmfExpandedViewOptionsViewModel)
        {
            this.InterProcessData.ResetToDefaultDefaultRasterViewExpandedStateOption();
            this.VmfExpandedViewOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.SinglePatternRasterViewExpanded));
            ((VmfExpandedViewOptionsViewModel)vmfExpandedViewOptionsViewModel).UseValues(this.VmfExpandedViewOptionsViewModel);
        }

        public void ResetSinglePatternPartlyExpandedOptionDefault(IVmfPartlyExpandedViewOptionsViewModel vmfPartlyExpandedViewOptionsViewModel)
        {
            this.InterProcessData.ResetToDefaultDefaultRasterViewPartlyExpandedStateOption();
            this.VmfPartlyExpandedViewOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.SinglePatternRasterViewPartlyExpanded));
            ((VmfPartlyExpandedViewOptionsViewModel)vmfPartlyExpandedViewOptionsViewModel).UseValues(this.VmfPartlyExpandedViewOptionsViewModel);
        }

        public void ResetSinglePatternTechnicOptionDefault(IVmfTechnicViewOptionsViewModel vmfTechnicViewOptionsViewModel)
        {
            this.InterProcessData.ResetToDefaultDefaultRasterViewTechnicStateOption();
            this.VmfTechnicViewOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.SinglePatternRasterViewTechnic));
            ((VmfTechnicViewOptionsViewModel)vmfTechnicViewOptionsViewModel).UseValues(this.VmfTechnicViewOptionsViewModel);
        }
        
        /// <summary>
        /// The resource search text is KnittingElementRasterViewColorArrangement, the same name
        /// Save gives this option's element.
        /// </summary>
        public void ResetCaOptionDefault(IVmfCaViewOptionsViewModel caViewOptionsViewModel)
        {
            this.InterProcessData.ResetToDefaultDefaultRasterViewColorArrangementOption();
            var knittingElementRasterViewColorArrangement = DefaultViewSettingsProperties.KnittingElementRasterView.ToString() + "ColorArrangement";
            this.VmfCaViewOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(knittingElementRasterViewColorArrangement));
            ((VmfCaViewOptionsViewModel)caViewOptionsViewModel).UseValues(this.VmfCaViewOptionsViewModel);
        }
        
        /// <summary>
        /// Mirrors the color arrangement reset, using the ModuleArrangement suffix.
        /// </summary>
        public void ResetMaOptionDefault(IVmfMaViewOptionsViewModel maViewOptionsViewModel)
        {
            this.InterProcessData.ResetToDefaultDefaultRasterViewModuleArrangementOption();
            var knittingElementRasterViewModuleArrangement = DefaultViewSettingsProperties.KnittingElementRasterView.ToString() + "ModuleArrangement";
            this.VmfMaViewOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(knittingElementRasterViewModuleArrangement));
            ((VmfMaViewOptionsViewModel)maViewOptionsViewModel).UseValues(this.VmfMaViewOptionsViewModel);
        }

        /// <summary>
        /// For the listed module types this resets the shared knitting element entry. It then
        /// reloads only the entry for moduleType from its own resource and hands it to the caller.
        /// Other entries keep whatever values an earlier SetKnittingElementOptionDefault copied
        /// into them.
        /// </summary>
        public void ResetKnittingElementOptionDefault(IVmfKnittingElementViewOptionsViewModel rasterViewKnittingElementOptionViewModel, ModuleTypes moduleType)
        {
            switch (moduleType)
            {
                // case ModuleTypes.MethodCall: (other version)
                case ModuleTypes.DesignTechnicModule:
                case ModuleTypes.DrawingModule:
                case ModuleTypes.TechnicModule:
                case ModuleTypes.StartElement:
                case ModuleTypes.MultiNarrowingFormModule:
                case ModuleTypes.NarrowingFormModule:
                case ModuleTypes.MultiWideningFormModule:
                case ModuleTypes.WideningFormModule:
                // case ModuleTypes.Tmr: (other version)
                case ModuleTypes.BindOffFormModule:
                case ModuleTypes.JacquardElement:
                {
                    // There is one shared knitting element entry, so this reset applies to the
                    // stored default of every module type, not only moduleType.
                    this.InterProcessData.ResetToDefaultDefaultRasterViewKnittingElementOption();
                    break;
                }
            }
            // Runs for any moduleType, listed or not. A type without a dictionary entry makes this
            // call and the next one return without effect.
            this.LoadKnittingElementDefaultSettings(moduleType);
            // The cast throws InvalidCastException if the caller's view model is another
            // implementation of the interface.
            this.UseValuesForKnittingElement((VmfKnittingElementViewOptionsViewModel)rasterViewKnittingElementOptionViewModel, moduleType);
        }

        /// <summary>
        /// Finds the first embedded resource in this assembly whose name contains the given text
        /// and returns the root element of its XML. It returns null when no name matches or no
        /// stream is returned. Matching is by substring, taking the first name in the order
        /// GetManifestResourceNames lists them.
        /// </summary>
        [SuppressMessage("ReSharper", "UseStringInterpolation")]
        private static XElement GetConfigXElement(string xmlFileName)
        {
            var manifestResourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault((string name) => name.Contains(xmlFileName));
            if (manifestResourceStream != null)
            {
                var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(manifestResourceStream);
                if (stream != null)
                {
                    // Only the document root is kept, and the stream is disposed once parsing is
                    // done.
                    var xmlText = XDocument.Load(stream).Root;
                    stream.Dispose();

                    return xmlText;
                }
            }

            // Callers pass this value straight to an option's Load, so how a missing resource is
            // handled depends on that Load.
            return null;
        }
        
        /// <summary>
        /// Uses the member name as the search text, for example SinglePatternRasterViewTechnic.
        /// </summary>
        private static XElement GetConfigXElement(DefaultViewSettingsProperties xmlFileName)
        {
            return DefaultViewSettingsViewModel.GetConfigXElement(xmlFileName.ToString());
        }

        /// <summary>
        /// Loads every option from its embedded resource and ignores each Load result. Unlike
        /// LoadFromInterProcessData, it gives each knitting element entry its own resource rather
        /// than one shared element.
        /// </summary>
        private void LoadDefaultSettings()
        {
            foreach (var singleKnittingElementRasterViewOption in this.knittingElementRasterViewOptions)
            {
                // For ModuleTypes.StartElement the search text is
                // KnittingElementRasterViewStartElement, the same name Save gives that entry's
                // element.
                var knittingElementRasterViewMListeNode = DefaultViewSettingsViewModel.GetConfigXElement("KnittingElementRasterView" + singleKnittingElementRasterViewOption.Key);
                singleKnittingElementRasterViewOption.Value.Load(knittingElementRasterViewMListeNode);
            }

            // VmfDesignViewOptionsViewModel
            this.VmfDesignViewOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.SinglePatternRasterViewDesign));

            // VmfDesignKwViewOptionsViewModel
            this.VmfDesignKwViewOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.SinglePatternRasterViewDesignKw));

            // SinglePatternRasterViewExpandedOption
            this.VmfExpandedViewOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.SinglePatternRasterViewExpanded));

            // VmfPartlyExpandedViewOptionsViewModel
            this.VmfPartlyExpandedViewOptionsViewModel.Load(
                DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.SinglePatternRasterViewPartlyExpanded));

            // SinglePatternRasterViewTechnicOption
            this.VmfTechnicViewOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.SinglePatternRasterViewTechnic));

            // SinglePatternFabricViewExpandedOption
            this.SinglePatternFabricViewExpandedOption.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.SinglePatternFabricViewExpanded));

            // SinglePatternFabricViewExpandedDesignOption
            this.SinglePatternFabricViewExpandedOptionDesign.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.SinglePatternFabricViewExpandedDesign));

            // SinglePatternFabricViewTechnicOption
            this.SinglePatternFabricViewTechnicOption.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.SinglePatternFabricViewTechnic));

            // SinglePatternStitchNotationViewExpandedOption
            this.SinglePatternStitchNotationViewExpandedOption.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.SinglePatternStitchNotationViewExpanded));

            // SinglePatternStitchNotationViewTechnicOption
            this.SinglePatternStitchNotationViewTechnicOption.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.SinglePatternStitchNotationViewTechnic));
            
            // LineShapeViewOption
            this.LineShapeViewOption.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.LineShapeView));

            // GradingShapeViewOption
            this.GradingShapeViewOption.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.GradingShapeView));
            
            // PatternElementRasterViewOption
            this.VmfPatternElementOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.PatternElementRasterView));

            // VmfPatternElementRasterformOptionsViewModel
            this.VmfPatternElementRasterformOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.PatternElementRasterformRasterView));

            // JacquardRasterViewOption
            this.VmfJacquardOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.JacquardRasterView));

            // RasterformPreviewRasterViewOption
            this.VmfRasterformPreviewOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.RasterformPreviewRasterView));

            // ArgyleRasterViewOption
            this.VmfArgyleOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.ArgyleRasterView));

            // KnittingElementRasterViewColorArrangement
            var knittingElementRasterViewColorArrangement = DefaultViewSettingsProperties.KnittingElementRasterView.ToString() + "ColorArrangement";
            this.VmfCaViewOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(knittingElementRasterViewColorArrangement));

            // KnittingElementRasterViewModuleArrangement
            var knittingElementRasterViewModuleArrangement = DefaultViewSettingsProperties.KnittingElementRasterView.ToString() + "ModuleArrangement";
            this.VmfMaViewOptionsViewModel.Load(DefaultViewSettingsViewModel.GetConfigXElement(knittingElementRasterViewModuleArrangement));
            
            // VmfYcViewOptionsViewOption
            this.VmfYcViewOptionsViewOption.Load(DefaultViewSettingsViewModel.GetConfigXElement(DefaultViewSettingsProperties.YarnCarrierDefinitionSymbolView));
        }


        /// <summary>
        /// Applies the defaults stored in InterProcessData on top of the resource values. Each
        /// entry is read as a string, skipped when null or empty, and parsed into an XElement. It
        /// is skipped again if parsing leaves the element null. Most raster options then have
        /// ControlDataLayout set to null, while the fabric and line shape options keep whatever
        /// their XML loaded.
        /// </summary>
        private void LoadFromInterProcessData()
        {
            var vmfCaViewOptionDefault = this.InterProcessData.GetDefaultRasterViewColorArrangementOption();
            if (!string.IsNullOrEmpty(vmfCaViewOptionDefault))
            {
                // The returned success flag is ignored; only whether the out element is null
                // decides whether to load.
                XmlHelper.TryParseXElement(vmfCaViewOptionDefault, out XElement vmfCaViewOptionXElement);
                if (vmfCaViewOptionXElement != null)
                {
                    this.VmfCaViewOptionsViewModel.Load(vmfCaViewOptionXElement);
                    // Clearing the layout right after Load means a stored default supplies option
                    // values but no control layout. The same pattern repeats for the other raster
                    // options below.
                    this.VmfCaViewOptionsViewModel.ControlDataLayout = null;
                }
            }

            var vmfMaViewOptionDefault = this.InterProcessData.GetDefaultRasterViewModuleArrangementOption();
            if (!string.IsNullOrEmpty(vmfMaViewOptionDefault))
            {
                XmlHelper.TryParseXElement(vmfMaViewOptionDefault, out XElement vmfMaViewOptionXElement);
                if (vmfMaViewOptionXElement != null)
                {
                    this.VmfMaViewOptionsViewModel.Load(vmfMaViewOptionXElement);
                    this.VmfMaViewOptionsViewModel.ControlDataLayout = null;
                }
            }

            var vmfPatternElementOptionDefault = this.InterProcessData.GetDefaultRasterViewPatternElementStateOption();
            if (!string.IsNullOrEmpty(vmfPatternElementOptionDefault))
            {
                XmlHelper.TryParseXElement(vmfPatternElementOptionDefault, out XElement vmfPatternElementOptionXElement);
                if (vmfPatternElementOptionXElement != null)
                {
                    this.VmfPatternElementOptionsViewModel.Load(vmfPatternElementOptionXElement);
                    this.VmfPatternElementOptionsViewModel.ControlDataLayout = null;
                }
            }
            
            var vmfPatternElementRasterformOptionDefault = this.InterProcessData.GetDefaultRasterViewPatternElementRasterformStateOption();
            if (!string.IsNullOrEmpty(vmfPatternElementRasterformOptionDefault))
            {
                XmlHelper.TryParseXElement(vmfPatternElementRasterformOptionDefault, out XElement vmfPatternElementRasterformOptionXElement);
                if (vmfPatternElementRasterformOptionXElement != null)
                {
                    this.VmfPatternElementRasterformOptionsViewModel.Load(vmfPatternElementRasterformOptionXElement);
                    this.VmfPatternElementRasterformOptionsViewModel.ControlDataLayout = null;
                }
            }
            
            // One shared string is applied to every knitting element entry. This mirrors
            // SetKnittingElementOptionDefault, which writes that string.
            var vmfKnittingElementOptionDefault = this.InterProcessData.GetDefaultRasterViewKnittingElementOption();
            if (!string.IsNullOrEmpty(vmfKnittingElementOptionDefault))
            {
                XmlHelper.TryParseXElement(vmfKnittingElementOptionDefault, out XElement vmfKnittingElementOptionXElement);
                var moduleTypes = this.knittingElementRasterViewOptions.Keys.ToList();
                if (vmfKnittingElementOptionXElement != null)
                {
                    foreach (var moduleTypesKey in moduleTypes)
                    {
                        this.knittingElementRasterViewOptions[moduleTypesKey].Load(vmfKnittingElementOptionXElement);
                        this.knittingElementRasterViewOptions[moduleTypesKey].ControlDataLayout = null;
                    }
                }
            }

            // The design entry feeds four options, the design, Jacquard, Rasterform preview and
            // Argyle ones, matching the group that SetOptionToDefault writes into it.
            var vmfSinglePatternRasterViewDesignOptionDefault = this.InterProcessData.GetDefaultRasterViewDesignStateOption();
            if (!string.IsNullOrEmpty(vmfSinglePatternRasterViewDesignOptionDefault))
            {
                XmlHelper.TryParseXElement(vmfSinglePatternRasterViewDesignOptionDefault, out XElement vmfSinglePatternRasterViewDesignOptionXElement);
                if (vmfSinglePatternRasterViewDesignOptionXElement != null)
                {
                    this.VmfDesignViewOptionsViewModel.Load(vmfSinglePatternRasterViewDesignOptionXElement);
                    this.VmfDesignViewOptionsViewModel.ControlDataLayout = null;
                    this.VmfJacquardOptionsViewModel.Load(vmfSinglePatternRasterViewDesignOptionXElement);
                    this.VmfJacquardOptionsViewModel.ControlDataLayout = null;
                    this.VmfRasterformPreviewOptionsViewModel.Load(vmfSinglePatternRasterViewDesignOptionXElement);
                    this.VmfRasterformPreviewOptionsViewModel.ControlDataLayout = null;
                    this.VmfArgyleOptionsViewModel.Load(vmfSinglePatternRasterViewDesignOptionXElement);
                    this.VmfArgyleOptionsViewModel.ControlDataLayout = null;
                }
            }

            var vmfSinglePatternRasterViewDesignKwOptionDefault = this.InterProcessData.GetDefaultRasterViewDesignKwStateOption();
            if (!string.IsNullOrEmpty(vmfSinglePatternRasterViewDesignKwOptionDefault))
            {
                XmlHelper.TryParseXElement(vmfSinglePatternRasterViewDesignKwOptionDefault, out XElement vmfSinglePatternRasterViewDesignKwOptionXElement);
                if (vmfSinglePatternRasterViewDesignKwOptionXElement != null)
                {
                    this.VmfDesignKwViewOptionsViewModel.Load(vmfSinglePatternRasterViewDesignKwOptionXElement);
                    this.VmfDesignKwViewOptionsViewModel.ControlDataLayout = null;
                }
            }

            var vmfSinglePatternRasterViewExpandedOptionDefault = this.InterProcessData.GetDefaultRasterViewExpandedStateOption();
            if (!string.IsNullOrEmpty(vmfSinglePatternRasterViewExpandedOptionDefault))
            {
                XmlHelper.TryParseXElement(vmfSinglePatternRasterViewExpandedOptionDefault, out XElement vmfSinglePatternRasterViewExpandedOptionXElement);
                if (vmfSinglePatternRasterViewExpandedOptionXElement != null)
                {
                    this.VmfExpandedViewOptionsViewModel.Load(vmfSinglePatternRasterViewExpandedOptionXElement);
                    this.VmfExpandedViewOptionsViewModel.ControlDataLayout = null;
                }
            }

            var vmfSinglePatternRasterViewTechnicOptionDefault = this.InterProcessData.GetDefaultRasterViewTechnicStateOption();
            if (!string.IsNullOrEmpty(vmfSinglePatternRasterViewTechnicOptionDefault))
            {
                XmlHelper.TryParseXElement(vmfSinglePatternRasterViewTechnicOptionDefault, out XElement vmfSinglePatternRasterViewTechnicOptionXElement);
                if (vmfSinglePatternRasterViewTechnicOptionXElement != null)
                {
                    this.VmfTechnicViewOptionsViewModel.Load(vmfSinglePatternRasterViewTechnicOptionXElement);
                    this.VmfTechnicViewOptionsViewModel.ControlDataLayout = null;
                }
            }

            // Fabric and line shape options are loaded as stored, without clearing
            // ControlDataLayout.
            var vmfSinglePatternFabricViewOptionDefaultExpanded = this.InterProcessData.GetDefaultFabricViewExpandedStateOption();
            if (!string.IsNullOrEmpty(vmfSinglePatternFabricViewOptionDefaultExpanded))
            {
                XmlHelper.TryParseXElement(vmfSinglePatternFabricViewOptionDefaultExpanded, out XElement vmfSinglePatternFabricViewOptionXElement);
                if (vmfSinglePatternFabricViewOptionXElement != null)
                {
                    this.SinglePatternFabricViewExpandedOption.Load(vmfSinglePatternFabricViewOptionXElement);
                }
            }
            
            var vmfSinglePatternFabricViewOptionDefaultExpandedDesign = this.InterProcessData.GetDefaultFabricViewExpandedStateOptionDesign();
            if (!string.IsNullOrEmpty(vmfSinglePatternFabricViewOptionDefaultExpandedDesign))
            {
                XmlHelper.TryParseXElement(vmfSinglePatternFabricViewOptionDefaultExpandedDesign, out XElement vmfSinglePatternFabricViewOptionExpandedDesignXElement);
                if (vmfSinglePatternFabricViewOptionExpandedDesignXElement != null)
                {
                    this.SinglePatternFabricViewExpandedOptionDesign.Load(vmfSinglePatternFabricViewOptionExpandedDesignXElement);
                }
            }
            
            var vmfSinglePatternFabricViewOptionDefaultTechnic = this.InterProcessData.GetDefaultFabricViewTechnicStateOption();
            if (!string.IsNullOrEmpty(vmfSinglePatternFabricViewOptionDefaultTechnic))
            {
                XmlHelper.TryParseXElement(vmfSinglePatternFabricViewOptionDefaultTechnic, out XElement vmfSinglePatternFabricViewOptionXElement);
                if (vmfSinglePatternFabricViewOptionXElement != null)
                {
                    this.SinglePatternFabricViewTechnicOption.Load(vmfSinglePatternFabricViewOptionXElement);
                }
            }

            var lineShapeViewOption = this.InterProcessData.GetDefaultLineShapeViewOption();
            if (!string.IsNullOrEmpty(lineShapeViewOption))
            {
                XmlHelper.TryParseXElement(lineShapeViewOption, out XElement lineShapeViewXElement);
                if (lineShapeViewXElement != null)
                {
                    this.LineShapeViewOption.Load(lineShapeViewXElement);
                }
            }

            var vmfDefaultRasterViewYarnCarrierOptions = this.InterProcessData.GetDefaultRasterViewYarnCarrierOption();
            if (!string.IsNullOrEmpty(vmfDefaultRasterViewYarnCarrierOptions))
            {
                XmlHelper.TryParseXElement(vmfDefaultRasterViewYarnCarrierOptions, out XElement vmfTechnicElement);
                if (vmfTechnicElement != null)
                {
                    this.VmfYcViewOptionsViewOption.Load(vmfTechnicElement);
                    // After loading, the yarn carrier option has Zoom set to double.NaN instead of
                    // having its ControlDataLayout cleared.
                    this.VmfYcViewOptionsViewOption.Zoom = double.NaN;
                }
            }
        }
        
        /// <summary>
        /// Dispatches on the runtime type of the caller's options. Their XML is loaded into the
        /// matching stored default and, in most branches, also written to that option's
        /// InterProcessData entry. The first matching type test wins, an argument matching none of
        /// them is saved but otherwise ignored, and null returns at once.
        /// </summary>
        private void SetOptionToDefault(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
        {
            if (vmfRasterViewBaseOptionsViewModel == null)
            {
                return;
            }

            // Save is called once, and the same element is both loaded into the stored option and
            // persisted as text.
            var xmlText = vmfRasterViewBaseOptionsViewModel.Save(new XElement("Temp"));
            if (vmfRasterViewBaseOptionsViewModel is VmfDesignKwViewOptionsViewModel)
            {
                this.VmfDesignKwViewOptionsViewModel.Load(xmlText);
                this.InterProcessData.SetDefaultRasterViewDesignKwStateOption(xmlText.ToString());
            }
            else if (vmfRasterViewBaseOptionsViewModel is Raster.VmfJacquardOptionsViewModel or Raster.VmfRasterformPreviewOptionsViewModel or Raster.VmfDesignViewOptionsViewModel or Raster.VmfArgyleOptionsViewModel)
            {
                // Any of the four design-group types updates all four stored options from the same
                // XML and writes one shared InterProcessData entry, so through this path these
                // defaults always move together.
                this.VmfDesignViewOptionsViewModel.Load(xmlText);
                this.VmfJacquardOptionsViewModel.Load(xmlText);
                this.VmfRasterformPreviewOptionsViewModel.Load(xmlText);
                this.VmfArgyleOptionsViewModel.Load(xmlText);
                this.InterProcessData.SetDefaultRasterViewDesignStateOption(xmlText.ToString());
            }
            else if (vmfRasterViewBaseOptionsViewModel is VmfPatternElementOptionsViewModel)
            {
                this.VmfPatternElementOptionsViewModel.Load(xmlText);
                this.InterProcessData.SetDefaultRasterViewPatternElementStateOption(xmlText.ToString());
            }
            else if (vmfRasterViewBaseOptionsViewModel is VmfPatternElementRasterformOptionsViewModel)
            {
                this.VmfPatternElementRasterformOptionsViewModel.Load(xmlText);
                this.InterProcessData.SetDefaultRasterViewPatternElementRasterformStateOption(xmlText.ToString());
            }
            else if (vmfRasterViewBaseOptionsViewModel is VmfPartlyExpandedViewOptionsViewModel)
            {
                this.VmfPartlyExpandedViewOptionsViewModel.Load(xmlText);
            }
            else if (vmfRasterViewBaseOptionsViewModel is VmfExpandedViewOptionsViewModel)
            {
                this.VmfExpandedViewOptionsViewModel.Load(xmlText);
                this.InterProcessData.SetDefaultRasterViewExpandedStateOption(xmlText.ToString());
            }
            else if (vmfRasterViewBaseOptionsViewModel is VmfTechnicViewOptionsViewModel)
            {
                this.VmfTechnicViewOptionsViewModel.Load(xmlText);
                this.InterProcessData.SetDefaultRasterViewTechnicStateOption(xmlText.ToString());
            }
            else if (vmfRasterViewBaseOptionsViewModel is VmfYcViewOptionsViewModel)
            {
                this.VmfYcViewOptionsViewOption.Load(xmlText);
                this.InterProcessData.SetDefaultRasterViewYarnCarrierOption(xmlText.ToString());
            }
            else if (vmfRasterViewBaseOptionsViewModel is VmfMaViewOptionsViewModel)
            {
                this.VmfMaViewOptionsViewModel.Load(xmlText);
                this.InterProcessData.SetDefaultRasterViewModuleArrangementOption(xmlText.ToString());
            }
            else if (vmfRasterViewBaseOptionsViewModel is VmfCaViewOptionsViewModel)
            {
                this.VmfCaViewOptionsViewModel.Load(xmlText);
                this.InterProcessData.SetDefaultRasterViewColorArrangementOption(xmlText.ToString());
            }
        }

        /// <summary>
        /// Reloads one knitting element entry from its own embedded resource and ignores a type
        /// without an entry. The Load result is not checked.
        /// </summary>
        private void LoadKnittingElementDefaultSettings(ModuleTypes moduleType)
        {
            if (!this.knittingElementRasterViewOptions.TryGetValue(moduleType, out var knittingElementViewOption))
            {
                return;
            }

            var knittingElementRasterViewMListeNode = GetConfigXElement("KnittingElementRasterView" + moduleType);
            knittingElementViewOption.Load(knittingElementRasterViewMListeNode);
        }

        /// <summary>
        /// Hands the stored entry for moduleType to the caller's UseValues. Nothing happens for a
        /// type without an entry.
        /// </summary>
        private void UseValuesForKnittingElement(VmfKnittingElementViewOptionsViewModel vmfKnittingElementViewOptionsViewModel, ModuleTypes moduleType)
        {
            if (!this.knittingElementRasterViewOptions.TryGetValue(moduleType, out var viewModel))
            {
                return;
            }

            vmfKnittingElementViewOptionsViewModel.UseValues(viewModel);
        }
        
        /// <summary>
        /// Member names serve as XML element names in Save and Load and as search text for embedded
        /// resources. Renaming a member therefore changes both the saved format and which resource
        /// is found. Only names are used, never numeric values, so reordering members has no
        /// effect.
        /// </summary>
        private enum DefaultViewSettingsProperties
        {
            /// <summary>
            /// Version is written as an attribute, not an element. A child element with this name
            /// parses as a member but Load ignores it.
            /// </summary>
            Version,
            SinglePatternRasterViewDesign,
            SinglePatternRasterViewDesignKw,
            SinglePatternRasterViewExpanded,
            SinglePatternRasterViewTechnic,
            SinglePatternFabricViewExpanded,
            SinglePatternFabricViewExpandedDesign,
            SinglePatternFabricViewTechnic,
            SinglePatternStitchNotationViewExpanded,
            SinglePatternStitchNotationViewTechnic,
            LineShapeView,
            GradingShapeView,
            PatternElementRasterView,
            PatternElementRasterformRasterView,
            JacquardRasterView,
            /// <summary>
            /// Used only as a prefix for the per-module and arrangement element and resource names.
            /// Save writes no element with this bare name.
            /// </summary>
            KnittingElementRasterView,
            YarnCarrierDefinitionSymbolView,
            RasterformPreviewRasterView,
            ArgyleRasterView,
            SinglePatternRasterViewPartlyExpanded
        }
    }
}
