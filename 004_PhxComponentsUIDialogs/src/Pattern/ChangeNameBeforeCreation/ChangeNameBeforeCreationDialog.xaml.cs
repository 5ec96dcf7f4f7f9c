/*
 * Dialog window that implements IChangeNameBeforeCreationDialog by forwarding each property to its
 * own view model. Callers set the header, range, validation mode and used names, and read back the
 * entered name, without touching the view model.
 */
using System.Collections.Generic;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Pattern.ChangeNameBeforeCreation
{
    public partial class ChangeNameBeforeCreationDialog : DialogBase, IChangeNameBeforeCreationDialog
    {
        private readonly ChangeNameBeforeCreationDialogViewModel viewModel;

        /// <summary>
        /// The view model is assigned as DataContext before InitializeComponent, so the XAML
        /// bindings resolve against it as soon as they are created.
        /// </summary>
        public ChangeNameBeforeCreationDialog()
        {
            viewModel = new ChangeNameBeforeCreationDialogViewModel();
            DataContext = viewModel;
            InitializeComponent();
        }

        public string NameForCreation { get => viewModel.NameForCreation; set => viewModel.NameForCreation = value; }
        public bool UseNumberValidation { get => viewModel.UseNumberValidation; set => viewModel.UseNumberValidation = value; }
        public int RangeMax { get => viewModel.RangeMax; set => viewModel.RangeMax = value; }
        public int RangeMin { get => viewModel.RangeMin; set => viewModel.RangeMin = value; }
        public string DialogHeader { get => viewModel.DialogHeader; set => viewModel.DialogHeader = value; }

        public IEnumerable<string> AlreadyUsedNames
        {
            get => viewModel.AlreadyUsedNames;
            set => viewModel.AlreadyUsedNames = value;
        }
    }
}
