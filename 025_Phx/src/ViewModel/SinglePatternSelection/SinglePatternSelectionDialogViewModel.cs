/*
 * Backs the pattern selection dialog: it keeps the pattern list it was given, derives the current
 * selection from each item's IsChecked flag, and allows OK only while at least one pattern is
 * checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using  Phx.Helper;

namespace Phx.ViewModel.SinglePatternSelection
{
    public class SinglePatternSelectionDialogViewModel : DialogViewModelBase
    {
        #region [Fields]

        private bool isAllSinglePatternsChecked;

        #endregion

        #region [Constructor]
        /// <summary>
        /// The list, title and availability function are stored as given, by reference, with no
        /// null check.
        /// </summary>
        public SinglePatternSelectionDialogViewModel(List<SinglePatternInfo>? singlePatternInfos, string? title, Func<SinglePatternInfo, bool>? isSinglePatternAvailableFunction)
        {
            SinglePatternInfos = singlePatternInfos;

            IsSinglePatternAvailableFunction = isSinglePatternAvailableFunction;

            Title = title;
        }

        #endregion

        #region [Properties]
        public string? Title { get; }

        /// <summary>
        ///     Gets/sets if all available single patterns should be selected.
        /// </summary>
        public bool IsAllSinglePatternsChecked
        {
            get => isAllSinglePatternsChecked;
            set
            {
                // Setting true checks every pattern that has a machine file; setting false leaves
                // existing checks untouched, so it does not clear the selection.
                if (IsAllSinglePatternsChecked != value)
                {
                    isAllSinglePatternsChecked = value;

                    if (value)
                    {
                        SelectAllSinglePatterns();
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets the list of available single patterns.
        /// </summary>
        public List<SinglePatternInfo> SinglePatternInfos { get; }

        /// <summary>
        ///     Gets the selected single patterns.
        /// </summary>
        public IList<SinglePatternInfo> SelectedSinglePatterns => SinglePatternInfos.Where(x => x.IsChecked).ToList();


        public Func<SinglePatternInfo, bool> IsSinglePatternAvailableFunction { get; }

        #endregion
        #region [Methods]
        /// <summary>
        /// Adds no validation; the caller reads SelectedSinglePatterns after the dialog closes.
        /// </summary>
        protected override bool OnOk()
        {
            return true;
        }

        protected override bool OnOkCommandCanExecute(object obj)
        {
            // Builds the selection anew on each query, so an empty list or no checked item keeps
            // OK unavailable.
            return SelectedSinglePatterns.Any();
        }

        private void SelectAllSinglePatterns()
        {
            foreach (var singlePatternInfo in SinglePatternInfos)
            {
                // Patterns without a matching .sin entry are skipped, so select-all leaves them
                // unchecked.
                if (singlePatternInfo.SintralFileExists)
                {
                    singlePatternInfo.IsChecked = true;
                }
                
            }
        }

        #endregion


    }
}
