using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Xml.Linq;
using System.Globalization;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.StitchDensitySelector
{
    /// <summary>
    /// Class which represents the view model for a stitch density selector on Ui.
    /// </summary>
    public class StitchDensitySelectorViewModel : BindingBase, ICleanup
    {
        #region Events

        /// <summary>
        /// Occurs when the stitch density changes.
        /// </summary>
        public event EventHandler<EventArgs> StitchDensityChanged
        {
            add
            {
                stitchDensityChangedEvent.Add(value);
            }
            remove
            {
                stitchDensityChangedEvent.Remove(value);
            }
        }

        #endregion Events

        #region Fields

        private readonly UiWeakEvent stitchDensityChangedEvent = new UiWeakEvent();

        private ITableItemStitchDensityViewModel currentTableItemStitchDensityViewModel;

        private string descriptionTranslationKey;

        private IGradingPropertiesData gradingPropertiesData;

        private string headerTranslationKey;

        private bool showHeader;

        private bool showStitchUnitLabel;

        private double stitchDensityHeight = 30;

        private Key16 stitchDensityPatternKey;

        private double stitchDensityWidth = 30;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StitchDensitySelectorViewModel"/> class.
        /// </summary>
        /// <param name="table">The Stitch Density table.</param>
        /// <param name="isEditingOfItemsPossible">If set to <c>true</c> is editing of items possible.</param>
        public StitchDensitySelectorViewModel(ITableStitchDensityViewModel table, bool isEditingOfItemsPossible = false)
        {
            // The list always starts with one wrapper over a null table item that marks the
            // "create new value" entry; it stays even when the table is null or empty.
            var wrappedItems = new ObservableCollection<StitchDensityItemWrapperViewModel>
            {
                new StitchDensityItemWrapperViewModel(null) { IsCreateNewValue = true, IsEmptyValue = true }
            };
            IsEditingOfItemsPossible = isEditingOfItemsPossible;

            StitchDensityTableViewModel = table;
            if (StitchDensityTableViewModel != null)
            {
                // Subscriptions made here are only removed in Cleanup, so Cleanup must run before
                // the table outlives this view model.
                StitchDensityTableViewModel.ItemChanged += OnStitchDensityTableViewModelItemChanged;
                StitchDensityTableViewModel.Items.AddCollectionChanged(OnTableItemsChanged);
                foreach (var item in table.Items)
                {
                    wrappedItems.Add(new StitchDensityItemWrapperViewModel(item));
                }
            }

            // The combo box list is a copy of wrappedItems, so later changes go through
            // StitchDensityItemWrapperViewModels, not wrappedItems.
            StitchDensityItemWrapperViewModels = new ObservableCollection<StitchDensityItemWrapperViewModel>(wrappedItems);

            // Skips the leading "create new" wrapper; with an empty table the key falls back to
            // Key16.Empty and no table item is selected.
            var firstTableItemWithValue = wrappedItems.FirstOrDefault(a => a.TableItemStitchDensityViewModel != null);
            // Setting the key here also sets CurrentTableItemStitchDensityViewModel, which must
            // happen after StitchDensityItemWrapperViewModels is assigned because the key setter
            // searches that list.
            StitchDensityPatternKey = firstTableItemWithValue?.Value ?? Key16.Empty;
            // Built last, after the initial selection, so the view sorts the final wrapper list
            // with StitchDensityCustomSorter.
            StitchDensityItems = new ListCollectionView(StitchDensityItemWrapperViewModels) { CustomSort = new StitchDensityCustomSorter() };
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the current table item stitch density view model.
        /// </summary>
        /// <value>
        /// The current table item stitch density.
        /// </value>
        public ITableItemStitchDensityViewModel CurrentTableItemStitchDensityViewModel
        {
            get
            {
                return currentTableItemStitchDensityViewModel;
            }

            set
            {
                // Setting null keeps the previous StitchDensityPatternKey, so width and height
                // fall back to the locally entered values while the key still names the old item.
                if (currentTableItemStitchDensityViewModel != value)
                {
                    if (value != null)
                    {
                        StitchDensityPatternKey = value.Key;
                    }

                    currentTableItemStitchDensityViewModel = value;

                    // Width, height and editability are all derived from the current item, so they
                    // are raised together whenever it changes.
                    OnPropertyChanged(() => StitchDensityHeight);
                    OnPropertyChanged(() => StitchDensityWidth);
                    OnPropertyChanged(() => IsStitchDensityEditable);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description => TranslationManager.Translation[DescriptionTranslationKey ?? string.Empty].ToString();

        /// <summary>
        /// Gets or sets the description translation key.
        /// </summary>
        /// <value>
        /// The description translation key.
        /// </value>
        public string DescriptionTranslationKey
        {
            get
            {
                return descriptionTranslationKey;
            }

            set
            {
                descriptionTranslationKey = value;
                OnAutoPropertyChanged();
                OnPropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Gets or sets the grading properties data.
        /// </summary>
        /// <value>
        /// The grading properties data.
        /// </value>
        public IGradingPropertiesData GradingPropertiesData
        {
            get => gradingPropertiesData;

            set
            {
                if (gradingPropertiesData != value)
                {
                    if (gradingPropertiesData != null)
                    {
                        gradingPropertiesData.Changed -= GradingPropertiesData_Changed;
                    }

                    gradingPropertiesData = value;

                    if (gradingPropertiesData != null)
                    {
                        gradingPropertiesData.Changed += GradingPropertiesData_Changed;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the header.
        /// </summary>
        /// <value>
        /// The header.
        /// </value>
        public string Header
        {
            get
            {
                if (GradingPropertiesData == null)
                {
                    return string.Empty;
                }
                // A null key is looked up as the empty string.
                var sb = new StringBuilder(TranslationManager.Translation[HeaderTranslationKey ?? string.Empty].ToString());

                sb.Append(" [");
                // Any unit other than Cm is shown in inches.
                if (GradingPropertiesData.UserInputUnit == ShapeInputUnit.cm)
                {
                    // StitchDensityTo is treated as centimetres; for example 10.04 shows as "10".
                    sb.Append(Math.Round(GradingPropertiesData.StitchDensityTo, 1) + " ");
                    sb.Append(TranslationManager.Translation["OptionsDlgGradingControl_RadioButton_Cm"] + "]");
                }
                else
                {
                    // Converts centimetres to inches: 10 cm / 2.54 = 3.937..., shown as "3.94".
                    sb.Append(Math.Round(GradingPropertiesData.StitchDensityTo / 2.54, 2) + " ");
                    sb.Append(TranslationManager.Translation["OptionsDlgGradingControl_RadioButton_Inch"] + "]");
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the header translation key.
        /// </summary>
        /// <value>
        /// The header translation key.
        /// </value>
        public string HeaderTranslationKey
        {
            get
            {
                return headerTranslationKey;
            }

            set
            {
                headerTranslationKey = value;
                OnAutoPropertyChanged();
                OnPropertyChanged(() => Header);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is hand knitting mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is hand knitting mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsHandKnittingMode => GradingPropertiesData != null && GradingPropertiesData.IsHandKnittingMethod;

        /// <summary>
        /// Gets a value indicating whether this instance is stitch density editable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is stitch density editable; otherwise, <c>false</c>.
        /// </value>
        public bool IsStitchDensityEditable => (CurrentTableItemStitchDensityViewModel == null) || IsEditingOfItemsPossible;

        public bool IsEditingOfItemsPossible { get; }

        /// <summary>
        /// Gets or sets a value indicating whether to show the header or not.
        /// </summary>
        /// <value>True to show the header, false to hide it.</value>
        public bool ShowHeader
        {
            get
            {
                return showHeader;
            }

            set
            {
                if (ShowHeader != value)
                {
                    showHeader = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the stitch unit label or not.
        /// </summary>
        /// <value>
        /// <c>True</c> to show the stitch unit label, <c>False</c> to hide it.
        /// </value>
        public bool ShowStitchUnitLabel
        {
            get
            {
                return showStitchUnitLabel;
            }

            set
            {
                if (showStitchUnitLabel != value)
                {
                    showStitchUnitLabel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ListCollectionView StitchDensityItems { get; }

        /// <summary>
        /// Gets or sets the Items of the combo box.
        /// </summary>
        /// <value>
        /// The stitch density item view models.
        /// </value>
        /// <seealso cref="Phx.Components.UI.VmControls.Common.StitchDensitySelector.StitchDensityItemWrapperViewModel" />
        public Collection<StitchDensityItemWrapperViewModel> StitchDensityItemWrapperViewModels { get; set; }

        /// <summary>
        /// Gets or sets the height of the stitch density.
        /// </summary>
        /// <value>
        /// The height of the stitch density.
        /// </value>
        public double StitchDensityHeight
        {
            get
            {
                // A selected table item always wins over the locally stored value, so the local
                // value is only used for the "create new" entry.
                return CurrentTableItemStitchDensityViewModel?.Rows ?? stitchDensityHeight;
            }

            set
            {
                // A write that leaves the value unchanged raises no notifications.
                if (Math.Abs(StitchDensityHeight - value) > double.Epsilon)
                {
                    if (CurrentTableItemStitchDensityViewModel == null)
                    {
                        stitchDensityHeight = value;
                    }
                    else
                    {
                        // Writes through to the shared table item, so only this path fires
                        // StitchDensityChanged; local edits do not.
                        CurrentTableItemStitchDensityViewModel.Rows = value;
                        OnStitchDensityChanged();
                    }

                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => StitchDensityHeightKnittingMode);
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of the stitch density knitting mode.
        /// </summary>
        /// <value>
        /// The height of the stitch density knitting mode.
        /// </value>
        public double StitchDensityHeightKnittingMode
        {
            get
            {
                // Knitting mode shows half of the effective height, e.g. 30 is shown as 15; a
                // selected table item's Rows is used when one is selected.
                return StitchDensityHeight / 2;
            }

            set
            {
                // Stored doubled, so entering 15 stores 30 for the height.
                double realHeight = value * 2;

                // Compares with StitchDensityHeight, which returns the table item's Rows when one
                // is selected, and writes through it so the same target is updated.
                if (Math.Abs(StitchDensityHeight - realHeight) > double.Epsilon)
                {
                    StitchDensityHeight = realHeight;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the stitch density pattern key.
        /// </summary>
        /// <value>
        /// The stitch density pattern key.
        /// </value>
        public Key16 StitchDensityPatternKey
        {
            get
            {
                return stitchDensityPatternKey;
            }

            set
            {
                // Keys are compared by their Key value only, so a key with an equal Key but
                // another instance is ignored.
                if (stitchDensityPatternKey.Key != value.Key)
                {
                    stitchDensityPatternKey = value;
                    // No match, or a null wrapper list, selects no table item, and width and
                    // height then use the local values.
                    CurrentTableItemStitchDensityViewModel = StitchDensityItemWrapperViewModels?.FirstOrDefault(a => a.Value.Key == stitchDensityPatternKey.Key)?.TableItemStitchDensityViewModel;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the stitch density table.
        /// </summary>
        /// <value>
        /// The stitch density table.
        /// </value>
        public ITableStitchDensityViewModel StitchDensityTableViewModel { get; set; }

        /// <summary>
        /// Gets or sets the width of the stitch density.
        /// </summary>
        /// <value>
        /// The width of the stitch density.
        /// </value>
        public double StitchDensityWidth
        {
            get
            {
                return CurrentTableItemStitchDensityViewModel?.Needles ?? stitchDensityWidth;
            }

            set
            {
                if (Math.Abs(StitchDensityWidth - value) > double.Epsilon)
                {
                    if (CurrentTableItemStitchDensityViewModel == null)
                    {
                        stitchDensityWidth = value;
                    }
                    else
                    {
                        CurrentTableItemStitchDensityViewModel.Needles = value;
                        OnStitchDensityChanged();
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Performs the cleanup action.
        /// </summary>
        public void Cleanup()
        {
            // Removes the handlers added in the GradingPropertiesData setter and the constructor
            // so this view model no longer receives their events.
            if (gradingPropertiesData != null)
            {
                gradingPropertiesData.Changed -= GradingPropertiesData_Changed;
            }

            if (StitchDensityTableViewModel != null)
            {
                StitchDensityTableViewModel.ItemChanged -= OnStitchDensityTableViewModelItemChanged;
                StitchDensityTableViewModel.Items.RemoveCollectionChanged(OnTableItemsChanged);
            }

            foreach (var item in StitchDensityItemWrapperViewModels)
            {
                item.Cleanup();
            }
        }

        /// <summary>
        /// Loads the view model from the XML data.
        /// </summary>
        /// <param name="fromElement">The <see cref="XElement"/> to load the data from.</param>
        public void Load(XElement fromElement)
        {
            // Throws when the Width or Height attribute is missing or not a number in invariant
            // format. Width is set before Height; with a table item selected both values are
            // written into that item.
            StitchDensityWidth = Convert.ToDouble(fromElement.Attribute("Width").Value, NumberFormatInfo.InvariantInfo);
            StitchDensityHeight = Convert.ToDouble(fromElement.Attribute("Height").Value, NumberFormatInfo.InvariantInfo);
            OnPropertyChanged(() => IsHandKnittingMode);
        }

        /// <summary>
        /// Called when the language has changed.
        /// </summary>
        public void OnLanguageChanged()
        {
            OnPropertyChanged(() => Description);
            OnPropertyChanged(() => IsHandKnittingMode);
            OnPropertyChanged(() => Header);
        }

        /// <summary>
        /// Saves the view model to the <see cref="XElement"/>.
        /// </summary>
        /// <param name="toElement">The <see cref="XElement"/> to save to.</param>
        public void Save(XElement toElement)
        {
            // Writes the effective values, i.e. the selected table item's values when one is
            // selected.
            toElement.SetAttributeValue("Width", StitchDensityWidth);
            toElement.SetAttributeValue("Height", StitchDensityHeight);
        }

        /// <summary>
        /// Updates the hand knitting mode.
        /// </summary>
        public void UpdateHandKnittingMode()
        {
            OnPropertyChanged(() => IsHandKnittingMode);
            OnPropertyChanged(() => StitchDensityHeight);
            OnPropertyChanged(() => StitchDensityHeightKnittingMode);
        }

        private void OnTableItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Only Add, Remove and Reset are mirrored; Replace and Move leave the wrapper list as
            // it is.
            if (notifyCollectionChangedEventArgs.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                if (notifyCollectionChangedEventArgs.NewItems != null)
                {
                    foreach (var item in notifyCollectionChangedEventArgs.NewItems)
                    {
                        if (item is ITableItemStitchDensityViewModel tableItemStitchDensityViewModel)
                        {
                            // New wrappers appear in the view sorted by the custom sorter, not in
                            // insertion order.
                            StitchDensityItemWrapperViewModels.Add(new StitchDensityItemWrapperViewModel(tableItemStitchDensityViewModel));
                        }
                    }
                }
            }
            else if (notifyCollectionChangedEventArgs.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                if (notifyCollectionChangedEventArgs.OldItems != null)
                {
                    foreach (var item in notifyCollectionChangedEventArgs.OldItems)
                    {
                        if (item is ITableItemStitchDensityViewModel tableItemStitchDensityViewModel)
                        {
                            // Matches by reference so that only the wrapper for this exact table
                            // item is removed.
                            var removeViewModel = StitchDensityItemWrapperViewModels.FirstOrDefault(x => ReferenceEquals(x.TableItemStitchDensityViewModel, tableItemStitchDensityViewModel));
                            if (removeViewModel != null)
                            {
                                // The removed wrapper is not cleaned up here.
                                StitchDensityItemWrapperViewModels.Remove(removeViewModel);
                            }
                        }
                    }
                }
            }
            else if (notifyCollectionChangedEventArgs.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                // Keeps the "create new" entry and rebuilds the table rows from the current items.
                foreach (var removeViewModel in StitchDensityItemWrapperViewModels.Where(x => x.TableItemStitchDensityViewModel != null).ToList())
                {
                    StitchDensityItemWrapperViewModels.Remove(removeViewModel);
                }

                foreach (var tableItemStitchDensityViewModel in StitchDensityTableViewModel.Items)
                {
                    StitchDensityItemWrapperViewModels.Add(new StitchDensityItemWrapperViewModel(tableItemStitchDensityViewModel));
                }
            }
        }

        private void GradingPropertiesData_Changed(object sender, EventArgs<GradingPropertiesDataProperties> e)
        {
            OnPropertyChanged(() => Header);
        }

        /// <summary>
        /// Called when the stitch density changes.
        /// </summary>
        private void OnStitchDensityChanged()
        {
            stitchDensityChangedEvent.FireEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// The selected item may have been edited elsewhere, so the effective width and height are
        /// raised again.
        /// </summary>
        private void OnStitchDensityTableViewModelItemChanged(object sender, EventArgs<ITableItemStitchDensityViewModel, TableItemRefStitchDensityProperties> e)
        {
            OnPropertyChanged(() => StitchDensityHeight);
            OnPropertyChanged(() => StitchDensityWidth);
        }

        #endregion Methods
    }
}
