/*
 * Reopens the views listed in a saved view configuration and links each one back to live data of
 * the loaded pattern project. LoadViewConfiguration resets the layout first. It then reads each
 * child element of the configuration and picks a branch by matching the element name against a
 * serializer's RootElementName. That serializer turns the element into a view parameter. The
 * branch looks up the project data the parameter refers to, usually by its SerializationStateId,
 * and attaches it. The parameter goes to ViewManagerService.OpenView only when that lookup
 * succeeded, except grading views, which always open.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.Helper;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.ColorArrangeElement;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.KnittingArrangeElement;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.KnittingElement;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.PatternElement;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.PatternEngine.Checking;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow
{
    /// <summary>
    /// Base class for the mainwindow viewmodel
    /// </summary>
    public abstract partial class MainWindowViewModelBase : ViewModelBase, IToolWindowManagerService,
                                        IEventAggregatorConsumer<ActivateHelpMessage>,
                                        IHotkeyConfigurationMainWindowViewModel,
                                        IHotKeyMouseOverService,
                                        IEventAggregatorConsumer<EvidenceMessageOutput>
    {
        /// <summary>
        /// Load the data from the viewconfig
        /// </summary>
        private void LoadViewConfiguration(XElement viewConfig)
        {
            // Runs once, before any element is read, so the reset happens before the first view
            // from the configuration is reopened.
            ResetLayoutInformation();

            // Only direct children of viewConfig are visited, and views are opened in document
            // order. An element whose name matches none of the branches below is skipped without
            // error.
            foreach (var item in viewConfig.Elements())
            {
                // Reset for every element, this flag records whether project data was found and
                // attached. Each branch checks it before calling OpenView, so a view whose data no
                // longer exists in the project is not reopened.
                bool valueSet = false;

                //Raster
                if (item.Name == OpenStitchNotationViewParameterSerializer.RootElementName)
                {
                    // Load yields a parameter whose concrete type decides the handling. In this
                    // branch only the technic-state subtype can set valueSet, so any other subtype
                    // is loaded but never opened.
                    var stitchNotationItem = OpenStitchNotationViewParameterSerializer.Load(item);

                    #region Technik
                    // The stored state id is matched only against patterns that have a non-null
                    // TechnicState. With no match, the view stays closed.
                    if (stitchNotationItem is OpenStitchNotationViewTechnicStateParameter technicStitchNotationItem)
                    {
                        //search the singlepattern with the right guid
                        var singlePattern = PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection
                            .Where(itm => itm.TechnicState != null)
                            .FirstOrDefault(itm => itm.TechnicState.Id == stitchNotationItem.SerializationStateId);
                        // Besides the match, HasTechnicState must also be true before the state is
                        // attached.
                        if (singlePattern != null && singlePattern.HasTechnicState)
                        {
                            technicStitchNotationItem.StateData = singlePattern.TechnicState;
                            valueSet = true;
                        }
                    }
                    #endregion Technik

                    if (valueSet == true)
                    {
                        ViewManagerService.OpenView(stitchNotationItem);
                    }
                }

                else if (item.Name == OpenFabricViewParameterSerializer.RootElementName)
                {
                    // The loaded fabric parameter is converted into a new OpenFabricView2
                    // parameter. An expanded-state item maps to the expanded type, and every other
                    // loaded type maps to the technic type.
                    var fieldnotationItem = OpenFabricViewParameterSerializer.Load(item);
                    OpenFabricView2ParameterBase? newItem = null;
                    if (fieldnotationItem is OpenFabricViewExpandedStateParameter)
                        newItem = new OpenFabricView2ExpandedStateParameter();
                    else
                        newItem = new OpenFabricView2TechnicStateParameter();

                    // Only the two serialization ids are copied from the loaded item. No other
                    // value it holds reaches the parameter that is opened.
                    newItem.SerializationId = fieldnotationItem.SerializationId;
                    newItem.SerializationStateId = fieldnotationItem.SerializationStateId;

                    #region Technik

                    // Nothing else in this branch sets valueSet. An item created as the expanded
                    // type is therefore opened only if it also passes this technic-type check.
                    if (newItem is OpenFabricView2TechnicStateParameter technicFieldnotationItem)
                    {
                        //search the singlepattern with the right guid
                        var singlePattern = PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection
                            .Where(itm => itm.TechnicState != null)
                            .FirstOrDefault(itm =>
                                itm.TechnicState.Id == newItem.SerializationStateId);
                        if (singlePattern != null && singlePattern.HasTechnicState)
                        {
                            technicFieldnotationItem.StateData = singlePattern.TechnicState;
                            valueSet = true;
                        }
                    }

                    #endregion Technik

                    if (valueSet == true)
                    {
                        ViewManagerService.OpenView(newItem);
                    }
                }

                //vector
                else if (item.Name == OpenGradingViewParameterSerializer.RootElementName)
                {
                    // Grading views need no id lookup. The whole shape collection of the project
                    // is attached, and valueSet is never consulted, so this view always opens.
                    var gradedViewItem = OpenGradingViewParameterSerializer.Load(item);

                    gradedViewItem.ShapeCollection = PatternProjectDataViewModel.ShapeCollectionViewModel.ShapeCollection;

                    ViewManagerService.OpenView(gradedViewItem);
                }

                //shift
                else if (item.Name == OpenLineShapeViewParameterSerializer.RootElementName)
                {
                    // A line-shape view refers to one shape through SingleShapeGuid. The shape's
                    // data is looked up among every single-shape view model of the project.
                    var lineShapeItem = OpenLineShapeViewParameterSerializer.Load(item);

                    var singleShapeViewModels = PatternProjectDataViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels();

                    // The loop does not stop at the first hit. If several shapes share the id, the
                    // data of the last one wins.
                    foreach (var shape in singleShapeViewModels)
                    {
                        if (shape.Id == lineShapeItem.SingleShapeGuid)
                        {
                            lineShapeItem.SingleShapeData = shape.SingleShape;
                            valueSet = true;
                        }
                    }

                    // Fallback when no shape id matched: the first shape of the project is used
                    // instead, and SingleShapeGuid is left unchanged. For example, with stored id
                    // A and project shapes B and C, B's data is attached and the view opens. If
                    // the project has no shapes, the view is skipped.
                    if (!valueSet)
                    {
                        var singleShapeToOpen = singleShapeViewModels.FirstOrDefault();
                        if (singleShapeToOpen != null)
                        {
                            lineShapeItem.SingleShapeData = singleShapeToOpen.SingleShape;
                            valueSet = true;
                        }
                    }


                    if (valueSet)
                    {
                        ViewManagerService.OpenView(lineShapeItem);
                    }

                }

                //Knittingelements
                else if (item.Name == OpenRasterViewKnittingElementParameterSerializer.RootElementName)
                {
                    var knittingElementItem = OpenRasterViewKnittingElementParameterSerializer.Load(item);

                    // In a knitting-element window, the stored state id is ignored and the
                    // window's own module is shown. The cast assumes that a window of this type is
                    // a MainWindowKnittingElementViewModel, and it throws InvalidCastException
                    // otherwise.
                    if (MainWindowType == MainWindowType.KnittingElement)
                    {
                        var knittingElementForm = (MainWindowKnittingElementViewModel)this;
                        knittingElementItem.StateData = knittingElementForm.ModuleLocalViewModel.ModuleData.StateData;
                        knittingElementItem.ModuleViewModelBase = knittingElementForm.ModuleLocalViewModel;
                        valueSet = true;
                    }
                    else
                    {
                        // Other window types search the modules currently in edit mode for one
                        // whose StateData.Id equals the stored state id. An empty collection or no
                        // match leaves the view closed.
                        var knittingElements =
                            PatternProjectDataViewModel.PatternProjectData.ModuleCollectionInEditMode.Modules;
                        if (knittingElements.Any())
                        {
                            var knittingElementToOpen = knittingElements.FirstOrDefault(itm =>
                                itm.StateData.Id == knittingElementItem.SerializationStateId);
                            if (knittingElementToOpen != null)
                            {
                                // The module view model is fetched from the repository by the
                                // unflagged key. The as cast yields null if the result is not an
                                // IModuleViewModelBase, and valueSet is still set in that case.
                                var moduleViewModel = PatternProjectDataViewModel.RepositoryCollectionViewModel
                                    .GetKnittingActionItemViewModel(knittingElementToOpen.Key.UnFlaggedKey)
                                    as IModuleViewModelBase;
                                var moduleData = knittingElementToOpen;

                                knittingElementItem.StateData = moduleData.StateData;
                                knittingElementItem.ModuleViewModelBase = moduleViewModel;
                                valueSet = true;
                            }
                        }
                    }

                    if (valueSet == true)
                    {
                        ViewManagerService.OpenView(knittingElementItem);
                    }
                }

                //Pattern
                else if (item.Name == OpenRasterViewPatternElementParameterSerializer.RootElementName)
                {
                    var patternElementItem = OpenRasterViewPatternElementParameterSerializer.Load(item);

                    // Same scheme as knitting elements. A pattern-element window reopens its own
                    // local view model and state, and the cast requires the concrete window class
                    // that matches the type.
                    if (MainWindowType == MainWindowType.PatternElement)
                    {
                        var patternElementForm = (MainWindowPatternElementViewModel)this;
                        patternElementItem.StateData = patternElementForm.PatternElementLocalViewModel.State;
                        patternElementItem.PatternElementLocalViewModel = patternElementForm.PatternElementLocalViewModel;
                        valueSet = true;
                    }
                    else
                    {
                        // The pattern elements in edit mode are searched by the stored state id.
                        // Only a match can set valueSet.
                        var patternElements =
                            PatternProjectDataViewModel.PatternProjectData.PatternElementCollectionInEditMode.PatternElements;
                        if (patternElements.Any())
                        {
                            var patternElementToOpen = patternElements.FirstOrDefault(itm =>
                                itm.StateData.Id == patternElementItem.SerializationStateId);
                            if (patternElementToOpen != null)
                            {
                                // The matching local view model is found by key in
                                // PatternElementCollectionViewModel. FirstOrDefault can return
                                // null here without stopping the view from opening.
                                var patternElementLocalVewModel = PatternProjectDataViewModel
                                    .PatternElementCollectionViewModel.Collection
                                    .FirstOrDefault(itm => itm.Key.Equals(patternElementToOpen.Key));
                                var patternElementData = patternElementToOpen;

                                patternElementItem.StateData = patternElementData.StateData;
                                patternElementItem.PatternElementLocalViewModel = patternElementLocalVewModel;
                                valueSet = true;
                            }
                        }
                    }

                    if (valueSet == true)
                    {
                        ViewManagerService.OpenView(patternElementItem);
                    }
                }

                //Jacquard
                else if (item.Name == OpenRasterViewJacquardParameterSerializer.RootElementName)
                {
                    // Jacquard views have no window-type shortcut and always search the pattern
                    // elements in edit mode.
                    var jacquardElementItem = OpenRasterViewJacquardParameterSerializer.Load(item);

                    var patternElements = PatternProjectDataViewModel.PatternProjectData.PatternElementCollectionInEditMode.PatternElements;

                    var patternElementToOpen = patternElements.FirstOrDefault(itm =>
                        itm.StateData.Id == jacquardElementItem.SerializationStateId);

                    // A pattern element that matches by id but does not implement
                    // IMcJacquardPatternElementData becomes null here. The view then stays closed,
                    // just as when no id matches.
                    var patternElement = patternElementToOpen as IMcJacquardPatternElementData;
                    if (patternElement != null)
                    {
                        jacquardElementItem.StateData = patternElement.StateData;
                        jacquardElementItem.McJacquardPatternElement = patternElement;
                        valueSet = true;
                    }

                    if (valueSet == true)
                    {
                        ViewManagerService.OpenView(jacquardElementItem);
                    }
                }

                //Color Arrange Elements
                else if (item.Name == OpenRasterViewColorArrangeElementParameterSerializer.RootElementName)
                {
                    var colorArrangeElementItem = OpenRasterViewColorArrangeElementParameterSerializer.Load(item);

                    // A color-arrangement window shows its own arrangement and local view model.
                    // The cast requires MainWindowColorArrangeElementViewModel.
                    if (MainWindowType == MainWindowType.ColorArrangeElement)
                    {
                        var colorArrangementElementForm = (MainWindowColorArrangeElementViewModel)this;
                        colorArrangeElementItem.StateData = colorArrangementElementForm.ColorArrangementLocalViewModel.ColorArrangementData.StateData;
                        colorArrangeElementItem.ColorArrangementLocalViewModel = colorArrangementElementForm.ColorArrangementLocalViewModel;
                        valueSet = true;
                    }
                    else
                    {
                        // Otherwise the arrangement is looked up by state id, and its local view
                        // model by the arrangement's Key. The view opens once the data is found,
                        // even if the view-model lookup returns null.
                        var colorArrangeElements = PatternProjectDataViewModel.PatternProjectData
                            .ColorArrangementCollectionInEditMode.ColorArrangements;


                        if (colorArrangeElements.Any())
                        {
                            var colorElementToOpen = colorArrangeElements.FirstOrDefault(itm =>
                                itm.StateData.Id == colorArrangeElementItem.SerializationStateId);
                            if (colorElementToOpen != null)
                            {
                                var colorArrangeElementLocalVewModel = PatternProjectDataViewModel
                                    .ColorArrangementCollectionViewModel.Collection
                                    .FirstOrDefault(itm => itm.Key.Equals(colorElementToOpen.Key));
                                var colorArrangementData = colorElementToOpen;

                                colorArrangeElementItem.StateData = colorArrangementData.StateData;
                                colorArrangeElementItem.ColorArrangementLocalViewModel = colorArrangeElementLocalVewModel;
                                valueSet = true;
                            }
                        }
                    }

                    if (valueSet == true)
                    {
                        ViewManagerService.OpenView(colorArrangeElementItem);
                    }
                }

                //Knitting Arrange Elements
                else if (item.Name == OpenRasterViewKnittingArrangeElementParameterSerializer.RootElementName)
                {
                    var knittingArrangeElementItem = OpenRasterViewKnittingArrangeElementParameterSerializer.Load(item);

                    // A knitting-arrangement window reuses its own arrangement data and local view
                    // model. The cast requires MainWindowKnittingArrangeElementViewModel.
                    if (MainWindowType == MainWindowType.KnittingArrangeElement)
                    {
                        var moduleArrangeElementForm = (MainWindowKnittingArrangeElementViewModel)this;
                        knittingArrangeElementItem.StateData = moduleArrangeElementForm.ModuleArrangementLocalViewModel.ModuleArrangementData.StateData;
                        knittingArrangeElementItem.ModuleArrangementLocalViewModel = moduleArrangeElementForm.ModuleArrangementLocalViewModel;
                        valueSet = true;
                    }
                    else
                    {
                        // Otherwise the module arrangements in edit mode are searched by state id.
                        // The local view model comes from ModuleArrangementCollectionViewModel by
                        // matching Key.
                        var knittingArrangeElements = PatternProjectDataViewModel.PatternProjectData
                            .ModuleArrangementCollectionInEditMode.ModuleArrangements;

                        if (knittingArrangeElements.Any())
                        {
                            var knittingArrangementElementToOpen = knittingArrangeElements.FirstOrDefault(itm =>
                                itm.StateData.Id == knittingArrangeElementItem.SerializationStateId);
                            if (knittingArrangementElementToOpen != null)
                            {
                                var moduleArrangementLocalVewModel = PatternProjectDataViewModel
                                    .ModuleArrangementCollectionViewModel.Collection
                                    .FirstOrDefault(itm => itm.Key.Equals(knittingArrangementElementToOpen.Key));
                                var moduleArrangementData = knittingArrangementElementToOpen;

                                knittingArrangeElementItem.StateData = moduleArrangementData.StateData;
                                knittingArrangeElementItem.ModuleArrangementLocalViewModel = moduleArrangementLocalVewModel;
                                valueSet = true;
                            }
                        }
                    }

                    if (valueSet == true)
                    {
                        ViewManagerService.OpenView(knittingArrangeElementItem);
                    }
                }

                else if (item.Name == OpenRasterViewSinglePatternViewParameterSerializer.RootElementName)
                {
                    // A single-pattern view is either a design or a technic parameter. Each type
                    // below has its own lookup, and only the design one has fallbacks.
                    var singlePatternSingleItemItem = OpenRasterViewSinglePatternViewParameterSerializer.Load(item);


                    #region Design
                    // The design lookup compares the stored state id with each pattern's
                    // DesignState.Id across all single patterns.
                    if (singlePatternSingleItemItem is OpenRasterViewSinglePatternDesignViewParameter technicSinglePatternSingleItemItem)
                    {
                        //search the singlepattern with the right guid
                        var singlePattern = PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection
                            .FirstOrDefault(itm =>
                                itm.DesignState.Id == singlePatternSingleItemItem.SerializationStateId);
                        // When nothing matches and the stored id equals Guid.Empty, the first
                        // single pattern of the project is taken. Its design-state id is then
                        // written back into the parameter.
                        if (singlePattern == null && singlePatternSingleItemItem.SerializationStateId == Guid.Empty)
                        {
                            singlePattern = PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection.FirstOrDefault();
                            if (singlePattern != null)
                            {
                                singlePatternSingleItemItem.SerializationStateId = singlePattern.DesignState.Id;
                                singlePatternSingleItemItem.SinglePatternDataViewModel = singlePattern;
                            }
                        }
                        // A final fallback for an id that is still unmatched takes the first
                        // single pattern of the first order. Here SerializationStateId is not
                        // updated. If the project has no orders, or the first order has no
                        // patterns, the view stays closed.
                        if (singlePattern == null)
                        {
                            var order = PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.FirstOrDefault();
                            //the singlepattern is not found -> look for the first singlepattern in project
                            if (order != null)
                                singlePattern = order.SinglePatternCollection.FirstOrDefault();
                        }

                        // StateData gets the design state and SinglePatternDataViewModel gets the
                        // pattern, whichever of the three lookups found it.
                        if (singlePattern != null)
                        {
                            technicSinglePatternSingleItemItem.StateData = singlePattern.DesignState;
                            singlePatternSingleItemItem.SinglePatternDataViewModel = singlePattern;
                            valueSet = true;
                        }
                    }
                    #endregion Design

                    #region Technik
                    // The technic lookup has no fallback. It requires a pattern whose non-null
                    // TechnicState has the stored id and whose HasTechnicState is true, and
                    // otherwise the view is not reopened.
                    if (singlePatternSingleItemItem is OpenRasterViewSinglePatternTechnicViewParameter technicSinglePatternSingleItem)
                    {
                        //search the singlepattern with the right guid
                        var singlePattern = PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection
                            .Where(itm => itm.TechnicState != null)
                            .FirstOrDefault(itm =>
                                itm.TechnicState.Id == singlePatternSingleItemItem.SerializationStateId);
                        if (singlePattern != null && singlePattern.HasTechnicState)
                        {
                            technicSinglePatternSingleItem.StateData = singlePattern.TechnicState;
                            singlePatternSingleItemItem.SinglePatternDataViewModel = singlePattern;
                            valueSet = true;
                        }
                    }
                    #endregion Technik

                    // Reached for both subtypes. A parameter of any other single-pattern type
                    // never sets valueSet and is not opened.
                    if (valueSet == true)
                    {
                        ViewManagerService.OpenView(singlePatternSingleItemItem);
                    }
                }
            }
        }
    }
}
