/*
 * Wraps one stitch length table item for binding, together with a nullable Key16 value and two
 * flags marking the default and empty entries. Only TableItemStitchLengthViewModel raises a change
 * notification, through OnAutoPropertyChanged. Value, IsDefaultValue and IsEmptyValue are plain
 * auto properties that announce nothing when they change.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
{
    public class StitchLengthItemWrapperViewModel : BindingBase
    {
        #region fields

        ITableItemStitchLengthViewModel tableItemStitchLengthViewModel;

        #endregion fields

        #region properties

        public bool IsDefaultValue
        {
            get; set;
        }

        public bool IsEmptyValue
        {
            get; set;
        }

        public ITableItemStitchLengthViewModel TableItemStitchLengthViewModel
        {
            get => tableItemStitchLengthViewModel;
            set
            {
                // Uses the != operator on the interface type. Assigning the same item again raises
                // no notification.
                if (TableItemStitchLengthViewModel != value)
                {
                    tableItemStitchLengthViewModel = value;
                    OnAutoPropertyChanged(nameof(TableItemStitchLengthViewModel));
                }
            }
        }

        public Key16? Value
        {
            get; set;
        }

        #endregion properties

        #region constructors and destructors

        public StitchLengthItemWrapperViewModel(ITableItemStitchLengthViewModel tableItemStitchLengthViewModel)
        {
            // Goes through the setter, so a non-null argument raises one notification during
            // construction, before any listener can be attached.
            TableItemStitchLengthViewModel = tableItemStitchLengthViewModel;
        }

        #endregion constructors and destructors
    }
}
