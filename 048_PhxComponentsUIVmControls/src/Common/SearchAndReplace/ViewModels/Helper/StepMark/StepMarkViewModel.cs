/*
 * Builds the step mark repository for a search or replace category. It holds one item for each
 * shape flag offered by the shape flag view model, followed by five fixed step marks for
 * narrowing, multi-narrowing, widening, multi-widening and bind-off. Every item receives this
 * repository as its parent, and Items exposes them read-only in that order. The fixed items take a
 * translated text and the Shape16 icon from object initializers. The parent category, the pattern
 * project data and IsSearchOption are only stored here.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;


namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark
{
    public class StepMarkViewModel: BindingBase, IRepository<StepMarkItemViewModel>
    {
        public StepMarkViewModel(SearchOrReplaceCategoryViewModel parentViewModel,
                                 IPatternProjectDataViewModel patternProjectDataViewModel,
                                 IShapeFlagViewModel shapeAttributeViewModel,
                                 Boolean isSearchOption)
        {
            ParentViewModel = parentViewModel;
            PatternProjectDataViewModel = patternProjectDataViewModel;
            IsSearchOption = isSearchOption;
            InternalItems = new ObservableCollection<StepMarkItemViewModel>();
            DisplayName = Translation["ShapeAttributeSymbols_ToolWindowTitle"].ToString();
            
            foreach (var shape in shapeAttributeViewModel.Items)
            {
                if (false /* other version: (shape.Value & FormFlags.ModulStepFlags) != 0 */ &&
                    true /* other version: PatternProjectDataViewModel.ProjectKind != PatternProjectKind.CircularKnittingSinker */)
                {
                    continue;
                }

                // Each shape flag item becomes one step mark item, keeping the order of
                // shapeAttributeViewModel.Items.
                var itemViewModel =
                    new StepMarkItemViewModel(this, shape);
                InternalItems.Add(itemViewModel);
            }
            
            // Object initializers run after the StepMarkItemViewModel constructor, so the
            // DisplayText and IndicatorIconResource set here replace any values the constructor
            // assigned for this step mark type.
            var narrowingViewModel =
                new StepMarkItemViewModel(this, StepMarkType.Narrowing)
                {
                    DisplayText = Translation["NarrowingFormModule"].ToString(),
                    IndicatorIconResource = "Shape16"
                };
            InternalItems.Add(narrowingViewModel);
            
            // Added after Narrowing; the order of the Add calls decides where each fixed step mark
            // appears in Items.
            var multiNarrowingViewModel =
                new StepMarkItemViewModel(this, StepMarkType.MultiNarrowing)
                {
                    DisplayText = Translation["MultiNarrowingFormModule"].ToString(),
                    IndicatorIconResource = "Shape16"
                };
            InternalItems.Add(multiNarrowingViewModel);
            
            var wideningViewModel =
                new StepMarkItemViewModel(this, StepMarkType.Widening)
                {
                    DisplayText = Translation["WideningFormModule"].ToString(),
                    IndicatorIconResource = "Shape16"
                };
            InternalItems.Add(wideningViewModel);
            
            var multiWideningViewModel =
                new StepMarkItemViewModel(this, StepMarkType.MultiWidening)
                {
                    DisplayText = Translation["MultiWideningFormModule"].ToString(),
                    IndicatorIconResource = "Shape16"
                };
            InternalItems.Add(multiWideningViewModel);
            
            // BindOff is added last, so after construction Items ends with the five fixed step
            // marks, placed after all shape items.
            var bindOffViewModel =
                new StepMarkItemViewModel(this, StepMarkType.BindOff)
                {
                    DisplayText = Translation["BindOffFormModule"].ToString(),
                    IndicatorIconResource = "Shape16"
                };
            InternalItems.Add(bindOffViewModel);
            
            // Items is a read-only view over InternalItems, so code that holds only Items cannot
            // add or remove step marks.
            Items = new ReadOnlyObservableCollection<StepMarkItemViewModel>(InternalItems);
        }

        public SearchOrReplaceCategoryViewModel ParentViewModel { get; }
        public string DisplayName { get; set; }

        /// <summary>
        /// The repository icon matches the Shape16 icon used by the fixed items.
        /// </summary>
        public string IconResource => "Shape16";
        public string IconWhiteResource => "Shape16_White";

        public ObservableCollection<StepMarkItemViewModel> InternalItems { get; }

        public Boolean IsSearchOption { get; }

        public ReadOnlyObservableCollection<StepMarkItemViewModel> Items { get; }
        public Color BackgroundColor { get;} = Colors.Transparent;

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
    }
}
