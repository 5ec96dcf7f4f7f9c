namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    ///     The numeric static repository item.
    /// </summary>
    /// <typeparam name="TValue">Type of the value.</typeparam>
    public abstract class NumericStaticRepositoryItem<TValue> : StaticRepositoryItem<TValue>, INumericStaticRepositoryItem<TValue>
    {
        /// <summary>
        ///     The decimal places.
        /// </summary>
        private int decimalPlaces;

        /// <summary>
        ///     The maximum.
        /// </summary>
        private double maximum;

        /// <summary>
        ///     The minimum.
        /// </summary>
        private double minimum;

        /// <summary>
        ///     The numeric value.
        /// </summary>
        private double numericValue;

        #region INumericStaticRepositoryItem<TValue> Members

        /// <summary>
        ///     Gets or sets the decimal places.
        /// </summary>
        /// <value>The decimal places.</value>
        public int DecimalPlaces
        {
            get => decimalPlaces;

            set
            {
                // The numeric properties raise a change only when the value really differs.
                if (DecimalPlaces != value)
                {
                    decimalPlaces = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets or sets the maximum.
        /// </summary>
        /// <value>The maximum.</value>
        public double Maximum
        {
            get => maximum;
            set
            {
                // double.Equals treats NaN as equal to NaN, so setting NaN twice raises only one
                // notification, which != would not do.
                if (!Maximum.Equals(value))
                {
                    maximum = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets or sets the minimum.
        /// </summary>
        /// <value>The minimum.</value>
        public double Minimum
        {
            get => minimum;
            set
            {
                // The minimum is not checked against the maximum; callers must keep Minimum no
                // greater than Maximum.
                if (!Minimum.Equals(value))
                {
                    minimum = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets or sets the numeric value.
        /// </summary>
        /// <value>The numeric value.</value>
        public double NumericValue
        {
            get => numericValue;
            set
            {
                // NumericValue is not clamped to Minimum and Maximum, and DecimalPlaces does not
                // round it.
                if (!NumericValue.Equals(value))
                {
                    numericValue = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion
    }
}
