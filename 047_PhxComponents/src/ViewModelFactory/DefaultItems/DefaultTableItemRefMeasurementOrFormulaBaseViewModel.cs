using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.ViewModelFactory.DefaultItems
{
    /// <summary>
    /// Base class for an instance of <see cref="ITableItemRefMeasurementOrFormulaBase" />.
    /// </summary>
    public class DefaultTableItemRefMeasurementOrFormulaBaseViewModel : DefaultTableItemRefBaseViewModel<ITableItemRefMeasurementOrFormulaBase>, ITableItemRefMeasurementOrFormulaBaseViewModel
    {
        #region properties
        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public ISizeSpecificMeasurementOrFormulaViewModel CurrentSizeSpecificMeasurementOrFormula
        {
            // Null until assigned. All auto-properties in this class raise no change notification.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public string DescriptionWithoutTranslation
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public string DisplayIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public int Index
        {
            // Defaults to 0. It is not kept in step with DisplayIndex, which is a separate string.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public bool IsFormula
        {
            // IsFormula and IsMeasurement are independent flags. Nothing here keeps them mutually
            // exclusive, and both start as false.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public bool IsMeasurement
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public DataColor ItemColor
        {
            // Defaults to the struct's default value.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IShapeCollectionViewModel ShapeCollectionViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public Guid ShapeTypeControlId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public ReadOnlyObservableCollection<ISizeSpecificMeasurementOrFormulaViewModel> SizeSpecificMeasurementOrFormulaCollection
        {
            // Null until assigned, so bindings get no items rather than an empty list.
            get;
            set;
        }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public IEnumerable<ISizeSpecificMeasurementOrFormulaData> SizeSpecificMeasurementOrFormulaDataCollection
        {
            // Held separately from SizeSpecificMeasurementOrFormulaCollection. Assigning one does
            // not update the other.
            get;
            set;
        }
        #endregion

        #region methods
        /// <summary>
        /// Adds <see cref="ISizeSpecificMeasurementOrFormulaData" />.
        /// </summary>
        /// <param name="value">Instance of <see cref="ISizeSpecificMeasurementOrFormulaData" /> which should be added.</param>
        public void AddSizeSpecificMeasurementOrFormulaData(ISizeSpecificMeasurementOrFormulaData value)
        {
        }

        /// <summary>
        /// Clears <see cref="ISizeSpecificMeasurementOrFormulaData" />.
        /// </summary>
        public void ClearAllSizeSpecificMeasurementOrFormulaData()
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="ISizeSpecificMeasurementOrFormulaData" />.
        /// </summary>
        /// <returns>Instance of <see cref="ISizeSpecificMeasurementOrFormulaData" />.</returns>
        public ISizeSpecificMeasurementOrFormulaData CreateSizeSpecificMeasurementOrFormulaData()
        {
            // Always null, so callers must handle a missing created item.
            return null;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public Validator MeasurementOrFormulaDescriptionValidation { get; set; }

        /// <summary>
        /// Removes <see cref="ISizeSpecificMeasurementOrFormulaData" />.
        /// </summary>
        /// <param name="value">Instance of <see cref="ISizeSpecificMeasurementOrFormulaData" /> which should be removed.</param>
        /// <returns>If <see cref="ISizeSpecificMeasurementOrFormulaData" /> is removed then true else false.</returns>
        public bool RemoveSizeSpecificMeasurementOrFormulaData(ISizeSpecificMeasurementOrFormulaData value)
        {
            // Always false, even for a value that was previously passed to the add method.
            return false;
        }
        #endregion
    }
}
