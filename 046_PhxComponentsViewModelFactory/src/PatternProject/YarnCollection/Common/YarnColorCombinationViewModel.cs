/*
 * Keeps a yarn color combination's data object and a list of per-color view models in step, and
 * turns data events into binding notifications. The constructor subscribes to the data's Changed
 * and ColorsCollectionChanged events, builds one YarnColorParameterViewModel per existing color,
 * numbers them and wraps the list read-only. Later additions and removals arrive through
 * OnColorCollectionChanged, which renumbers the list after each event. Changes of a child color
 * flow up through YarnColorChanged to the parent collection view model, while changes of the
 * combination itself are re-raised as PropertyChanged and through a weak Changed event. Cleanup
 * detaches the handlers this object and its children registered.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using UI.BasicControls.BaseClasses;
    using Infrastructure;
    using Data;
    using Data.PatternData.Yarn.Common;
    using Data.PatternData.Yarn.Elements;

    /// <summary>
    /// View model for a yarn color combination.
    /// </summary>
    public class YarnColorCombinationViewModel : BindingBase, ICleanup, IYarnColorCombinationViewModel
    {
        /// <summary>
        /// Backing field for ShowInPreview; the public setter writes it and calls the parent, while
        /// SetShowInPreview writes it without calling the parent.
        /// </summary>
        private bool showInPreview;
        private bool isUsed;
        private bool isReferenced;
        #region fields

        /// <summary>
        /// Holds the handlers of the public Changed event, so add and remove go through this weak
        /// event instead of a plain delegate field.
        /// </summary>
        private readonly UiWeakEvent changedUiWeakEvent = new();

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="YarnColorCombinationViewModel"/> class.
        /// </summary>
        /// <param name="parentElement"> The parent yarn color collection. </param>
        /// <param name="yarnColorCombinationData"> The yarn color combination data. </param>
        public YarnColorCombinationViewModel(YarnColorCollectionViewModel parentElement,
            IYarnColorCombinationData yarnColorCombinationData)
        {
            ParentViewModel = parentElement;
            this.YarnColorCombinationData = yarnColorCombinationData;
            // The data keeps a reference to this view model through these handlers until Cleanup
            // removes them.
            YarnColorCombinationData.Changed += OnYarnColorCombinationChanged;

            YarnColorCombinationData.ColorsCollectionChanged += OnColorCollectionChanged;

            YarnColorItems = new ObservableCollection<IYarnColorParameterViewModel>();
            // Items are built in the data's color order, so after UpdateYarnColorIndex an item's
            // Index equals the position of its color at construction time.
            foreach (IYarnColorData yarnColorData in YarnColorCombinationData.Colors)
            {
                YarnColorItems.Add(new YarnColorParameterViewModel(this, yarnColorData));
            }

            // update YarnColorIndex for YarnColorItems
            UpdateYarnColorIndex();

            // The read-only wrapper shows later Add and Remove calls on YarnColorItems, since it
            // wraps that same list.
            YarnColorCollection = new ReadOnlyObservableCollection<IYarnColorParameterViewModel>(YarnColorItems);
        }

        #endregion

        #region IYarnColorCombinationViewModel implementation

        /// <summary>
        /// Gets the thumbnail 
        /// </summary>
        public BitmapSource? Preview => ParentViewModel.ParentViewModel.LargeThumbnailGenerator.CreateBitmapSource(ParentViewModel.ParentViewModel.YarnDataBaseElement, Index);

        /// <summary>
        /// Gets a value indicating whether the combination is to be shown in the preview.
        /// (toggle button state)
        /// </summary>
        public bool ShowInPreview
        {
            get => showInPreview;
            // There is no equality check, so every assignment, even of the current value, calls
            // ParentViewModel.UpdateShowInPreview and raises PropertyChanged.
            set
            {
                showInPreview = value;
                ParentViewModel.UpdateShowInPreview(this, value);
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Adds a color to the collection
        /// </summary>
        /// <param name="color"></param>
        public void AddColor(Color color)
        {
            // The new color starts from InitDefaults and then gets the given color as both ambient
            // and diffuse color; the specular color and the Ka, Kd, Ks and M values keep their
            // defaults.
            IYarnColorData newYarnParameterWithColor = YarnColorCombinationData.CreateNewYarnColorData();
            newYarnParameterWithColor.InitDefaults();
            newYarnParameterWithColor.AmbientColor = new DataColor(color);
            newYarnParameterWithColor.DiffuseColor = new DataColor(color);
            // No transaction is opened and nothing is added to YarnColorItems here; a view model
            // for the new color is created only when the data raises ColorsCollectionChanged with
            // Added.
            YarnColorCombinationData.AddYarnColorData(newYarnParameterWithColor);
        }

        /// <summary>
        /// Occurs, when changes to the YarnColorCombination occur.
        /// </summary>
        public event EventHandler<EventArgs<YarnColorCombinationDataProperties>> Changed
        {
            add => changedUiWeakEvent.Add(value);
            remove => changedUiWeakEvent.Remove(value);
        }

        #endregion

        #region properties

        /// <summary>
        /// A read-only collection of <see cref="IYarnColorParameterViewModel"/>
        /// </summary>
        public ReadOnlyObservableCollection<IYarnColorParameterViewModel> YarnColorCollection { get; }

        /// <summary>
        /// A collection of <see cref="IYarnColorParameterViewModel"/>
        /// </summary>
        public ObservableCollection<IYarnColorParameterViewModel> YarnColorItems { get; }

        public string Name
        {
            get
            {
                // The TryParse result is ignored: when the stored name is not a GUID, guid stays
                // Guid.Empty and that value is still passed to the translation lookup.
                Guid.TryParse(YarnColorCombinationData.Name, out var guid);

                string translation = Phx.Translation.TranslationManager.GetTextByYDB(guid);

                // A non-empty translation wins; when the lookup yields an empty string, the stored
                // name is returned unchanged.
                if (translation != string.Empty)
                {
                    return translation;
                }
                return YarnColorCombinationData.Name;
            }
            set
            {
                // The comparison is against the displayed Name, which may be a translation, so
                // assigning the translated text writes nothing; any other value replaces the
                // stored name inside a YarnColorCollection transaction.
                if (Name != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.YarnColorCollection,
                        () => YarnColorCombinationData.Name = value);
                }
            }
        }

        public string Comment
        {
            get => YarnColorCombinationData.Comment;
            set
            {
                // Writes only on a real change, inside a transaction with the same
                // YarnColorCollection id as Name.
                if (Comment != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.YarnColorCollection,
                        () => YarnColorCombinationData.Comment = value);
                }
            }
        }

        /// <summary>
        /// Gets the yarn color combination data.
        /// </summary>
        public IYarnColorCombinationData YarnColorCombinationData { get; }

        /// <summary>
        /// Gets the <see cref="YarnColorCollectionViewModel"/>
        /// </summary>
        public YarnColorCollectionViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the <see cref="YarnColorCollectionViewModel"/>
        /// </summary>
        public IYarnColorCollectionViewModel YarnColorCollectionViewModel => ParentViewModel;

        /// <summary>
        /// Gets the index with hash tag. E.g. #1
        /// </summary>
        public string IndexWithHashTag => $"#{SortIndex + 1}";
        #endregion

        #region ICleanup implementation

        /// <summary>
        /// Comes from the data and is the value Preview passes to the thumbnail generator; it is
        /// separate from SortIndex, which drives IndexWithHashTag (SortIndex 0 shows as "#1").
        /// </summary>
        public int Index => YarnColorCombinationData.Index;

        /// <inheritdoc/>
        public void Cleanup()
        {
            // OfType skips any item that is not the concrete YarnColorParameterViewModel.
            foreach (YarnColorParameterViewModel yarnColorParameterViewModel in YarnColorItems.OfType<YarnColorParameterViewModel>())
            {
                yarnColorParameterViewModel.Cleanup();
            }

            // Both subscriptions from the constructor are removed here; YarnColorItems itself is
            // left as it is.
            YarnColorCombinationData.Changed -= OnYarnColorCombinationChanged;
            YarnColorCombinationData.ColorsCollectionChanged -= OnColorCollectionChanged;
        }

        #endregion

        #region methods

        /// <summary>
        /// An Added color is appended to the end of YarnColorItems whatever its position in the
        /// data. A Removed color is matched by reference, so only the view model wrapping that
        /// exact data object is removed, even when another color holds equal values.
        /// </summary>
        private void OnColorCollectionChanged(object? sender, EventArgs<YarnColorCombinationDataColorsCollectionChangeType, IYarnColorData> e)
        {
            switch (e.FirstArgument)
            {
                case YarnColorCombinationDataColorsCollectionChangeType.Added:
                    YarnColorItems.Add(new YarnColorParameterViewModel(this, e.SecondArgument));
                    break;
                case YarnColorCombinationDataColorsCollectionChangeType.Removed:
                    var itemToRemove = YarnColorItems.FirstOrDefault(itm =>
                            ReferenceEquals(itm.YarnColorParameter, e.SecondArgument));
                    // When no item wraps the removed data, nothing is removed, but the list is
                    // still renumbered below.
                    if (itemToRemove != null)
                    {
                        // The removed item is cleaned up so its data object no longer calls back
                        // into it.
                        YarnColorItems.Remove(itemToRemove);
                        ((YarnColorParameterViewModel)itemToRemove).Cleanup();
                    }
                    break;
            }
            // Runs for every change type; for example, removing the middle one of three items
            // leaves two, renumbered 0 and 1.
            UpdateYarnColorIndex();
        }

        /// <summary>
        /// Updates YarnColorIndex of all <see cref="IYarnColorParameterViewModel"/>. This must be set if YarnColorItems were changed.
        /// </summary>
        private void UpdateYarnColorIndex()
        {
            // The cast requires each item to be a YarnColorParameterViewModel; any other
            // IYarnColorParameterViewModel in the list would throw InvalidCastException here.
            for (int i = 0; i < YarnColorItems.Count; ++i)
            {
                ((YarnColorParameterViewModel)YarnColorItems[i]).Index = i;
            }
        }

        /// <summary>
        /// Maps each data property to the view property bound to it; a SortIndex change also raises
        /// IndexWithHashTag, because that text is computed from SortIndex.
        /// </summary>
        private void OnYarnColorCombinationChanged(object? sender, EventArgs<YarnColorCombinationDataProperties> e)
        {
            switch (e.Argument)
            {
                case YarnColorCombinationDataProperties.Index:
                    OnPropertyChanged(() => Index);
                    break;
                case YarnColorCombinationDataProperties.Name:
                    OnPropertyChanged(() => Name);
                    break;
                case YarnColorCombinationDataProperties.Comment:
                    OnPropertyChanged(() => Comment);
                    break;
                case YarnColorCombinationDataProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    OnPropertyChanged(() => IndexWithHashTag);
                    break;
            }

            // Every argument, whether or not it matched a case above, is forwarded to Changed
            // subscribers with this view model as sender.
            changedUiWeakEvent.FireEvent(this, new EventArgs<YarnColorCombinationDataProperties>(e.Argument));
        }

        /// <summary>
        /// Sets the state and raises PropertyChanged, but unlike the ShowInPreview setter it does
        /// not call ParentViewModel.UpdateShowInPreview.
        /// </summary>
        internal void SetShowInPreview(bool value)
        {
            showInPreview = value;
            OnPropertyChanged(() => ShowInPreview);
        }

        /// <summary>
        /// Both arguments are ignored: a change to any property of any child color is reported to
        /// the parent collection as a change of this whole combination.
        /// </summary>
        internal void YarnColorChanged(YarnColorParameterViewModel yarnColorParameterViewModel,
            YarnColorDataProperties eArgument)
        {
            ParentViewModel.YarnColorCombinationChanged(this);
        }
        #endregion

        #region IRepository;
        public bool IsUsed
        {
            get => isUsed;

            set
            {
                // PropertyChanged fires only when the flag actually changes.
                if (IsUsed!=value)
                {
                    isUsed = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        internal void UpdateUsedFlag(bool used)
        {
            IsUsed = used;
        }

        internal void UpdateReferencedFlag(bool referenced)
        {
            IsReferenced = referenced;
        }

        /// <summary>
        /// Unlike IsUsed, this setter has no equality check, so each assignment raises
        /// PropertyChanged.
        /// </summary>
        public bool IsReferenced 
        { 
            get => isReferenced; 
            set
            {
                isReferenced = value;
                OnAutoPropertyChanged();
            } 
        }

        /// <inheritdoc />
        public int SortIndex
        {
            get => YarnColorCombinationData.SortIndex;
            // The value goes straight to the data without a transaction, and the setter raises no
            // PropertyChanged itself; bindings for SortIndex and IndexWithHashTag update when the
            // data raises Changed.
            set
            {
                if (YarnColorCombinationData.SortIndex != value)
                {
                    YarnColorCombinationData.SortIndex = value;
                }
            }
        }
        #endregion
    }
}
