/*
 * Wraps one yarn color data object for binding, exposing three colors and the Ka, Kd, Ks and M
 * values. Each setter compares the new value with the current one, opens a YarnColorCollection
 * transaction and hands the write to the collection view model two levels up through UpdateYarn.
 * When the data raises Changed, the matching PropertyChanged is raised, the weak Changed event
 * fires and the parent combination is told through YarnColorChanged. The parent sets Index and
 * calls Cleanup when it removes the item.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common
{
    using System.Linq.Expressions;
    using System.Windows.Media;
    using UI.BasicControls.BaseClasses;
    using Infrastructure;
    using Data;
    using Data.PatternData.Yarn.Common;

    /// <summary>
    /// View model for a single yarn color of a yarn color combination.
    /// </summary>
    public class YarnColorParameterViewModel : BindingBase, ICleanup, IYarnColorParameterViewModel
    {
        /// <summary>
        /// Position of this color in the parent's YarnColorItems; only code in this assembly writes
        /// it, through the internal setter, and the parent does so after each change to that list.
        /// </summary>
        private int index;
        #region fields

        private readonly UiWeakEvent    changedUiWeakEvent = new();

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="YarnColorParameterViewModel"/> class.
        /// </summary>
        /// <param name="yarnColorCombinationViewModel">The parent.</param>
        /// <param name="yarnColorParameter">The data.</param>
        public YarnColorParameterViewModel(YarnColorCombinationViewModel yarnColorCombinationViewModel,
            IYarnColorData yarnColorParameter)
        {
            ParentViewModel = yarnColorCombinationViewModel;
            YarnColorParameter = yarnColorParameter;
            // The data keeps a reference to this object through this handler until Cleanup removes
            // it.
            YarnColorParameter.Changed += OnYarnColorParameterChanged;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the parent
        /// </summary>
        public YarnColorCombinationViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the data
        /// </summary>
        public IYarnColorData YarnColorParameter { get; }

        #endregion

        #region ICleanup implementation

        /// <inheritdoc/>
        public void Cleanup()
        {
            YarnColorParameter.Changed -= OnYarnColorParameterChanged;
        }

        #endregion

        #region IYarnColorParameterViewModel implementation

        public int Index
        {
            get => index;
            internal set
            {
                // Raises PropertyChanged only when the position really changes; for example,
                // removing the last of three items leaves the other two indexes unchanged, so
                // nothing is raised for them.
                if (Index != value)
                {
                    index = value;
                    OnAutoPropertyChanged();
                }
                
            }
        }

        public Color AmbientColor
        {
            // The getter and the comparison use the plain Color inside the DataColor; a write
            // stores a new DataColor built from the value.
            get => YarnColorParameter.AmbientColor.Color;
            set
            {
                if (AmbientColor != value)
                {
                    // The assignment is wrapped twice: in a YarnColorCollection transaction, and
                    // in UpdateYarn, which passes it on to the collection view model.
                    TransactionManagerHelper.UseTransaction(TransactionId.YarnColorCollection, () =>
                    {
                        UpdateYarn(() => YarnColorParameter.AmbientColor = new DataColor(value));
                    });
                }
            }
        }

        public Color DiffuseColor
        {
            get => YarnColorParameter.DiffuseColor.Color;
            set
            {
                if (DiffuseColor != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.YarnColorCollection, () =>
                    {
                        UpdateYarn(() => YarnColorParameter.DiffuseColor = new DataColor(value));
                    });
                }
            }
        }

        public Color SpecularColor
        {
            get => YarnColorParameter.SpecularColor.Color;
            set
            {
                if (SpecularColor != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.YarnColorCollection, () =>
                    {
                        UpdateYarn(() => YarnColorParameter.SpecularColor = new DataColor(value));
                    });
                }
            }
        }

        public float Ka
        {
            get => YarnColorParameter.Ka;
            set
            {
                // float.Equals treats NaN as equal to NaN, unlike ==, so assigning NaN over a
                // stored NaN writes nothing.
                if (!Ka.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.YarnColorCollection, () =>
                    {
                        UpdateYarn(() => YarnColorParameter.Ka = value);
                    });
                }
            }
        }

        public float Kd
        {
            get => YarnColorParameter.Kd;
            set
            {
                if (!Kd.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.YarnColorCollection, () =>
                    {
                        UpdateYarn(() => YarnColorParameter.Kd = value);
                    });
                }
            }
        }

        public float Ks
        {
            get => YarnColorParameter.Ks;
            set
            {
                if (!Ks.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.YarnColorCollection, () =>
                    {
                        UpdateYarn(() => YarnColorParameter.Ks = value);
                    });
                }
            }
        }

        public int M
        {
            get => YarnColorParameter.M;
            set
            {
                // M is an int, so Equals here is a plain value comparison.
                if (!M.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.YarnColorCollection, () =>
                    {
                        UpdateYarn(() => YarnColorParameter.M = value);
                    });
                }
            }
        }

        /// <summary>
        /// Occurs, when changes to the YarnColorParameter occur.
        /// </summary>
        public event EventHandler<EventArgs<YarnColorDataProperties>> Changed
        {
            add => changedUiWeakEvent.Add(value);
            remove => changedUiWeakEvent.Remove(value);
        }

        #endregion

        #region methods

        /// <summary>
        /// ParentViewModel.ParentViewModel is the YarnColorCollectionViewModel; the write reaches
        /// the data only through that view model's UpdateYarn.
        /// </summary>
        private void UpdateYarn(Action action)
        {
            ParentViewModel.ParentViewModel.UpdateYarn(action);
        }
        /// <summary>
        /// Order matters here: bindings are refreshed first, then Changed subscribers are called,
        /// then the parent combination is told, and it reports the change on to the collection.
        /// Every argument reaches the last two steps, including one that matches no case below.
        /// </summary>
        private void OnYarnColorParameterChanged(object? sender, EventArgs<YarnColorDataProperties> e)
        {
            switch (e.Argument)
            {
                case YarnColorDataProperties.AmbientColor:
                    OnPropertyChanged(() => AmbientColor);
                    break;
                case YarnColorDataProperties.DiffuseColor:
                    OnPropertyChanged(() => DiffuseColor);
                    break;
                case YarnColorDataProperties.SpecularColor:
                    OnPropertyChanged(() => SpecularColor);
                    break;
                case YarnColorDataProperties.Ka:
                    OnPropertyChanged(() => Ka);
                    break;
                case YarnColorDataProperties.Kd:
                    OnPropertyChanged(() => Kd);
                    break;
                case YarnColorDataProperties.Ks:
                    OnPropertyChanged(() => Ks);
                    break;
                case YarnColorDataProperties.M:
                    OnPropertyChanged(() => M);
                    break;
            }

            changedUiWeakEvent.FireEvent(this, new EventArgs<YarnColorDataProperties>(e.Argument));
            ParentViewModel.YarnColorChanged(this, e.Argument);
        }
        #endregion
    }
}
