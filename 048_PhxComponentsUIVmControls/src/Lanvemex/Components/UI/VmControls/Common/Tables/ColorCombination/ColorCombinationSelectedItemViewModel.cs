/*
 * Keeps the list of per-entry view models for the currently selected color combination in step
 * with that combination. Setting CurrentItem2, through the constructor, Update2 or directly, moves
 * the change subscription to the new combination and rebuilds the list. Each later change event
 * from that combination triggers another rebuild. Rebuilding happens on the UI dispatcher and
 * replaces every entry with a new ColorCombinationSelectedContainerItemViewModel. Cleanup drops
 * the subscription and empties the list.
 */
using System;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.QueryExtensions;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Tables.Base;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef;

using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Threading;

using JetBrains.Annotations;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorCombination
{
    public class ColorCombinationSelectedItemViewModel : BindingBase, ICleanup
    {
        #region Initialize

        public ColorCombinationSelectedItemViewModel(
           [NotNull] IPatternProjectDataViewModel patternProjectDataViewModel,
           [NotNull] TableColorCombinationControlViewModel tableColorCombinationControlViewModel,
           [NotNull] ITableItemRefColorCombination tableItemColorCombination)
        {
            PatternProjectViewModel     = patternProjectDataViewModel;
            TableColorCombinationControlViewModel = tableColorCombinationControlViewModel;
            // The view wraps the observable list, so later Clear and Add calls reach the bound
            // control. The other properties are assigned first because the CurrentItem2 setter
            // rebuilds the list and passes them to each new entry.
            ColorCombinationColorCollectionView = new ListCollectionView(ColorCombinationItems);

            CurrentItem2 = tableItemColorCombination;
        }

        #endregion
        #region Public Properties

        [CanBeNull]
        public ITableItemRefColorCombination CurrentItem2
        {
            get => currentItem2;
            set
            {
                // The old combination is unsubscribed before the field changes, so it stops
                // triggering rebuilds. Assigning the same instance again unsubscribes and
                // resubscribes it, which leaves a single handler.
                if (CurrentItem2 != null)
                {
                    CurrentItem2.ColorCombinationsCollectionChanged -= OnColorCombinationsCollectionChanged;
                }

                currentItem2 = value;

                if (CurrentItem2 != null)
                {
                    CurrentItem2.ColorCombinationsCollectionChanged += OnColorCombinationsCollectionChanged;
                }

                // This runs even when the new value is null; the rebuild then does nothing and the
                // previous entries stay in the list.
                UpdateColorCombinationSequence();
                OnAutoPropertyChanged();
            }
        }

        // main PropertyGrid itemscontrol binding
        public ListCollectionView ColorCombinationColorCollectionView { get; }

        public TableColorCombinationControlViewModel TableColorCombinationControlViewModel { get; }

        public IPatternProjectDataViewModel PatternProjectViewModel { get; set; }

        #endregion
        #region Methods

        // force release of resources
        public void Cleanup()
        {
            // The field is used directly and left set, so only the subscription and the entries
            // are released.
            if (currentItem2 != null)
            {
                currentItem2.ColorCombinationsCollectionChanged -= OnColorCombinationsCollectionChanged;
            }

            ColorCombinationItems.Clear();
        }

        public void Update2([NotNull] ITableItemRefColorCombination colorCombinationItemViewModel)
        {
            CurrentItem2 = colorCombinationItemViewModel;
        }

        internal void UpdateColorCombinationSequence()
        {
            if(!ApplicationSettings.UIDispatcher.CheckAccess())
            {
                // Invoke runs this same method on the UI thread and blocks the caller until it
                // finishes, since the collection view is tied to that thread.
                ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(UpdateColorCombinationSequence));
            }
            else
            {
                if (CurrentItem2 != null)
                {
                    var currentItems = CurrentItem2.Items;

                    if (currentItems != null)
                    {
                        // Clearing and refilling builds fresh entry view models, so each one
                        // repeats its schema and color lookups against the current tables. When
                        // Items is null the old list is kept.
                        ColorCombinationItems.Clear();

                        foreach (var colorCombinationItem in currentItems)
                        {
                            var colorCombinationItemViewModel = new ColorCombinationSelectedContainerItemViewModel(
                                PatternProjectViewModel,
                                colorCombinationItem,
                                CurrentItem2,
                                TableColorCombinationControlViewModel);

                            ColorCombinationItems.Add(colorCombinationItemViewModel);
                        }
                    }
                }
            }
        }

        #endregion
        #region Dispatching Events

        private void OnColorCombinationsCollectionChanged(object sender, EventArgs<TableItemRefColorCombinationsChangeKind, Key16> e)
        {
            // Events from any other combination, such as one selected earlier, are ignored. The
            // change kind and key in the arguments are not used; the whole list is rebuilt.
            if (CurrentItem2 == sender)
            {
                UpdateColorCombinationSequence();
            }
        }

        #endregion
        #region Private Fields

        [NotNull]
        private ObservableCollection<ColorCombinationSelectedContainerItemViewModel> ColorCombinationItems { get; } = new();

        private ITableItemRefColorCombination currentItem2;

        #endregion
    }
}
