/*
 * Offers the inside-form and outside-form choices to a search or replace category as a fixed
 * repository of exactly two entries. The constructor sets the translated display name, requests
 * two IDrawingAttributeInsideOutsideForm instances from the dependency injection factory, and
 * wraps each in an InsideOutsideFormRepositoryItemViewModel that points back here. Items is a
 * read-only view over InternalItems, so consumers see the same two entries in the order they were
 * added. The parent category, the pattern project data and IsSearchOption are only stored.
 */
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.Entities.Drawing.Categories;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.InsideOutsideForm
{
    public class InsideOutsideFormRepositoryViewModel : BindingBase, IRepository<InsideOutsideFormRepositoryItemViewModel>
    {
        public InsideOutsideFormRepositoryViewModel(
                SearchOrReplaceCategoryViewModel parentViewModel,
                IPatternProjectDataViewModel patternProjectDataViewModel,
                Boolean isSearchOption) 
        {
            ParentViewModel = parentViewModel;
            PatternProjectDataViewModel = patternProjectDataViewModel;
            IsSearchOption = isSearchOption;
            InternalItems = new ObservableCollection<InsideOutsideFormRepositoryItemViewModel>();
            DisplayName = Translation["InsideOutsideForm_NeedleDataFindReplaceDialog"].ToString();
            // The two requests differ only in the bool passed to GetInstance; each item reads
            // IsInsideForm from its own attribute, so text and icon come from the instance and not
            // from the order here.
            var shapeAttributeInsideOutsideForm = 
                DependencyInjectionFactory.GetInstance<IDrawingAttributeInsideOutsideForm>(true);
            var shapeAttributeOutsideInsideForm = 
                DependencyInjectionFactory.GetInstance<IDrawingAttributeInsideOutsideForm>(false);
            
            InternalItems.Add(new InsideOutsideFormRepositoryItemViewModel(this, shapeAttributeInsideOutsideForm));
            InternalItems.Add(new InsideOutsideFormRepositoryItemViewModel(this, shapeAttributeOutsideInsideForm));
            // ReadOnlyObservableCollection wraps InternalItems rather than copying it, so later
            // changes to InternalItems show up in Items too.
            Items = new ReadOnlyObservableCollection<InsideOutsideFormRepositoryItemViewModel>(InternalItems);
        }

        public SearchOrReplaceCategoryViewModel ParentViewModel { get; }
        public string DisplayName { get; set; }
        public string IconResource => "Dummy16";
        public string IconWhiteResource => "Dummy16_White";
        public ObservableCollection<InsideOutsideFormRepositoryItemViewModel> InternalItems { get; }
        public Boolean IsSearchOption { get; }
        public ReadOnlyObservableCollection<InsideOutsideFormRepositoryItemViewModel> Items { get; }
        public Color BackgroundColor { get;} = Colors.Transparent;

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
    }
}
