/*
 * Wraps one named native test value, its range and an integer flag for binding. Every change of
 * Value asks the owning OptionViewModel to push all test values back to native code.
 */
using System.Linq.Expressions;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.YcDebugView.ViewModels
{
    public class TestValue : BindingBase
    {
        #region Constructor

        /// <summary>
        /// Fields are set directly so that construction does not trigger an update of the native
        /// values.
        /// </summary>
        public TestValue(OptionViewModel optionViewModel, float initValue, string name, float minValue, float maxValue,
            bool logicInteger)
        {
            this.value = initValue;
            this.Name = name;
            this.minValue = minValue;
            this.maxValue = maxValue;
            LogicInteger = logicInteger;
            OptionViewModel = optionViewModel;
        }

        #endregion Constructor

        #region Properties

        public  bool LogicInteger { get; }
        public  string Name { get; }
        public OptionViewModel OptionViewModel { get; }

        private float value;

        /// <summary>
        /// The owner's update runs before the notifications. ValueAsInt is notified too because it
        /// is derived from the same field.
        /// </summary>
        public float Value
        {
            get => value;
            set
            {
                if (!Value.Equals(value))
                {
                    this.value = value;
                    this.OptionViewModel.UpdateTestValues();
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => ValueAsInt);
                }
            }
        }

        /// <summary>
        /// The cast truncates toward zero: 2.7 shows as 2 and -2.7 as -2. Setting it widens the int
        /// to float and goes through Value, so the same update path runs.
        /// </summary>
        public int ValueAsInt
        {
            get => (int)this.value;
            set
            {
                this.Value = value;
            }
        }

        private float minValue;

        public float MinValue
        {
            get => this.minValue;
            set
            {
                if (!MinValue.Equals(value))
                {
                    this.minValue = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        private float maxValue;

        public float MaxValue
        {
            get => maxValue;
            set
            {
                if (!MaxValue.Equals(value))
                {
                    maxValue = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion Properties
    }
}
