/*
 * Keeps, for one opened file, a cache of per-view display option objects, and saves them with the
 * file's layout, view and window settings. Each public getter passes an open-view parameter to
 * GetViewOptionForViewParameter, which switches on the parameter's runtime type to a
 * find-or-create pair. The finder scans viewOptionCache for an entry of the matching class whose
 * Id equals a key taken from the parameter. The creator then reuses that entry, clones it for a
 * duplicate view, or clones a default from OptionManagementViewModel through
 * CreateOptionViewModel. Save and Load write and rebuild the cache as XML, and CloseDocument and
 * RemoveOldViewOption shrink it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.Option.ViewOption.StitchNotation;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.ViewModelFactory.Option.FileOption
{
    /// <summary>
    /// The view model for the <see cref="FileOptionBaseViewModel"/>
    /// </summary>
    public abstract class FileOptionBaseViewModel : BindingBase, IFileOptionBaseViewModel
    {
        /// <summary>
        /// Properties of the <see cref="FileOptionBaseViewModel"/>.
        /// </summary>
        private enum FileOptionBaseProperties
        {
            /// <summary>
            /// The version of the file.
            /// </summary>
            Version,

            /// <summary>
            /// Gets or sets the unique ID of the file.
            /// </summary>
            FileId,

            /// <summary>
            /// Gets or sets the layout configuration from the pattern editor windows.
            /// </summary>
            LayoutConfiguration,

            /// <summary>
            /// Gets or sets the view configuration from the pattern editor windows.
            /// </summary>
            ViewConfiguration,

            /// <summary>
            /// Gets or sets the dictionary in which the configuration of the views are saved. The key is the serialization id of the view.
            /// </summary>
            ViewOptionDictionary,

            /// <summary>
            /// Stores the position, size and window state of the main window.
            /// </summary>
            MainWindowPositionSizeAndWindowsState
        }

        /// <summary>
        /// Shared store used by every find, create, close, prune, save and load path. Several
        /// entries may share one Id after a view is opened as a duplicate; SerializationId tells
        /// them apart. Finders return the first entry in list order whose class and Id match, so
        /// insertion order decides which entry a plain, non-duplicate open reuses. Entries are
        /// added only by the creators and by Load, and removed only by CloseDocument and
        /// RemoveOldViewOption.
        /// </summary>
        private readonly List<ViewOptionBaseViewModel> viewOptionCache = new List<ViewOptionBaseViewModel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FileOptionBaseViewModel"/> class.
        /// </summary>
        protected FileOptionBaseViewModel(PatternProject.PatternProjectDataViewModel parentViewModel, OptionManagementViewModel optionManagementViewModel, MainWindowType mainWindowType)
        {
            // Constructor for a file that belongs to a project. With both references set, the
            // lookups, IsInitialOpening and RemoveOldViewOption can act. MainWindowType cannot
            // change after construction and later steers which defaults are chosen and which
            // options are pruned.
            ParentViewModel = parentViewModel;
            OptionManagementViewModel = optionManagementViewModel;
            MainWindowType = mainWindowType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileOptionBaseViewModel"/> class.
        /// </summary>
        protected FileOptionBaseViewModel(MainWindowType mainWindowType)
        {
            // Leaves ParentViewModel and OptionManagementViewModel null. Until both are assigned
            // through their internal setters, GetViewOptionForViewParameter returns null, so every
            // public getter returns null, IsInitialOpening returns false and RemoveOldViewOption
            // does nothing. Save and Load still work, because they use only the cache and the
            // plain properties.
            MainWindowType = mainWindowType;
        }

        #region Interface: IFileOptionBaseViewModel

        /// <summary>
        /// Gets or sets the parent view model.
        /// </summary>
        /// <value>
        /// The parent view model.
        /// </value>
        internal PatternProject.PatternProjectDataViewModel? ParentViewModel { private get; set; }

        /// <summary>
        /// The main window type of the file.
        /// </summary>
        public MainWindowType MainWindowType { get; }

        /// <summary>
        /// Gets or sets the unique file id.
        /// </summary>
        public Guid FileId { get; set; }

        /// <summary>
        /// Gets or sets the view model of the option management.
        /// </summary>
        /// <value>
        /// The option management view model.
        /// </value>
        internal OptionManagementViewModel? OptionManagementViewModel { private get; set; }

        /// <summary>
        /// Gets or sets the main window position, size, and window state .
        /// </summary>
        public string? MainWindowPositionSizeAndWindowsState { get; set; }

        #region Get view model functions

        /// <inheritdoc />
        public IVmfDesignViewOptionsViewModel? GetRasterViewSinglePatternDesignOptionViewModel(OpenRasterViewSinglePatternViewParameterBase openRasterViewParameter) => GetViewOptionForViewParameter(openRasterViewParameter) as IVmfDesignViewOptionsViewModel;
        

        /// <inheritdoc />
        public IVmfDesignKwViewOptionsViewModel? GetRasterViewSinglePatternDesignKwOptionViewModel(OpenRasterViewSinglePatternViewParameterBase openRasterViewParameter) => GetViewOptionForViewParameter(openRasterViewParameter) as IVmfDesignKwViewOptionsViewModel;
        

        /// <inheritdoc />
        public IVmfPatternElementViewOptionsViewModel? GetRasterViewPatternElementOptionViewModel(OpenRasterViewPatternElementParameter openRasterViewPatternElementParameter) => GetViewOptionForViewParameter(openRasterViewPatternElementParameter) as IVmfPatternElementViewOptionsViewModel;
        
        /// <inheritdoc />

        public IVmfPatternElementRasterformViewOptionsViewModel? GetRasterViewPatternElementRasterformOptionViewModel(OpenRasterViewPatternElementRasterformParameter openRasterViewPatternElementRasterformParameter) => GetViewOptionForViewParameter(openRasterViewPatternElementRasterformParameter) as IVmfPatternElementRasterformViewOptionsViewModel;

        /// <inheritdoc />
        public IVmfJacquardViewOptionsViewModel? GetRasterViewJacquardOptionViewModel(OpenRasterViewJacquardParameter openRasterViewJacquardParameter) => GetViewOptionForViewParameter(openRasterViewJacquardParameter) as IVmfJacquardViewOptionsViewModel;
        

        /// <inheritdoc />
        public IVmfRasterformPreviewOptionsViewModel? GetRasterViewRasterformPreviewOptionViewModel(OpenRasterViewSingleShapeRasterformPreviewParameter openRasterViewSingleShapeRasterformPreviewParameter) => GetViewOptionForViewParameter(openRasterViewSingleShapeRasterformPreviewParameter) as IVmfRasterformPreviewOptionsViewModel;
        

        /// <inheritdoc />
        public IVmfExpandedViewOptionsViewModel? GetRasterViewSinglePatternExpandedOptionViewModel(OpenRasterViewSinglePatternViewParameterBase openRasterViewParameter) => GetViewOptionForViewParameter(openRasterViewParameter) as IVmfExpandedViewOptionsViewModel;
        

        /// <inheritdoc />
        public IVmfPartlyExpandedViewOptionsViewModel? GetRasterViewSinglePatternPartlyExpandedOptionViewModel(OpenRasterViewSinglePatternViewParameterBase openRasterViewParameter) => GetViewOptionForViewParameter(openRasterViewParameter) as IVmfPartlyExpandedViewOptionsViewModel;
        

        /// <inheritdoc />
        public IVmfTechnicViewOptionsViewModel? GetRasterViewSinglePatternTechnicOptionViewModel(OpenRasterViewSinglePatternViewParameterBase openRasterViewParameter) => GetViewOptionForViewParameter(openRasterViewParameter) as IVmfTechnicViewOptionsViewModel;

        /// <inheritdoc />
        public IVmfKnittingElementViewOptionsViewModel? GetRasterViewKnittingElementOptionViewModel(OpenRasterViewKnittingElementParameter openSymbolViewParameter) => GetViewOptionForViewParameter(openSymbolViewParameter) as IVmfKnittingElementViewOptionsViewModel;

        /// <inheritdoc />
        public IVmfCaViewOptionsViewModel? GetRasterViewCaViewOptionsViewModel(OpenRasterViewCaParameter openSymbolViewParameter) => GetViewOptionForViewParameter(openSymbolViewParameter) as IVmfCaViewOptionsViewModel;

        /// <inheritdoc />
        public IVmfMaViewOptionsViewModel? GetRasterViewMaViewOptionsViewModel(OpenRasterViewMaParameter openSymbolViewParameter) => GetViewOptionForViewParameter(openSymbolViewParameter) as IVmfMaViewOptionsViewModel;

        /// <inheritdoc />
        public IVmfArgyleViewOptionsViewModel? GetRasterViewArgyleViewOptionsViewModel(OpenRasterViewArgyleParameter openSymbolViewParameter) => GetViewOptionForViewParameter(openSymbolViewParameter) as IVmfArgyleViewOptionsViewModel;

        /// <inheritdoc />
        public IVmfYcViewOptionsViewModel? GetYarnCarrierDefinitionViewOptionViewModel(OpenYarnCarrierViewParameter openSymbolViewParameter) => GetViewOptionForViewParameter(openSymbolViewParameter) as IVmfYcViewOptionsViewModel;
        #endregion
        #region Interface: IFileOptionBase

        /// <inheritdoc />
        public void CloseDocument(OpenViewParameterBase openViewParameter)
        {
            // Only state-based parameters carry both a state id and a serialization id, and a
            // single cache entry needs both to be identified. Any other parameter type leaves the
            // cache untouched.
            if (openViewParameter is not OpenStateDataViewParameterBase openStateViewParameter)
                return;

            // Collects every cached option, of any class, whose Id equals the closing view's state
            // id. Matching is by Id alone, so options of different view kinds that share one state
            // id are counted together here.
            var viewOptions = viewOptionCache.Where(itm => itm.Id == openStateViewParameter.SerializationStateId).ToList();
            // At least one option per state stays in the cache so its settings are kept and
            // written by the next Save. Example: entries with Id A and serialization ids S1 and
            // S2; closing the S2 view removes S2 and leaves S1. Closing the S1 view afterwards
            // finds one entry and removes nothing.
            if (viewOptions.Count <= 1)
                return;

            // Selects the entry that belongs to the closing view itself. If no entry with this
            // state id carries the view's serialization id, nothing is removed even though several
            // entries share the state.
            var thisViewOption = viewOptions.FirstOrDefault(itm => itm.SerializationId == openStateViewParameter.SerializationId);
            // List.Remove takes out this exact object; the other entries with the same state id
            // stay in place and keep their order.
            if(thisViewOption != null)
                viewOptionCache.Remove(thisViewOption);
        }

        /// <inheritdoc />
        public bool IsInitialOpening(OpenViewParameterBase openViewParameter)
        {
            // Without the parent project or the option management object no option can be found or
            // created, so the view is reported as not being an initial opening.
            if (OptionManagementViewModel is null || ParentViewModel is null)
                return false;

            // Mirrors the dispatch in GetViewOptionForViewParameter but only calls the finders and
            // never creates anything. True means no cached option exists yet for the parameter's
            // target, so opening the view would clone a default. Cases are tested top to bottom
            // and the first matching type wins.
            switch (openViewParameter)
            {
                // Grading options are keyed by the project metadata id reached through the
                // parameter's shape collection, so one grading option serves the whole project.
                case OpenGradingViewParameter openRasterViewParameter:
                    return FindExistingOptionViewModel(openRasterViewParameter) is null;

                // The two fabric parameter families have separate finders, but both compare
                // FabricViewOptionViewModel entries against SerializationStateId, so they see the
                // same entries.
                case OpenFabricViewParameterBase viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                case OpenFabricView2ParameterBase viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                case OpenLineShapeViewParameter viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                // Argyle, pattern element, jacquard and rasterform preview finders compare against
                // the state's pattern element id and return null when the parameter has no state
                // data, which counts as an initial opening.
                case OpenRasterViewArgyleParameter viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                case OpenRasterViewKnittingElementParameter viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                case OpenRasterViewPatternElementParameter viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                // The partly expanded finder returns null when StateData is null, so such a
                // parameter is always reported as an initial opening.
                case OpenRasterViewSinglePatternPartlyExpandedViewParameter viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                case OpenRasterViewJacquardParameter viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                // Color and module arrangement finders compare against the state data's own Id
                // rather than a pattern element id.
                case OpenRasterViewCaParameter viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                case OpenRasterViewMaParameter viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                case OpenRasterViewSinglePatternDesignViewParameter viewParameter:
                    // The design case splits on the state's Kw flag because Kw and plain design
                    // options are separate classes in the cache. A Kw state with only a plain
                    // option cached still counts as an initial opening, and the reverse also
                    // holds.
                    return viewParameter.StateData.IsStateKw ? FindExistingOptionViewModelKw(viewParameter) is null : FindExistingOptionViewModel(viewParameter) is null;

                case OpenRasterViewSinglePatternExpandedViewParameter viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                // The technic finder returns null when the single pattern has no technic state, so
                // such a parameter is reported as an initial opening.
                case OpenRasterViewSinglePatternTechnicViewParameter viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                // Stitch notation options are keyed by SerializationStateId, the same key that
                // CloseDocument compares against.
                case OpenStitchNotationViewParameterBase viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                // Yarn carrier options are keyed by the order's Id, not by a state id.
                case OpenYarnCarrierViewParameter viewParameter:
                    return FindExistingOptionViewModel(viewParameter) is null;

                case OpenRasterViewSingleShapeRasterformPreviewParameter openRasterViewSingleShapeRasterformPreviewParameter:
                    return FindExistingOptionViewModel(openRasterViewSingleShapeRasterformPreviewParameter) is null;

                // Any parameter type without a case here reports false. This includes the pattern
                // element rasterform parameter, which GetViewOptionForViewParameter does handle.
                default:
                    return false;
            }
        }

        /// <inheritdoc />
        public IStitchNotationViewOptionViewModel? GetStitchNotationViewOptionViewModel(OpenStitchNotationViewParameterBase openStitchNotationViewParameter)
        {
            // The result is null when a parent is unset, when the creator returns nothing, or when
            // the object found does not implement the requested interface, because the as cast
            // yields null instead of throwing.
            return GetViewOptionForViewParameter(openStitchNotationViewParameter) as IStitchNotationViewOptionViewModel;
        }

        /// <inheritdoc />
        public IFabricViewOptionViewModel? GetFabricViewOptionViewModel(OpenFabricViewParameterBase openFabricViewParameter)
        {
            // Dispatches to the first fabric find-or-create pair. The expanded-state subtype and
            // the main window type decide which default is cloned when no option exists yet.
            return GetViewOptionForViewParameter(openFabricViewParameter) as IFabricViewOptionViewModel;
        }

        /// <inheritdoc />
        public IFabricViewOptionViewModel? GetFabricViewOptionViewModel(OpenFabricView2ParameterBase openFabricViewParameter)
        {
            // Overload for the second fabric parameter family. It stores and finds the same
            // FabricViewOptionViewModel entries by SerializationStateId, so both families share
            // entries for one state.
            return GetViewOptionForViewParameter(openFabricViewParameter) as IFabricViewOptionViewModel;
        }

        /// <inheritdoc />
        public ILineShapeViewOptionViewModel? GetLineShapeViewOptionViewModel(OpenLineShapeViewParameter openLineShapeViewParameter)
        {
            // Line shape options are keyed by the parameter's SingleShapeGuid, and
            // RemoveOldViewOption prunes them against the project's single shapes.
            return GetViewOptionForViewParameter(openLineShapeViewParameter) as ILineShapeViewOptionViewModel;
        }

        /// <inheritdoc />
        public IGradingShapeViewOptionViewModel? GetGradingShapeViewOptionViewModel(OpenGradingViewParameter openGradingViewParameter)
        {
            // Grading options have no duplicate path: an existing one is reused whenever it is
            // found.
            return GetViewOptionForViewParameter(openGradingViewParameter) as IGradingShapeViewOptionViewModel;
        }
        #endregion

        /// <summary>
        /// Gets the options root element in the layout version V1.
        /// </summary>
        public System.Xml.Linq.XElement? LayoutConfiguration { get; set; }

        /// <summary>
        /// Gets the options root element in the edit version V1.
        /// </summary>
        public System.Xml.Linq.XElement? ViewConfiguration { get; set; }

        /// <inheritdoc />
        public bool IsLayoutDefault { get; internal set; }
        #endregion
       

        #region Save and Load

        /// <summary>
        /// Saves the specified target element.
        /// </summary>
        /// <param name="targetElement">The target element.</param>
        /// <returns></returns>
        public virtual XElement Save(XElement targetElement)
        {
            // Only version V1 is written, and Load accepts only V1, so a format change needs a new
            // tag in both methods.
            targetElement.SetAttributeValue(nameof(FileOptionBaseProperties.Version), "V1");
            // The attribute name comes from nameof and matches the FileId enum member that Load
            // parses back with Enum.TryParse. Guid's default text form is one that Guid.TryParse
            // accepts when reading.
            targetElement.SetAttributeValue(nameof(FileId), FileId);
            // With a null value, XElement.SetAttributeValue removes the attribute or does not add
            // it. A file without stored window state then has no such attribute, and Load leaves
            // the property unchanged.
            targetElement.SetAttributeValue(nameof(MainWindowPositionSizeAndWindowsState), MainWindowPositionSizeAndWindowsState);

            // The wrapper element carries the enum member's name so Load can map it back, and the
            // stored XElement becomes its child. LINQ to XML ignores null content, so a null
            // configuration produces an empty wrapper.
            var layoutConfiguration = new XElement(nameof(LayoutConfiguration));
            layoutConfiguration.Add(LayoutConfiguration);
            targetElement.Add(layoutConfiguration);

            // Same wrapper scheme for the view configuration. Load returns false for an empty
            // wrapper, which is what a null ViewConfiguration produces here.
            var viewConfiguration = new XElement(nameof(ViewConfiguration));
            viewConfiguration.Add(ViewConfiguration);
            targetElement.Add(viewConfiguration);

            // Holds one child per cached option, whether or not a view for it is open. Entries
            // already pruned by RemoveOldViewOption are not written.
            var viewOptionList = new XElement(nameof(FileOptionBaseProperties.ViewOptionDictionary));
            foreach (var viewOption in viewOptionCache)
            {
                // Each child is named with the option's ViewOptionType text. Load feeds that name
                // to Enum.TryParse to pick the class to create, so renaming an enum member stops
                // files saved under the old name from restoring that option.
                var viewOptionElement = new XElement(viewOption.ViewOptionType.ToString());
                // Each option writes its own content into the element and returns it. Duplicates
                // that share an Id are written as separate children and come back as separate
                // cache entries.
                viewOptionList.Add(viewOption.Save(viewOptionElement));
            }

            targetElement.Add(viewOptionList);

            // Returns the same element that was passed in, now filled, so a derived override can
            // call this base and then add its own content.
            return targetElement;
        }

        /// <summary>
        /// Loads the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public virtual bool Load(XElement element)
        {
            // A missing Version attribute means the element is not in a known format. Nothing on
            // the object has changed yet when this returns false.
            if (!(element.Attribute(nameof(FileOptionBaseProperties.Version)) is {} versionAttribut))
                return false;

            // Only V1 is understood. Any other value falls through to the final return false
            // without touching the object.
            switch (versionAttribut.Value)
            {
                case "V1":
                {
                    // First pass reads the attributes. Names that are not members of the property
                    // enum are skipped, so extra attributes do not make the load fail.
                    foreach (var attribute in element.Attributes())
                    {
                        if (!Enum.TryParse<FileOptionBaseProperties>(attribute.Name.ToString(), out var propertyResult))
                            continue;

                        switch (propertyResult)
                        {
                            // Version was already checked before the switch.
                            case FileOptionBaseProperties.Version:
                                //already done
                                break;

                            // An unparsable file id aborts the load with false. Values assigned
                            // earlier in this loop keep their new content.
                            case FileOptionBaseProperties.FileId:
                                if (Guid.TryParse(attribute.Value, out var fileId))
                                    FileId = fileId;
                                else
                                    return false;
                                break;

                            // Layout configuration, view configuration and the option dictionary
                            // are stored as child elements, so an attribute with one of these
                            // names is ignored.
                            case FileOptionBaseProperties.LayoutConfiguration:
                                break;

                            case FileOptionBaseProperties.ViewConfiguration:
                                break;

                            case FileOptionBaseProperties.ViewOptionDictionary:
                                break;

                            // Stored as raw text with no check of its content.
                            case FileOptionBaseProperties.MainWindowPositionSizeAndWindowsState:
                                MainWindowPositionSizeAndWindowsState = attribute.Value;
                                break;
                        }
                    }

                    // Second pass reads the child elements, where the two configurations and the
                    // option list are stored.
                    foreach (var element1 in element.Elements())
                    {
                        if (!Enum.TryParse<FileOptionBaseProperties>(element1.Name.ToString(), out var propertyResult))
                            continue;

                        switch (propertyResult)
                        {
                            case FileOptionBaseProperties.Version:
                                //already done
                                break;

                            // FileId is read only from the attribute; an element with that name is
                            // ignored.
                            case FileOptionBaseProperties.FileId:
                                //already done
                                break;

                            // Takes the wrapper's child through FirstElement. A wrapper with no
                            // child element makes the whole load return false, and properties
                            // already assigned keep their new values.
                            case FileOptionBaseProperties.LayoutConfiguration:
                                if (element1.HasElements)
                                    LayoutConfiguration = element1.FirstElement();
                                else
                                    return false;
                                break;

                            // Same rule as the layout wrapper: an empty view configuration wrapper
                            // makes the load return false.
                            case FileOptionBaseProperties.ViewConfiguration:
                                if (element1.HasElements)
                                    ViewConfiguration = element1.FirstElement();
                                else
                                    return false;
                                break;

                            // Rebuilds cache entries from the saved children. They are appended to
                            // viewOptionCache without clearing it first, so loading into an object
                            // that already holds options keeps the old entries next to the loaded
                            // ones.
                            case FileOptionBaseProperties.ViewOptionDictionary:
                                foreach (var element2 in element1.Elements())
                                {
                                    // Children whose names are not ViewOptionType members are
                                    // skipped. A name that parses but has no case below is skipped
                                    // as well, so that option is not in the cache and the next
                                    // Save does not write it.
                                    if(!Enum.TryParse<ViewOptionType>(element2.Name.ToString(), out var viewOptionTypeResult))
                                        continue;

                                    switch (viewOptionTypeResult)
                                    {
                                        // Each case creates an empty option of the class that Save
                                        // wrote for this type, lets it read its own element, and
                                        // adds it only if that read succeeds. One failing option
                                        // aborts the whole load with false, and options added
                                        // before it stay in the cache.
                                        case ViewOptionType.FabricView:
                                        {
                                            var fabricViewOption = new FabricViewOptionViewModel();

                                            if(!fabricViewOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(fabricViewOption);
                                            break;
                                        }
                                        // Grading options restore with the project id they were
                                        // saved with; RemoveOldViewOption never removes them
                                        // afterwards.
                                        case ViewOptionType.GradingShapeView:
                                        {
                                            var gradingShapeViewOption = new GradingShapeViewOptionViewModel();

                                            if (!gradingShapeViewOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(gradingShapeViewOption);
                                            break;
                                        }

                                        // Line shape options restore their single shape id, which
                                        // RemoveOldViewOption later checks against the project's
                                        // shapes.
                                        case ViewOptionType.LineShapeView:
                                        {
                                            var lineShapeViewOption = new LineShapeViewOptionViewModel();

                                            if (!lineShapeViewOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(lineShapeViewOption);
                                            break;
                                        }
                                        case ViewOptionType.StitchNotationView:
                                        {
                                            var stitchNotationViewOption = new StitchNotationViewOptionViewModel();

                                            if (!stitchNotationViewOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(stitchNotationViewOption);
                                            break;
                                        }
                                        // Design options come in two classes, plain and Kw, saved
                                        // under separate type names, so the Kw split used by the
                                        // design finders still holds after a reload.
                                        case ViewOptionType.SinglePatternDesignRasterView:
                                        {
                                            var singlePatternDesignRasterViewOption = new VmfDesignViewOptionsViewModel();

                                            if (!singlePatternDesignRasterViewOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(singlePatternDesignRasterViewOption);
                                            break;
                                        }

                                        case ViewOptionType.SinglePatternDesignKwRasterView:
                                        {
                                            var singlePatternDesignRasterViewKwOption = new VmfDesignKwViewOptionsViewModel();

                                            if (!singlePatternDesignRasterViewKwOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(singlePatternDesignRasterViewKwOption);
                                            break;
                                        }

                                        case ViewOptionType.SinglePatternExpandedRasterView:
                                        {
                                            var singlePatternExpandedRasterViewOption = new VmfExpandedViewOptionsViewModel();

                                            if (!singlePatternExpandedRasterViewOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(singlePatternExpandedRasterViewOption);
                                            break;
                                        }

                                        case ViewOptionType.SinglePatternTechnicRasterView:
                                        {
                                            var singlePatternTechnicRasterViewOption = new VmfTechnicViewOptionsViewModel();

                                            if (!singlePatternTechnicRasterViewOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(singlePatternTechnicRasterViewOption);
                                            break;
                                        }

                                        // Knitting element options restore with their saved zoom
                                        // and keys; the module-type default is not consulted here.
                                        case ViewOptionType.KnittingElementRasterView:
                                        {
                                            var knittingElementRasterViewOption = new VmfKnittingElementViewOptionsViewModel();

                                            if (!knittingElementRasterViewOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(knittingElementRasterViewOption);
                                            break;
                                        }

                                        case ViewOptionType.ColorArrangeRasterView:
                                        {
                                            var colorArrangeRasterViewOption = new VmfCaViewOptionsViewModel();

                                            if (!colorArrangeRasterViewOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(colorArrangeRasterViewOption);
                                            break;
                                        }

                                        case ViewOptionType.KnittingArrangeRasterView:
                                        {
                                            var knittingArrangeRasterViewOption = new VmfMaViewOptionsViewModel();

                                            if (!knittingArrangeRasterViewOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(knittingArrangeRasterViewOption);
                                            break;
                                        }

                                        case ViewOptionType.PatternElementRasterView:
                                        {
                                            var patternElementViewOption = new VmfPatternElementOptionsViewModel();

                                            if (!patternElementViewOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(patternElementViewOption);
                                            break;
                                        }
                                        // This case reuses a local variable name from the pattern
                                        // element case but creates its own jacquard options class.
                                        case ViewOptionType.JacquardRasterView:
                                        {
                                            var patternElementViewOption = new VmfJacquardOptionsViewModel();

                                            if (!patternElementViewOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(patternElementViewOption);
                                            break;
                                        }
                                        // Yarn carrier options restore the order id they were
                                        // saved with, and RemoveOldViewOption compares it with the
                                        // project's orders.
                                        case ViewOptionType.YarnCarrierView:
                                        {
                                            var ycViewOption = new VmfYcViewOptionsViewModel();

                                            if (!ycViewOption.Load(element2))
                                                return false;

                                            viewOptionCache.Add(ycViewOption);
                                            break;
                                        }
                                    }
                                }

                                // This break leaves the property switch, not the element loop, so
                                // the remaining child elements are still read.
                                break;
                        }
                    }

                    // True means every recognised attribute and element was read; unrecognised
                    // ones do not count against success.
                    return true;
                }
            }

            // Reached only when the Version attribute holds a value other than V1.
            return false;
        }
        #endregion

        #region Remove old view option functions

        /// <summary>
        /// Removes cached options whose target no longer exists in the parent project, so Save does
        /// not keep settings for deleted items. Each option is judged by its ViewOptionType. The
        /// flag starts true, so an option is removed unless a case finds its target, and any type
        /// without a case below is always removed.
        /// </summary>
        internal void RemoveOldViewOption()
        {
            // Without a parent there is nothing to compare against, so the cache is left
            // unchanged.
            if(ParentViewModel is null)
                return;

            // Iterates over a snapshot because entries are removed from viewOptionCache inside the
            // loop, which would break enumeration of the live list.
            var viewOptionCacheCopy = viewOptionCache.ToList();
            foreach (var viewOption in viewOptionCacheCopy)
            {
                var removeViewOption = true;

                switch (viewOption.ViewOptionType)
                {
                    // All six types are checked against single patterns. An option stays when its
                    // Id equals some single pattern's design state id, expanded state id or
                    // technic state id. Fabric and stitch notation options are included because
                    // their Id is a state id too.
                    case ViewOptionType.FabricView:
                    case ViewOptionType.StitchNotationView:
                    case ViewOptionType.SinglePatternDesignRasterView:
                    case ViewOptionType.SinglePatternDesignKwRasterView:
                    case ViewOptionType.SinglePatternExpandedRasterView:
                    case ViewOptionType.SinglePatternTechnicRasterView:
                        // With no pattern collection the flag stays true, and every option of
                        // these six types is removed.
                        if (ParentViewModel.PatternCollectionViewModel is not null)
                        {
                            foreach (var itm in ParentViewModel.PatternCollectionViewModel.OrderCollection)
                            {
                                foreach (var singlePattern in itm.SinglePatternCollection)
                                {
                                    // Example: an expanded raster option with Id E stays if any
                                    // single pattern in any order has ExpandedStateId E. If none
                                    // does, the option is removed.
                                    if (viewOption.Id == singlePattern.DesignState.Id || viewOption.Id == singlePattern.SinglePattern.ExpandedStateId || viewOption.Id == singlePattern.SinglePattern.TechnicStateId)
                                    {
                                        removeViewOption = false;
                                        break;
                                    }

                                    // Also accepts the Id of the technic state object itself when
                                    // the single pattern has one.
                                    if (singlePattern.TechnicState is not null && viewOption.Id == singlePattern.TechnicState?.Id)
                                    {
                                        removeViewOption = false;
                                        break;
                                    }
                                }

                                // The inner break only leaves the single pattern loop; this break
                                // exits the order loop once a match is found.
                                if (!removeViewOption)
                                    break;
                            }
                        }

                        break;

                    case ViewOptionType.LineShapeView:
                        // Line shape options are compared with every single shape of every shape
                        // size; the first match keeps the option.
                        foreach (var itm in ParentViewModel.ShapeCollectionViewModel.ShapeSizeCollection)
                        {
                            foreach (var singleShape in itm.SingleShapeCollection)
                            {
                                if (viewOption.Id  == singleShape.Id)
                                {
                                    removeViewOption = false;
                                    break;
                                }
                            }

                            if (!removeViewOption)
                                break;
                        }

                        break;

                    case ViewOptionType.GradingShapeView:
                        // Grading options are always kept because they are keyed by the project
                        // itself.
                        removeViewOption = false;

                        break;

                    case ViewOptionType.KnittingElementRasterView:
                        // If the module collection is empty the loop body never runs, so the
                        // option is removed whatever the window type.
                        foreach (var itm in ParentViewModel.ModuleCollectionViewModel.Collection)
                        {
                            // In a knitting element main window every option of this type is kept,
                            // provided the collection has at least one item. In other windows the
                            // option must match a module Id.
                            if (MainWindowType == MainWindowType.KnittingElement)
                                removeViewOption = false;
                            else if (viewOption.Id == itm.Id)
                            {
                                removeViewOption = false;
                                break;
                            }
                        }

                        break;

                    case ViewOptionType.ColorArrangeRasterView:
                        foreach (var itm in ParentViewModel.ColorArrangementCollectionViewModel.Collection)
                        {
                            // Same rule for color arrangements: in a color arrange element window
                            // any such option is kept, as long as the collection is non-empty.
                            if (MainWindowType == MainWindowType.ColorArrangeElement)
                                removeViewOption = false;
                            else if (viewOption.Id == itm.Id)
                            {
                                removeViewOption = false;
                                break;
                            }
                        }

                        break;

                    case ViewOptionType.KnittingArrangeRasterView:
                        foreach (var itm in ParentViewModel.ModuleArrangementCollectionViewModel.Collection)
                        {
                            // Same rule for module arrangements in a knitting arrange element
                            // window.
                            if (MainWindowType is MainWindowType.KnittingArrangeElement)
                                removeViewOption = false;
                            else if (viewOption.Id == itm.Id)
                            {
                                removeViewOption = false;
                                break;
                            }
                        }

                        break;

                    case ViewOptionType.PatternElementRasterView:
                        foreach (var itm in ParentViewModel.PatternElementCollectionViewModel.Collection)
                        {
                            // Pattern element options are kept when some element's data Id
                            // matches, the key their creator used.
                            if (viewOption.Id == itm.PatternElementData.Id)
                            {
                                removeViewOption = false;
                                break;
                            }
                        }

                        break;

                    case ViewOptionType.JacquardRasterView:
                        // Jacquard options use the same pattern element collection and the same Id
                        // comparison as pattern element options.
                        foreach (var itm in ParentViewModel.PatternElementCollectionViewModel.Collection)
                        {
                            if (viewOption.Id == itm.PatternElementData.Id)
                            {
                                removeViewOption = false;
                                break;
                            }
                        }

                        break;

                    case ViewOptionType.YarnCarrierView:
                        // Yarn carrier options are compared with order Ids, the key their creator
                        // used.
                        foreach (var itm in ParentViewModel.PatternCollectionViewModel.OrderCollection)
                        {
                            if (viewOption.Id == itm.Id)
                            {
                                removeViewOption = false;
                                break;
                            }
                        }

                        break;
                }

                // Removes this exact object from the live list. Other entries that share its Id
                // and type are judged on their own in later iterations and reach the same result,
                // because the decision depends only on type and Id.
                if (removeViewOption)
                    viewOptionCache.Remove(viewOption);
            }
        }



        #endregion


        #region Private functions

        /// <summary>
        /// Gets the view option for a specific view parameter.
        /// </summary>
        /// <param name="openViewParameter">The open information for the criteria of the search.</param>
        /// <returns>
        /// The view model with the control options of the view.
        /// </returns>
        private IViewOptionBaseViewModel? GetViewOptionForViewParameter(OpenViewParameterBase openViewParameter)
        {
            // Central dispatch for all getters. Both parents are required: creators read defaults
            // from OptionManagementViewModel, and grading creation reads ParentViewModel. With
            // either one unset, nothing is found or created.
            if (OptionManagementViewModel is null || ParentViewModel is null)
                return null;

            // Matches on the parameter's runtime type from top to bottom, so a type that also
            // derives from an earlier case's type takes the earlier path.
            switch (openViewParameter)
            {
                case OpenGradingViewParameter openRasterViewParameter:
                    // Grading is the only kind handled by a creator without a duplicate path; it
                    // reuses any existing entry.
                    return CreateGradingShapeViewOptionViewModel(openRasterViewParameter);

                case OpenFabricViewParameterBase viewParameter:
                    return GetOrCreateFabricViewOptionViewModel(viewParameter);

                case OpenFabricView2ParameterBase viewParameter:
                    return GetOrCreateFabricViewOptionViewModel(viewParameter);

                case OpenLineShapeViewParameter viewParameter:
                    return GetOrCreateLineShapeViewOptionViewModel(viewParameter);

                case OpenRasterViewArgyleParameter viewParameter:
                    return GetOrCreateArgyleViewOptionViewModel(viewParameter);

                case OpenRasterViewKnittingElementParameter viewParameter:
                    return GetOrCreateRasterViewKnittingElementOptionViewModel(viewParameter);

                case OpenRasterViewPatternElementParameter viewParameter:
                    return GetOrCreateRasterViewPatternElementOptionViewModel(viewParameter);

                // Rasterform pattern element parameters are served here even though
                // IsInitialOpening has no case for them.
                case OpenRasterViewPatternElementRasterformParameter viewParameter:
                    return GetOrCreateRasterViewPatternElementRasterformOptionViewModel(viewParameter);

                case OpenRasterViewSinglePatternPartlyExpandedViewParameter viewParameter:
                    return GetOrCreateRasterViewSinglePatternPartlyExpandedOptionViewModel(viewParameter);

                case OpenRasterViewJacquardParameter viewParameter:
                    return GetOrCreateRasterViewJacquardOptionViewModel(viewParameter);

                case OpenRasterViewCaParameter viewParameter:
                    return GetOrCreateRasterViewCaOptionViewModel(viewParameter);
                    
                case OpenRasterViewMaParameter viewParameter:
                    return GetOrCreateRasterViewMaOptionViewModel(viewParameter);

                // Kw design states get the Kw option class and the others get the plain one. Both
                // are found by SerializationStateId, so one state can hold one of each.
                case OpenRasterViewSinglePatternDesignViewParameter viewParameter:
                    return viewParameter.StateData.IsStateKw
                        ? GetOrCreateRasterViewSinglePatternDesignKwOptionViewModel(viewParameter)
                        : GetOrCreateRasterViewSinglePatternDesignOptionViewModel(viewParameter);

                case OpenRasterViewSinglePatternExpandedViewParameter viewParameter:
                    return GetOrCreateRasterViewSinglePatternExpandedOptionViewModel(viewParameter);

                case OpenRasterViewSinglePatternTechnicViewParameter viewParameter:
                    return GetOrCreateRasterViewSinglePatternTechnicOptionViewModel(viewParameter);

                case OpenStitchNotationViewParameterBase viewParameter:
                    return GetOrCreateStitchNotationViewOptionViewModel(viewParameter);

                case OpenYarnCarrierViewParameter viewParameter:
                    return GetOrCreateRasterViewYarnCarrierOptionViewModel(viewParameter);

                case OpenRasterViewSingleShapeRasterformPreviewParameter openRasterViewSingleShapeRasterformPreviewParameter:
                    return GetOrCreateRasterViewRasterformPreviewOptionViewModel(openRasterViewSingleShapeRasterformPreviewParameter);

                default:
                    // Unknown parameter types yield null, and every public getter passes that null
                    // on.
                    return default;
            }
        }

        #region Pattern element option functions 

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfArgyleOptionsViewModel? FindExistingOptionViewModel(OpenRasterViewArgyleParameter openViewParameter)
        {
            // A parameter without state data cannot be keyed, so no option is found.
            if (openViewParameter.StateData is null)
                return null;

            // OfType limits the scan to argyle options. The first whose Id equals the state's
            // pattern element id is returned, even when several duplicates share that Id.
            foreach (var optionViewModel in viewOptionCache.OfType<VmfArgyleOptionsViewModel>())
            {
                if (optionViewModel.Id != openViewParameter.StateData.PatternElement.Id)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view pattern element option view model.
        /// </summary>
        /// <param name="openRasterViewArgyleParameter">The open symbol view parameter.</param>
        /// <returns></returns>
        private VmfArgyleOptionsViewModel? GetOrCreateArgyleViewOptionViewModel(OpenRasterViewArgyleParameter openRasterViewArgyleParameter)
        {
            // Without state data nothing is created, and the public getter returns null.
            if (openRasterViewArgyleParameter.StateData is null)
                return null;

            var viewOptionViewModel = FindExistingOptionViewModel(openRasterViewArgyleParameter);
            if (viewOptionViewModel is not null)
            {
                // A duplicate view gets its own copy of the existing option's settings, under the
                // same pattern element Id and the parameter's SerializationId. The two views then
                // keep separate settings while belonging to one element.
                if (openRasterViewArgyleParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openRasterViewArgyleParameter.StateData.PatternElement.Id, openRasterViewArgyleParameter.SerializationId);
                    newViewOptionViewModel.InitStateColorsAndSettings(openRasterViewArgyleParameter.StateData.ColorsAndSettingsForRasterViews);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                // On reuse the opening view takes over the cached option's serialization id,
                // written back into the parameter. On this path the state colors and settings are
                // not applied again, unlike most other kinds.
                openRasterViewArgyleParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }

            // First opening: the argyle default is cloned, so later edits change the copy and not
            // the default object.
            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfArgyleOptionsViewModel;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openRasterViewArgyleParameter.StateData.PatternElement.Id, openRasterViewArgyleParameter.SerializationId);
            // The state's colors and settings are applied to the clone after copying, so they are
            // what the new view shows.
            newOptionViewModel.InitStateColorsAndSettings(openRasterViewArgyleParameter.StateData.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }
        #endregion
        #region Pattern element rasterform option functions

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfRasterformPreviewOptionsViewModel? FindExistingOptionViewModel(OpenRasterViewSingleShapeRasterformPreviewParameter openViewParameter)
        {
            // No state data means there is no pattern element id to match, so the lookup reports
            // nothing.
            if (openViewParameter.StateData is null)
                return null;

            // Returns the first rasterform preview option whose Id equals the pattern element id;
            // duplicates after it are not reached.
            foreach (var optionViewModel in viewOptionCache.OfType<VmfRasterformPreviewOptionsViewModel>())
            {
                if (optionViewModel.Id != openViewParameter.StateData.PatternElement.Id)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view pattern element rasterform option view model.
        /// </summary>
        /// <param name="openRasterViewSingleShapeRasterformPreviewParameter">The open symbol view parameter.</param>
        /// <returns></returns>
        private VmfRasterformPreviewOptionsViewModel? GetOrCreateRasterViewRasterformPreviewOptionViewModel(OpenRasterViewSingleShapeRasterformPreviewParameter openRasterViewSingleShapeRasterformPreviewParameter)
        {
            // Without state data the getter returns null and no entry is created.
            if (openRasterViewSingleShapeRasterformPreviewParameter.StateData is null)
                return null;

            var viewOptionViewModel = FindExistingOptionViewModel(openRasterViewSingleShapeRasterformPreviewParameter);
            if (viewOptionViewModel is not null)
            {
                // The duplicate path clones the found option's settings into a new entry keyed by
                // the parameter's serialization id, then applies the state's colors.
                if (openRasterViewSingleShapeRasterformPreviewParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openRasterViewSingleShapeRasterformPreviewParameter.StateData.PatternElement.Id, openRasterViewSingleShapeRasterformPreviewParameter.SerializationId);
                    newViewOptionViewModel.InitStateColorsAndSettings(openRasterViewSingleShapeRasterformPreviewParameter.StateData.ColorsAndSettingsForRasterViews);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }

                // On reuse, colors and settings are applied again from the current state data
                // before the option is handed back.
                viewOptionViewModel.InitStateColorsAndSettings(openRasterViewSingleShapeRasterformPreviewParameter.StateData.ColorsAndSettingsForRasterViews);
                openRasterViewSingleShapeRasterformPreviewParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }

            // First opening clones the rasterform preview default and keys the clone by the
            // pattern element id.
            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfRasterformPreviewOptionsViewModel;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openRasterViewSingleShapeRasterformPreviewParameter.StateData.PatternElement.Id, openRasterViewSingleShapeRasterformPreviewParameter.SerializationId);
            newOptionViewModel.InitStateColorsAndSettings(openRasterViewSingleShapeRasterformPreviewParameter.StateData.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }
        #endregion

        #region Yarn carrier option functions 

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfYcViewOptionsViewModel? FindExistingOptionViewModel(OpenYarnCarrierViewParameter openViewParameter)
        {
            // Matches on the order view model's Id; this finder has no null check of its own.
            foreach (var optionViewModel in viewOptionCache.OfType<VmfYcViewOptionsViewModel>())
            {
                if (optionViewModel.Id != openViewParameter.OrderDataViewModel.Id)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view yarn carrier option view model.
        /// </summary>
        /// <param name="openYarnCarrierViewParameter">The open symbol view parameter.</param>
        /// <returns></returns>
        private VmfYcViewOptionsViewModel? GetOrCreateRasterViewYarnCarrierOptionViewModel(OpenYarnCarrierViewParameter openYarnCarrierViewParameter)
        {
            // There is no duplicate path, so a second view of the same order always shares the
            // existing option.
            var viewOptionViewModel = FindExistingOptionViewModel(openYarnCarrierViewParameter);
            if (viewOptionViewModel is not null)
            {
                openYarnCarrierViewParameter.SerializationId = viewOptionViewModel.SerializationId;
                // Colors and settings come from the parameter's state data even though the entry
                // is keyed by the order id.
                viewOptionViewModel.InitStateColorsAndSettings(openYarnCarrierViewParameter.StateData.ColorsAndSettingsForRasterViews);
                return viewOptionViewModel;
            }
                

            // The yarn carrier default is cloned and keyed by the order Id, which is the key
            // RemoveOldViewOption checks.
            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfYcViewOptionsViewOption;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openYarnCarrierViewParameter.OrderDataViewModel.Id, openYarnCarrierViewParameter.SerializationId);
            newOptionViewModel.InitStateColorsAndSettings(openYarnCarrierViewParameter.StateData.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }
        #endregion

        #region Stitch notation option functions

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private StitchNotationViewOptionViewModel? FindExistingOptionViewModel(OpenStitchNotationViewParameterBase openViewParameter)
        {
            // Matches on SerializationStateId and returns the first hit in list order.
            foreach (var optionViewModel in viewOptionCache.OfType<StitchNotationViewOptionViewModel>())
            {
                if (optionViewModel.Id!= openViewParameter.SerializationStateId)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the stitch notation view option view model.
        /// </summary>
        /// <param name="openViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private StitchNotationViewOptionViewModel GetOrCreateStitchNotationViewOptionViewModel(OpenStitchNotationViewParameterBase openViewParameter)
        {
            var viewOptionViewModel = FindExistingOptionViewModel(openViewParameter);
            if (viewOptionViewModel is not null)
            {
                // A duplicate copy keeps the same state id. Stitch notation options are not given
                // state colors on any path.
                if (openViewParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openViewParameter.SerializationStateId, openViewParameter.SerializationId);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                // On reuse the parameter takes over the cached entry's serialization id, so the
                // view is tied to that existing entry.
                openViewParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }

            // Expanded-state parameters clone the expanded default; every other stitch notation
            // parameter gets the technic default.
            var viewOptionViewModelDefault = openViewParameter is OpenStitchNotationViewExpandedStateParameter
                ? OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.SinglePatternStitchNotationViewExpandedOption
                : OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.SinglePatternStitchNotationViewTechnicOption;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openViewParameter.SerializationStateId, openViewParameter.SerializationId);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }


        #endregion
        #region Fabric option functions 

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private FabricViewOptionViewModel? FindExistingOptionViewModel(OpenFabricViewParameterBase openViewParameter)
        {
            // Both fabric finders scan the same FabricViewOptionViewModel entries with the same
            // key, so an option created through either parameter family is found by both.
            foreach (var optionViewModel in viewOptionCache.OfType<FabricViewOptionViewModel>())
            {
                if (optionViewModel.Id!= openViewParameter.SerializationStateId)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private FabricViewOptionViewModel? FindExistingOptionViewModel(OpenFabricView2ParameterBase openViewParameter)
        {
            foreach (var optionViewModel in viewOptionCache.OfType<FabricViewOptionViewModel>())
            {
                if (optionViewModel.Id != openViewParameter.SerializationStateId)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view fabric option view model.
        /// </summary>
        /// <param name="openViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private FabricViewOptionViewModel GetOrCreateFabricViewOptionViewModel(OpenFabricViewParameterBase openViewParameter)
        {
            var viewOptionViewModel = FindExistingOptionViewModel(openViewParameter);
            if (viewOptionViewModel is not null)
            {
                // A duplicate fabric view gets a settings copy under the same state id and its own
                // serialization id; no state colors are applied to fabric options.
                if (openViewParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openViewParameter.SerializationStateId, openViewParameter.SerializationId);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                openViewParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }
                

            // Default choice, traced: an expanded parameter in a DesignPattern window gets the
            // expanded design default, an expanded parameter in any other window gets the expanded
            // default, and any non-expanded fabric parameter gets the technic default.
            var viewOptionViewModelDefault = openViewParameter is OpenFabricViewExpandedStateParameter
                ? OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.SinglePatternFabricViewExpandedOption
                : OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.SinglePatternFabricViewTechnicOption;
            // Replaces the expanded choice only when the main window is a design pattern window.
            if (openViewParameter is OpenFabricViewExpandedStateParameter && MainWindowType == MainWindowType.DesignPattern)
            {
                viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.SinglePatternFabricViewExpandedOptionDesign;
            }

            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openViewParameter.SerializationStateId, openViewParameter.SerializationId);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }

        /// <summary>
        /// Gets or creates the raster view fabric option view model.
        /// </summary>
        /// <param name="openViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private FabricViewOptionViewModel GetOrCreateFabricViewOptionViewModel(OpenFabricView2ParameterBase openViewParameter)
        {
            var viewOptionViewModel = FindExistingOptionViewModel(openViewParameter);
            if (viewOptionViewModel is not null)
            {
                // Same duplicate rule as the first fabric family: a copy under the same state id
                // with the parameter's serialization id.
                if (openViewParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openViewParameter.SerializationStateId, openViewParameter.SerializationId);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                openViewParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }


            // Same default selection as the first family, tested against the second family's
            // expanded-state subtype.
            var viewOptionViewModelDefault = openViewParameter is OpenFabricView2ExpandedStateParameter
                ? OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.SinglePatternFabricViewExpandedOption
                : OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.SinglePatternFabricViewTechnicOption;
            if (openViewParameter is OpenFabricView2ExpandedStateParameter && MainWindowType == MainWindowType.DesignPattern)
            {
                viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.SinglePatternFabricViewExpandedOptionDesign;
            }

            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openViewParameter.SerializationStateId, openViewParameter.SerializationId);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }
        #endregion

        #region Line shape option functions 

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private LineShapeViewOptionViewModel? FindExistingOptionViewModel(OpenLineShapeViewParameter openViewParameter)
        {
            // Compares with the single shape guid from the parameter; the first match is returned.
            foreach (var optionViewModel in viewOptionCache.OfType<LineShapeViewOptionViewModel>())
            {
                if (optionViewModel.Id != openViewParameter.SingleShapeGuid)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the line shape view option view model.
        /// </summary>
        /// <param name="openViewParameter">The open symbol view parameter.</param>
        /// <returns></returns>
        private LineShapeViewOptionViewModel GetOrCreateLineShapeViewOptionViewModel(OpenLineShapeViewParameter openViewParameter)
        {
            var viewOptionViewModel = FindExistingOptionViewModel(openViewParameter);
            if (viewOptionViewModel is not null)
            {
                // A duplicate line shape view gets a copy keyed by the same single shape guid and
                // a new serialization id.
                if (openViewParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openViewParameter.SingleShapeGuid, openViewParameter.SerializationId);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                openViewParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }
                

            // First opening clones the line shape default; no state colors are involved for line
            // shapes.
            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.LineShapeViewOption;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openViewParameter.SingleShapeGuid, openViewParameter.SerializationId);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }
        #endregion

        #region Grading shape option functions 

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openGradingViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private GradingShapeViewOptionViewModel? FindExistingOptionViewModel(OpenGradingViewParameter openGradingViewParameter)
        {
            foreach (var optionViewModel in viewOptionCache.OfType<GradingShapeViewOptionViewModel>())
            {
                // The key is the project metadata id reached through the parameter's shape
                // collection.
                if (optionViewModel.Id != openGradingViewParameter.ShapeCollection.PatternProject.MetaData.Id)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view grading option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private GradingShapeViewOptionViewModel? CreateGradingShapeViewOptionViewModel(OpenGradingViewParameter openRasterViewParameter)
        {
            // ParentViewModel supplies the Id of a new grading option, so nothing can be created
            // without it.
            if (ParentViewModel is null)
                return null;

            var viewOptionViewModel = FindExistingOptionViewModel(openRasterViewParameter);
            if (viewOptionViewModel is not null)
            {
                // Reuse hands the existing serialization id back to the parameter; grading never
                // makes a second entry.
                openRasterViewParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }
                

            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.GradingShapeViewOption;
            // The new option's Id comes from the parent's metadata view model, while the finder
            // compares with the id reached through the parameter. A later open finds this entry
            // only when both give the same project id.
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, ParentViewModel.PatternProjectMetaDataViewModel.Id, openRasterViewParameter.SerializationId);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }
        #endregion

        #region Technic Pattern element option functions

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfTechnicViewOptionsViewModel? FindExistingOptionViewModel(OpenRasterViewSinglePatternTechnicViewParameter openRasterViewParameter)
        {
            // Without a technic state on the single pattern there is no technic option to look
            // for.
            if (openRasterViewParameter.SinglePatternDataViewModel.TechnicState is null)
                return null;

            foreach (var optionViewModel in viewOptionCache.OfType<VmfTechnicViewOptionsViewModel>())
            {
                // Matched by SerializationStateId, not by the technic state object's own Id.
                if (optionViewModel.Id != openRasterViewParameter.SerializationStateId)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view single pattern technic option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfTechnicViewOptionsViewModel? GetOrCreateRasterViewSinglePatternTechnicOptionViewModel(OpenRasterViewSinglePatternTechnicViewParameter openRasterViewParameter)
        {
            // The technic state is required because its colors are applied on every path below.
            if (openRasterViewParameter.SinglePatternDataViewModel.TechnicState is null)
                return null;

            var viewOptionViewModel = FindExistingOptionViewModel(openRasterViewParameter);
            if (viewOptionViewModel is not null)
            {
                // A duplicate view gets a settings copy under the same state id, with colors taken
                // from the technic state.
                if (openRasterViewParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openRasterViewParameter.SerializationStateId, openRasterViewParameter.SerializationId);
                    newViewOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.SinglePatternDataViewModel.TechnicState.ColorsAndSettingsForRasterViews);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                // On reuse, colors are applied again from the current technic state before the
                // serialization id is handed back.
                viewOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.SinglePatternDataViewModel.TechnicState.ColorsAndSettingsForRasterViews);
                openRasterViewParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }

            // First opening clones the technic raster default and keys it by the state id.
            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfTechnicViewOptionsViewModel;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openRasterViewParameter.SerializationStateId, openRasterViewParameter.SerializationId);
            newOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.SinglePatternDataViewModel.TechnicState.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }
        #endregion
        #region Expanded Pattern element option functions

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfExpandedViewOptionsViewModel? FindExistingOptionViewModel(OpenRasterViewSinglePatternExpandedViewParameter openRasterViewParameter)
        {
            // Without an expanded state there is no expanded option to look for.
            if (openRasterViewParameter.SinglePatternDataViewModel.ExpandedState is null)
                return null;

            foreach (var optionViewModel in viewOptionCache.OfType<VmfExpandedViewOptionsViewModel>())
            {
                if (optionViewModel.Id != openRasterViewParameter.SerializationStateId)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view single pattern expanded option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfExpandedViewOptionsViewModel? GetOrCreateRasterViewSinglePatternExpandedOptionViewModel(OpenRasterViewSinglePatternExpandedViewParameter openRasterViewParameter)
        {
            // The expanded state is required because its colors are applied on every path below.
            if (openRasterViewParameter.SinglePatternDataViewModel.ExpandedState is null)
                return null;

            var viewOptionViewModel = FindExistingOptionViewModel(openRasterViewParameter);
            if (viewOptionViewModel is not null)
            {
                // A duplicate view gets a settings copy under the same state id, with colors from
                // the expanded state.
                if (openRasterViewParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openRasterViewParameter.SerializationStateId, openRasterViewParameter.SerializationId);
                    newViewOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.SinglePatternDataViewModel.ExpandedState.ColorsAndSettingsForRasterViews);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                // On reuse, colors are applied again from the current expanded state.
                viewOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.SinglePatternDataViewModel.ExpandedState.ColorsAndSettingsForRasterViews);
                openRasterViewParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }

            // First opening clones the expanded raster default.
            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfExpandedViewOptionsViewModel;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openRasterViewParameter.SerializationStateId, openRasterViewParameter.SerializationId);
            newOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.SinglePatternDataViewModel.ExpandedState.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }
        #endregion

        #region Partly Expanded Pattern element option functions

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfPartlyExpandedViewOptionsViewModel? FindExistingOptionViewModel(OpenRasterViewSinglePatternPartlyExpandedViewParameter openRasterViewParameter)
        {
            // The partly expanded finder needs state data only as a guard; the key is still
            // SerializationStateId.
            if (openRasterViewParameter.StateData is null)
                return null;

            foreach (var optionViewModel in viewOptionCache.OfType<VmfPartlyExpandedViewOptionsViewModel>())
            {
                if (optionViewModel.Id != openRasterViewParameter.SerializationStateId)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view single pattern Partly expanded option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfPartlyExpandedViewOptionsViewModel? GetOrCreateRasterViewSinglePatternPartlyExpandedOptionViewModel(OpenRasterViewSinglePatternPartlyExpandedViewParameter openRasterViewParameter)
        {
            // The state data's colors are applied on every path below, so a parameter without it
            // returns null.
            if (openRasterViewParameter.StateData is null)
                return null;

            var viewOptionViewModel = FindExistingOptionViewModel(openRasterViewParameter);
            if (viewOptionViewModel is not null)
            {
                // A duplicate view gets a settings copy under the same state id, with colors from
                // the parameter's state data.
                if (openRasterViewParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openRasterViewParameter.SerializationStateId, openRasterViewParameter.SerializationId);
                    newViewOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.StateData.ColorsAndSettingsForRasterViews);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                // On reuse, colors are applied again from the current state data.
                viewOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.StateData.ColorsAndSettingsForRasterViews);
                openRasterViewParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }

            // First opening clones the partly expanded default.
            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfPartlyExpandedViewOptionsViewModel;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openRasterViewParameter.SerializationStateId, openRasterViewParameter.SerializationId);
            newOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.StateData.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }
        #endregion
        #region Design pattern element option functions

        /// <summary>
        /// Gets or creates the raster view single pattern design option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfDesignViewOptionsViewModel GetOrCreateRasterViewSinglePatternDesignOptionViewModel(OpenRasterViewSinglePatternDesignViewParameter openRasterViewParameter)
        {
            // The design state is read without a null check on every path below.
            var viewOptionViewModel = FindExistingOptionViewModel(openRasterViewParameter);
            if (viewOptionViewModel is not null)
            {
                // A duplicate view gets a copy keyed by the same state id, with colors from the
                // single pattern's design state.
                if (openRasterViewParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openRasterViewParameter.SerializationStateId, openRasterViewParameter.SerializationId);
                    newViewOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.SinglePatternDataViewModel.DesignState.ColorsAndSettingsForRasterViews);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                // On reuse, colors are applied again from the design state before the
                // serialization id is handed back.
                viewOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.SinglePatternDataViewModel.DesignState.ColorsAndSettingsForRasterViews);
                openRasterViewParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }

            // The default is cast to the concrete class because CreateOptionViewModel needs a type
            // with a public parameterless constructor. The cast throws if the stored default is of
            // another class.
            var viewOptionViewModelDefault = (VmfDesignViewOptionsViewModel)OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfDesignViewOptionsViewModel;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openRasterViewParameter.SerializationStateId, openRasterViewParameter.SerializationId);
            newOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.SinglePatternDataViewModel.DesignState.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfDesignViewOptionsViewModel? FindExistingOptionViewModel(OpenRasterViewSinglePatternDesignViewParameter openRasterViewParameter)
        {
            // Scans only plain design options, so a Kw option for the same state id is never
            // returned here.
            foreach (var optionViewModel in viewOptionCache.OfType<VmfDesignViewOptionsViewModel>())
            {
                if (optionViewModel.Id != openRasterViewParameter.SerializationStateId)
                    continue;

                return optionViewModel;
            }

            return null;
        }
        #endregion
        #region Design KW pattern element option functions

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfDesignKwViewOptionsViewModel? FindExistingOptionViewModelKw(OpenRasterViewSinglePatternDesignViewParameter openRasterViewParameter)
        {
            // Scans only Kw design options, so a plain design option for the same state id is
            // never returned here.
            foreach (var optionViewModel in viewOptionCache.OfType<VmfDesignKwViewOptionsViewModel>())
            {
                if (optionViewModel.Id != openRasterViewParameter.SerializationStateId)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view single pattern design option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfDesignKwViewOptionsViewModel GetOrCreateRasterViewSinglePatternDesignKwOptionViewModel(OpenRasterViewSinglePatternDesignViewParameter openRasterViewParameter)
        {
            // Same flow as the plain design creator, but with the Kw finder and the Kw default.
            var viewOptionViewModel = FindExistingOptionViewModelKw(openRasterViewParameter);
            if (viewOptionViewModel is not null)
            {
                if (openRasterViewParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openRasterViewParameter.SerializationStateId, openRasterViewParameter.SerializationId);
                    newViewOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.SinglePatternDataViewModel.DesignState.ColorsAndSettingsForRasterViews);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                viewOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.SinglePatternDataViewModel.DesignState.ColorsAndSettingsForRasterViews);
                openRasterViewParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }

            // Cast to the Kw class for the same reason as the plain design default; it throws if
            // the default is another class.
            var viewOptionViewModelDefault = (VmfDesignKwViewOptionsViewModel)OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfDesignKwViewOptionsViewModel;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openRasterViewParameter.SerializationStateId, openRasterViewParameter.SerializationId);
            newOptionViewModel.InitStateColorsAndSettings(openRasterViewParameter.SinglePatternDataViewModel.DesignState.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }
        #endregion

        #region Pattern element option functions

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfKnittingElementViewOptionsViewModel? FindExistingOptionViewModel(OpenRasterViewKnittingElementParameter openRasterViewParameter)
        {
            // The key is the state data's own Id, not a pattern element id.
            if (openRasterViewParameter.StateData is null)
                return null;

            foreach (var optionViewModel in viewOptionCache.OfType<VmfKnittingElementViewOptionsViewModel>())
            {
                if (optionViewModel.Id != openRasterViewParameter.StateData.Id)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view knitting element option view model.
        /// </summary>
        /// <param name="openSymbolViewParameter">The open symbol view parameter.</param>
        /// <returns></returns>
        private VmfKnittingElementViewOptionsViewModel? GetOrCreateRasterViewKnittingElementOptionViewModel(OpenRasterViewKnittingElementParameter openSymbolViewParameter)
        {
            // Without state data nothing is created, because both the key and the module type come
            // from it.
            if (openSymbolViewParameter.StateData is null)
                return null;

            var viewOptionViewModel = FindExistingOptionViewModel(openSymbolViewParameter);
            if (viewOptionViewModel is not null)
            {
                // A duplicate view gets a copy keyed by the state data Id, with the state's colors
                // applied.
                if (openSymbolViewParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openSymbolViewParameter.StateData.Id, openSymbolViewParameter.SerializationId);
                    newViewOptionViewModel.InitStateColorsAndSettings(openSymbolViewParameter.StateData.ColorsAndSettingsForRasterViews);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }

                // On reuse, colors are applied again before the serialization id is handed back.
                viewOptionViewModel.InitStateColorsAndSettings(openSymbolViewParameter.StateData.ColorsAndSettingsForRasterViews);
                openSymbolViewParameter.SerializationId = viewOptionViewModel.SerializationId;

                // An explicit zoom in the parameter replaces the zoom of a reused option; without
                // one the stored zoom stays.
                if (openSymbolViewParameter.ZoomValue.HasValue)
                {
                    viewOptionViewModel.Zoom = openSymbolViewParameter.ZoomValue.Value;
                }
                    
                return viewOptionViewModel;
            }
                

            // Starts with the drawing module default, so a module type without a case below still
            // gets a default.
            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfKnittingElementDrawingModuleViewOptionsViewModel;
            // Each listed module type has its own default. For example, a TechnicModule state
            // clones the technic default and a StartElement state clones the start element
            // default.
            switch (openSymbolViewParameter.StateData.Module.ModuleType)
            {
                case ModuleTypes.DrawingModule:
                    viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfKnittingElementDrawingModuleViewOptionsViewModel;
                    break;

                case ModuleTypes.TechnicModule:
                    viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfKnittingElementTechnicViewOptionsViewModel;
                    break;

                case ModuleTypes.StartElement:
                    viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfKnittingElementStartElementViewOptionsViewModel;
                    break;

                // case ModuleTypes.MarkingFormModule: (other version)
                    // viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal
                        // .KnittingElementMarkingFormElementRasterViewOption;
                    // break;

                case ModuleTypes.NarrowingFormModule:
                    viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfKnittingElementNarrowingFormModuleViewOptionsViewModel;
                    break;

                case ModuleTypes.MultiNarrowingFormModule:
                    viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfKnittingElementMultiNarrowingFormModuleViewOptionsViewModel;
                    break;

                case ModuleTypes.WideningFormModule:
                    viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfKnittingElementWideningFormModuleViewOptionsViewModel;
                    break;

                case ModuleTypes.MultiWideningFormModule:
                    viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfKnittingElementMultiWideningFormModuleViewOptionsViewModel;
                    break;

                case ModuleTypes.BindOffFormModule:
                    viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfKnittingElementBindOffFormModuleViewOptionsViewModel;
                    break;

                case ModuleTypes.JacquardElement:
                    viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfKnittingElementJacquardElementViewOptionsViewModel;
                    break;

                case ModuleTypes.DesignTechnicModule:
                    viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfKnittingElementDesignTechnicModuleViewOptionsViewModel;
                    break;
            }

            // The zoom is written onto the default object before cloning. The clone carries it,
            // and the default keeps it for every later clone taken from it.
            if (openSymbolViewParameter.ZoomValue.HasValue)
            {
                viewOptionViewModelDefault.Zoom = openSymbolViewParameter.ZoomValue.Value;
            }

            // The clone is keyed by the state data Id, which matches the key the finder compares.
            var newOptionViewModel = CreateOptionViewModel(viewOptionViewModelDefault, openSymbolViewParameter.StateData.Id, openSymbolViewParameter.SerializationId);
            newOptionViewModel.InitStateColorsAndSettings(openSymbolViewParameter.StateData.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);

            return newOptionViewModel;
        }

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfPatternElementOptionsViewModel? FindExistingOptionViewModel(OpenRasterViewPatternElementParameter openRasterViewParameter)
        {
            // No state data means there is no pattern element id to match.
            if (openRasterViewParameter.StateData is null)
                return null;

            foreach (var optionViewModel in viewOptionCache.OfType<VmfPatternElementOptionsViewModel>())
            {
                // Returns the first pattern element option whose Id equals the element id.
                if (optionViewModel.Id != openRasterViewParameter.StateData.PatternElement.Id)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfPatternElementRasterformOptionsViewModel? FindExistingOptionViewModel(OpenRasterViewPatternElementRasterformParameter openRasterViewParameter)
        {
            // The rasterform finder guards against missing state data in the same way.
            if (openRasterViewParameter.StateData is null)
                return null;

            foreach (var optionViewModel in viewOptionCache.OfType<VmfPatternElementRasterformOptionsViewModel>())
            {
                // Pattern element rasterform options are keyed by the pattern element id and
                // stored in their own class, separate from plain pattern element options.
                if (optionViewModel.Id != openRasterViewParameter.StateData.PatternElement.Id)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view pattern element option view model.
        /// </summary>
        /// <param name="openRasterViewPatternElementParameter">The open symbol view parameter.</param>
        /// <returns></returns>
        private VmfPatternElementOptionsViewModel? GetOrCreateRasterViewPatternElementOptionViewModel(OpenRasterViewPatternElementParameter openRasterViewPatternElementParameter)
        {
            // Without state data the getter returns null.
            if (openRasterViewPatternElementParameter.StateData is null)
                return null;

            var viewOptionViewModel = FindExistingOptionViewModel(openRasterViewPatternElementParameter);
            if (viewOptionViewModel is not null)
            {
                // A duplicate view gets a settings copy under the same pattern element id, with
                // the state's colors applied.
                if (openRasterViewPatternElementParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openRasterViewPatternElementParameter.StateData.PatternElement.Id, openRasterViewPatternElementParameter.SerializationId);
                    newViewOptionViewModel.InitStateColorsAndSettings(openRasterViewPatternElementParameter.StateData.ColorsAndSettingsForRasterViews);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                // On reuse, colors are applied again from the current state data.
                viewOptionViewModel.InitStateColorsAndSettings(openRasterViewPatternElementParameter.StateData.ColorsAndSettingsForRasterViews);
                openRasterViewPatternElementParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }

            // First opening clones the pattern element default and keys it by the element id.
            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfPatternElementOptionsViewModel;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openRasterViewPatternElementParameter.StateData.PatternElement.Id, openRasterViewPatternElementParameter.SerializationId);
            newOptionViewModel.InitStateColorsAndSettings(openRasterViewPatternElementParameter.StateData.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }

        /// <summary>
        /// Gets or creates the raster view pattern element rasterform option view model.
        /// </summary>
        /// <param name="openRasterViewPatternElementRasterformParameter">The open symbol view parameter.</param>
        /// <returns></returns>
        private VmfPatternElementRasterformOptionsViewModel? GetOrCreateRasterViewPatternElementRasterformOptionViewModel(OpenRasterViewPatternElementRasterformParameter openRasterViewPatternElementRasterformParameter)
        {
            // Without state data the rasterform getter returns null.
            if (openRasterViewPatternElementRasterformParameter.StateData is null)
                return null;

            var viewOptionViewModel = FindExistingOptionViewModel(openRasterViewPatternElementRasterformParameter);
            if (viewOptionViewModel is not null)
            {
                // A duplicate rasterform view gets its own copy under the same element id.
                if (openRasterViewPatternElementRasterformParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openRasterViewPatternElementRasterformParameter.StateData.PatternElement.Id, openRasterViewPatternElementRasterformParameter.SerializationId);
                    newViewOptionViewModel.InitStateColorsAndSettings(openRasterViewPatternElementRasterformParameter.StateData.ColorsAndSettingsForRasterViews);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                // On reuse, colors are applied again and the serialization id is handed back.
                viewOptionViewModel.InitStateColorsAndSettings(openRasterViewPatternElementRasterformParameter.StateData.ColorsAndSettingsForRasterViews);
                openRasterViewPatternElementRasterformParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }

            // First opening clones the pattern element rasterform default.
            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfPatternElementRasterformOptionsViewModel;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openRasterViewPatternElementRasterformParameter.StateData.PatternElement.Id, openRasterViewPatternElementRasterformParameter.SerializationId);
            newOptionViewModel.InitStateColorsAndSettings(openRasterViewPatternElementRasterformParameter.StateData.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }


        #endregion
        #region Jacquard option functions

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfJacquardOptionsViewModel? FindExistingOptionViewModel(OpenRasterViewJacquardParameter openRasterViewParameter)
        {
            // Jacquard options need state data to reach the pattern element id.
            if (openRasterViewParameter.StateData is null)
                return null;

            foreach (var optionViewModel in viewOptionCache.OfType<VmfJacquardOptionsViewModel>())
            {
                // Jacquard options are keyed by the pattern element id, which is also what
                // RemoveOldViewOption compares.
                if (optionViewModel.Id != openRasterViewParameter.StateData.PatternElement.Id)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view jacquard option view model.
        /// </summary>
        /// <param name="openRasterViewJacquardParameter">The open symbol view parameter.</param>
        /// <returns></returns>
        private VmfJacquardOptionsViewModel? GetOrCreateRasterViewJacquardOptionViewModel(OpenRasterViewJacquardParameter openRasterViewJacquardParameter)
        {
            // Without state data the jacquard getter returns null.
            if (openRasterViewJacquardParameter.StateData is null)
                return null;

            var viewOptionViewModel = FindExistingOptionViewModel(openRasterViewJacquardParameter);
            if (viewOptionViewModel is not null)
            {
                // A duplicate jacquard view gets its own copy under the same element id.
                if (openRasterViewJacquardParameter.OpenDuplicate)
                {
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, openRasterViewJacquardParameter.StateData.PatternElement.Id, openRasterViewJacquardParameter.SerializationId);
                    newViewOptionViewModel.InitStateColorsAndSettings(openRasterViewJacquardParameter.StateData.ColorsAndSettingsForRasterViews);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                // On reuse, colors are applied again from the current state data.
                viewOptionViewModel.InitStateColorsAndSettings(openRasterViewJacquardParameter.StateData.ColorsAndSettingsForRasterViews);
                openRasterViewJacquardParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }

            // First opening clones the jacquard default.
            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfJacquardOptionsViewModel;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, openRasterViewJacquardParameter.StateData.PatternElement.Id, openRasterViewJacquardParameter.SerializationId);
            newOptionViewModel.InitStateColorsAndSettings(openRasterViewJacquardParameter.StateData.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }
        #endregion

        #region Color arrange option functions 

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfCaViewOptionsViewModel? FindExistingOptionViewModel(OpenRasterViewCaParameter openRasterViewParameter)
        {
            // The color arrangement finder only checks for null; the creator adds a stricter type
            // check.
            if (openRasterViewParameter.StateData is null)
                return null;

            foreach (var optionViewModel in viewOptionCache.OfType<VmfCaViewOptionsViewModel>())
            {
                if (optionViewModel.Id != openRasterViewParameter.StateData.Id)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view option view model.
        /// </summary>
        /// <param name="openRasterViewCaParameter">The open symbol view parameter.</param>
        /// <returns></returns>
        private VmfCaViewOptionsViewModel? GetOrCreateRasterViewCaOptionViewModel(OpenRasterViewCaParameter openRasterViewCaParameter)
        {
            // The pattern match rejects null and also requires color arrangement state data. Any
            // other state type returns null here, although the finder would accept it.
            if(openRasterViewCaParameter.StateData is not IColorArrangementStateData stateData)
                return null;

            var viewOptionViewModel = FindExistingOptionViewModel(openRasterViewCaParameter);
            if (viewOptionViewModel is not null)
            {
                if (openRasterViewCaParameter.OpenDuplicate)
                {
                    // A duplicate view gets a copy keyed by the state data Id, with the state's
                    // colors applied.
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, stateData.Id, openRasterViewCaParameter.SerializationId);
                    newViewOptionViewModel.InitStateColorsAndSettings(stateData.ColorsAndSettingsForRasterViews);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                // On reuse, colors are applied again from the arrangement state.
                viewOptionViewModel.InitStateColorsAndSettings(stateData.ColorsAndSettingsForRasterViews);
                openRasterViewCaParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }

            // First opening clones the color arrangement default.
            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfCaViewOptionsViewModel;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, stateData.Id, openRasterViewCaParameter.SerializationId);
            newOptionViewModel.InitStateColorsAndSettings(stateData.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }
        #endregion
        #region Module arrange option functions 

        /// <summary>
        /// Finds the existing option view model.
        /// </summary>
        /// <param name="openRasterViewParameter">The open view parameter.</param>
        /// <returns></returns>
        private VmfMaViewOptionsViewModel? FindExistingOptionViewModel(OpenRasterViewMaParameter openRasterViewParameter)
        {
            // The module arrangement finder only checks for null; the creator requires the module
            // arrangement state type.
            if (openRasterViewParameter.StateData is null)
                return null;

            foreach (var optionViewModel in viewOptionCache.OfType<VmfMaViewOptionsViewModel>())
            {
                if (optionViewModel.Id != openRasterViewParameter.StateData.Id)
                    continue;

                return optionViewModel;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the raster view option view model.
        /// </summary>
        /// <param name="openRasterViewMaParameter">The open symbol view parameter.</param>
        /// <returns></returns>
        private VmfMaViewOptionsViewModel? GetOrCreateRasterViewMaOptionViewModel(OpenRasterViewMaParameter openRasterViewMaParameter)
        {
            // Non-null state data of any other type returns null, even though the finder would
            // accept it.
            if (openRasterViewMaParameter.StateData is not IModuleArrangementStateData stateData)
                return null;

            var viewOptionViewModel = FindExistingOptionViewModel(openRasterViewMaParameter);
            if (viewOptionViewModel is not null)
            {
                if (openRasterViewMaParameter.OpenDuplicate)
                {
                    // A duplicate view gets a copy keyed by the state data Id.
                    var newViewOptionViewModel = this.CreateOptionViewModel(viewOptionViewModel, stateData.Id, openRasterViewMaParameter.SerializationId);
                    newViewOptionViewModel.InitStateColorsAndSettings(stateData.ColorsAndSettingsForRasterViews);
                    viewOptionCache.Add(newViewOptionViewModel);
                    return newViewOptionViewModel;
                }
                // On reuse, colors are applied again from the arrangement state.
                viewOptionViewModel.InitStateColorsAndSettings(stateData.ColorsAndSettingsForRasterViews);
                openRasterViewMaParameter.SerializationId = viewOptionViewModel.SerializationId;
                return viewOptionViewModel;
            }

            // First opening clones the module arrangement default.
            var viewOptionViewModelDefault = OptionManagementViewModel!.DefaultViewSettingsViewModelInternal.VmfMaViewOptionsViewModel;
            var newOptionViewModel = this.CreateOptionViewModel(viewOptionViewModelDefault, stateData.Id, openRasterViewMaParameter.SerializationId);
            newOptionViewModel.InitStateColorsAndSettings(stateData.ColorsAndSettingsForRasterViews);
            viewOptionCache.Add(newOptionViewModel);
            return newOptionViewModel;
        }
        #endregion
        #region Create option functions


        /// <summary>
        /// Creates the option view model.
        /// </summary>
        /// <typeparam name="T">The view model type</typeparam>
        /// <param name="defaultOptionViewModel">The default option view model.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="serializationId">The serialization identifier.</param>
        /// <returns></returns>
        private T CreateOptionViewModel<T>(T defaultOptionViewModel, Guid id, Guid serializationId) where T : ViewOptionBaseViewModel, new()
        {
            // The new() constraint requires a public parameterless constructor. T is inferred from
            // the argument's static type, which is why the design defaults are cast first.
            var newOptionViewModel = new T();
            // Copies settings by a Save/Load round trip into a new object, so the copy does not
            // hold a reference to the source object. nameof(T) yields the text "T", so the
            // temporary element is always named T, and the result of Load is not checked.
            newOptionViewModel.Load(defaultOptionViewModel.Save(new XElement(nameof(T))));
            // Id and SerializationId are set after loading and replace whatever the round trip
            // restored from the source, so a clone of an existing option gets the caller's keys.
            newOptionViewModel.Id = id;
            newOptionViewModel.SerializationId = serializationId;
            // The caller adds the returned object to viewOptionCache; this method does not touch
            // the cache.
            return newOptionViewModel;
        }
        #endregion
        #endregion
    }
}
