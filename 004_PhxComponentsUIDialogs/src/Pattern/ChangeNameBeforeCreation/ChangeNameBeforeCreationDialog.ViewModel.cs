/*
 * View model for a dialog that asks for a name before something is created, and can instead
 * require the entry to be an integer within a range. Callers set the header, the initial name, the
 * validation mode, the range and the names already in use. The OK command stays disabled until the
 * active validator accepts NameForCreation. Both validators are rebuilt on every read from the
 * current settings, so a changed range or list of used names takes effect at the next check.
 */
namespace Phx.Components.UI.Dialogs.Pattern.ChangeNameBeforeCreation
{
    using System.Collections.Generic;
    using System.Windows;
    using Business;
    using BasicControls.ActionCommands;
    using BasicControls.BaseClasses;
    using BasicControls.Enums;
    using BasicControls.Helpers;
    using BasicControls.Validation;
    using BasicControls.Validation.Rules;
    using Common;
    using Data;
    using Data.Enums;
    using Data.PatternData.PatternProject;
    using Framework;
    using Infrastructure;
    using Infrastructure.Extensions;
    using Infrastructure.Interfaces;
    using UI;

    public class ChangeNameBeforeCreationDialogViewModel : DialogViewModelBase
    {
        private string nameForCreation;
        private string dialogHeader;
        private bool useNumberValidation;
        /// <summary>
        /// Default upper bound is 100; rangeMin starts at 0, the default for an int field.
        /// </summary>
        private int rangeMax = 100;
        private int rangeMin;
        private IEnumerable<string> alreadyUsedNames;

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

        /// <summary>
        /// Text mode rejects an empty value and, when a list of used names is set, any value found
        /// in that list. A new Validator is built on each read.
        /// </summary>
        public Validator NameValidation
        {
            get
            {
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());

                if (AlreadyUsedNames is not null)
                {
                    var deniedValuesRule = new DenyValuesRule { DeniedValues = AlreadyUsedNames };
                    validator.AddRule(deniedValuesRule);
                }

                return validator;
            }
        }

        public bool UseNumberValidation
        {
            get => useNumberValidation;
            set
            {
                if (UseNumberValidation != value)
                {
                    useNumberValidation = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public int RangeMax
        {
            get => rangeMax;
            set
            {
                if (RangeMax != value)
                {
                    rangeMax = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public int RangeMin
        {
            get => rangeMin;
            set
            {
                if (RangeMin != value)
                {
                    rangeMin = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Number mode adds its rules in order: empty, integer, range, then denied values. With the
        /// default 0 and 100, "50" passes, "abc" fails the integer rule and "150" fails the range
        /// rule.
        /// </summary>
        public Validator NumberValidation
        {
            get
            {
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());

                var integerRule = new IsIntegerRule();
                validator.AddRule(integerRule);

                var rangeRule = new RangeRule { Maximum = RangeMax, Minimum = RangeMin };
                validator.AddRule(rangeRule);

                if (AlreadyUsedNames is not null)
                {
                    var deniedValuesRule = new DenyValuesRule { DeniedValues = AlreadyUsedNames };
                    validator.AddRule(deniedValuesRule);
                }

                return validator;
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

        /// <summary>
        /// Setting the used names also raises a change for NameValidation, so bindings re-read a
        /// validator that carries the new denied list.
        /// </summary>
        public IEnumerable<string> AlreadyUsedNames
        {
            get => alreadyUsedNames;
            set
            {
                // This is a reference comparison of the sequences, so assigning a different
                // collection with the same names still raises notifications.
                if (AlreadyUsedNames != value)
                {
                    alreadyUsedNames = value;
                    OnPropertyChanged(() => NameValidation);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Accepting does no extra work; the entered value stays in NameForCreation for whoever
        /// reads it.
        /// </summary>
        protected override bool OnOk()
        {
            return true;
        }

        /// <summary>
        /// Holds the result of the most recent OK check; it is written by OnOkCommandCanExecute and
        /// raises no property change.
        /// </summary>
        public ErrorState ErrorState { get; set; }

        /// <summary>
        /// Picks the validator from UseNumberValidation, stores its result in ErrorState and
        /// enables OK only when the result is ErrorState.None. Each check validates twice, and each
        /// time on a freshly built validator.
        /// </summary>
        protected override bool OnOkCommandCanExecute(object obj)
        {
            if (!UseNumberValidation)
            {
                ErrorState = NameValidation.Validate(NameForCreation);
                if (NameValidation.Validate(NameForCreation) is not ErrorState.None)
                {
                    return false;
                }

                return true;
            }

            ErrorState = NumberValidation.Validate(NameForCreation);
            if (NumberValidation.Validate(NameForCreation) is not ErrorState.None)
            {
                return false;
            }

            return true;
        }
    }
}
