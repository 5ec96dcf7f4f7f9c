using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;

namespace Phx.Components.UI.Dialogs.Pattern.NewConfigurationTemplate
{
    /// <summary>
    /// The new template dialog's name, header and machine data. The name becomes the template's
    /// file name, so OK needs a name that is not empty (as the name dialog before creation).
    /// </summary>
    public class NewConfigurationTemplateDialogViewModel : DialogViewModelBase
    {
        private string nameForCreation;
        private string dialogHeader;

        public string NameForCreation
        {
            get => nameForCreation;
            set
            {
                if (NameForCreation != value)
                {
                    nameForCreation = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public string DialogHeader
        {
            get => dialogHeader;
            set
            {
                if (DialogHeader != value)
                {
                    dialogHeader = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public IMachineData MachineData { get; set; }

        protected override bool OnOkCommandCanExecute(object obj)
        {
            var validator = new Validator();
            validator.AddRule(new DenyEmptyValueRule());
            return validator.Validate(NameForCreation) == ErrorState.None;
        }
    }
}
