using System;
using System.Linq;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.YarnElementList
{
    /// <summary>
    /// Wraps one yarn element (yarn type or yarn texture) for the yarn element list. Selection and
    /// renaming state live here, while name, firmware flag and timestamps come from the wrapped
    /// element's meta data.
    /// </summary>
    public class YarnElementItemWrapperViewModel : BindingBase, IMultiRenaming
    {
        private bool isSelected;
        private bool isRenamingMode;

        public YarnElementItemWrapperViewModel(YarnElementListViewModel parentViewModel, IYarnElementViewModel yarnElementViewModel)
        {
            ParentViewModel = parentViewModel;
            YarnElementViewModel = yarnElementViewModel;
        }

        public YarnElementListViewModel ParentViewModel { get; }

        public IYarnElementViewModel YarnElementViewModel { get; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsRenamingMode
        {
            get { return isRenamingMode; }
            set
            {
                if (isRenamingMode != value)
                {
                    isRenamingMode = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Takes the timestamp of the last ModificationHistory entry, as the pattern element list
        /// does.
        /// </summary>
        public DateTime LastModifyDateTime => YarnElementViewModel.YarnElementMetaDataViewModel.ModificationHistory.Last().Timestamp;

        public string Name
        {
            get { return YarnElementViewModel.YarnElementMetaDataViewModel.Name; }
            set
            {
                // Blank or whitespace-only names are ignored, and the previous name stays.
                if (Name != value && !string.IsNullOrWhiteSpace(value))
                {
                    YarnElementViewModel.YarnElementMetaDataViewModel.Name = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsFirmware => YarnElementViewModel.YarnElementMetaDataViewModel.IsFirmware;
    }
}
