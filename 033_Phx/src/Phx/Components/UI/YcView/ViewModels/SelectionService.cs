/*
 * Connects yarn-area selection in the native view with the application-wide yarn-carrier selection
 * held by IGlobalStatus. SelectYarnArea maps clicked yarn areas to yarn-carrier and
 * color-parameter view models and publishes all three selections. The SelectedYarnAreas change
 * event, subscribed in Attach once the view is ready, feeds highlighting back into the native
 * view. selectionChangedByView tells that handler whether the change came from this view, so only
 * selections made elsewhere recenter the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Business.SelectionService;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

namespace Phx.Components.UI.YcView.ViewModels
{
    public class SelectionService
    {
        #region Fields

        /// <summary>
        /// Set just before the view publishes a selection, and reset by the next yarn-area change
        /// event, which then skips centering.
        /// </summary>
        private bool selectionChangedByView;
        /// <summary>
        /// Makes Attach idempotent, so repeated ViewIsReady calls do not subscribe the handler
        /// twice.
        /// </summary>
        private bool isAttached;

        #endregion Fields

        #region Constructor

        public SelectionService(YcViewViewModel ycViewViewModel)
        {
            YcViewViewModel = ycViewViewModel;
        }

        #endregion Constructor

        public YcViewViewModel YcViewViewModel { get; }

        #region Properties

        /// <summary>
        /// Resolved from the container on each access rather than cached.
        /// </summary>
        private IGlobalStatus GlobalStatus
        {
            get
            {
                return DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            }
        }

        #endregion Properties

        #region Methods

        internal void Cleanup()
        {
            Detach();
        }

        /// <summary>
        /// Keys are looked up against the first single pattern of the order only, and First throws
        /// if the order has none. The flag is raised before the assignments so the resulting
        /// yarn-area event is recognised as coming from the view.
        /// </summary>
        public void SelectYarnArea(uint[] yarnAreas)
        {
            var businessService = YcViewViewModel.UpdateRecolorSlimStateService;

            var orderDataViewModel = YcViewViewModel.OrderDataViewModel;

            var firstOrderDataPattern = orderDataViewModel.SinglePatterns.First();
            var patternProject = YcViewViewModel.PatternProjectDataViewModel;

            var yarnCarrierKeys = businessService.YcViewBusiness.GetYcOrMagazinKeysBasedOnYarnAreas(yarnAreas, firstOrderDataPattern);
            var colorParameterKeys = businessService.YcViewBusiness.GetColorParameterKeysForYc(yarnAreas, firstOrderDataPattern);

            var colorParameterViewModels = patternProject.TableColorParameterViewModel.Items.Where(itm => colorParameterKeys.Contains(itm.Key)).ToList();
            var yarnCarrierViewModels = orderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.Items.Where(itm => yarnCarrierKeys.Contains(itm.Key)).ToList();

            selectionChangedByView = true;
            var selectionService = GlobalStatus.YarnCarrierSelectionService;
            selectionService.SelectedYarnCarrierViewModels.SelectedItems = yarnCarrierViewModels;
            selectionService.SelectedColorParameterViewModels.SelectedItems = colorParameterViewModels;
            selectionService.SelectedYarnAreas.SelectedItems = yarnAreas;
        }

        public void ClearSelection()
        {
            GlobalStatus.YarnCarrierSelectionService.SelectedColorParameterViewModels.Clear();
            GlobalStatus.YarnCarrierSelectionService.SelectedYarnAreas.Clear();
            GlobalStatus.YarnCarrierSelectionService.SelectedYarnCarrierViewModels.Clear();
        }

        internal void ViewIsReady()
        {
            Attach();
        }

        internal void Attach()
        {
            if (isAttached) return;
            GlobalStatus.YarnCarrierSelectionService.SelectedYarnAreas.SelectedItemsChanged += OnSelectedYarnAreasSelectedItemsChanged;
            isAttached = true;
        }

        /// <summary>
        /// Called from Cleanup; it clears isAttached so a later Attach subscribes again.
        /// </summary>
        internal void Detach()
        {
            GlobalStatus.YarnCarrierSelectionService.SelectedYarnAreas.SelectedItemsChanged -= OnSelectedYarnAreasSelectedItemsChanged;
            isAttached = false;
        }

        /// <summary>
        /// Avoids a copy when the sequence is already an array, then highlights those areas in the
        /// native view and requests a full redraw.
        /// </summary>
        internal void UpdateHighlightYarnAreas(IEnumerable<uint> selectedYarnAreas)
        {
            var selected = selectedYarnAreas as uint[] ?? selectedYarnAreas.ToArray();

            YcViewViewModel.YcViewCpp.HighlightYarnAreas(selected);
            YcViewViewModel.DirectXWrapper.InvalidateAll();
        }

        /// <summary>
        /// Highlighting is refreshed for every change. Centering happens only for changes made
        /// elsewhere, on the first needle of the start row of the first selected yarn area. It is
        /// skipped for an empty selection or a null yarn-area entry.
        /// </summary>
        private void OnSelectedYarnAreasSelectedItemsChanged(object sender, EventArgs<IEnumerable<uint>> eventArgs)
        {
            UpdateHighlightYarnAreas(eventArgs.Argument);

            if (selectionChangedByView)
            {
                selectionChangedByView = false;
                return;
            }

            var yarnAreas = eventArgs.Argument as uint[] ?? eventArgs.Argument.ToArray();
            if (yarnAreas.Any())
            {
                var yarnAreaData = YcViewViewModel.UpdateService.yarnAreaData[(int)yarnAreas.First()];
                if (yarnAreaData != null)
                {
                    var p = new Position<int>(yarnAreaData.FirstNeedlePosInStartRow, (int)yarnAreaData.FirstRowIndex);
                    YcViewViewModel.CenterView(p);
                }
            }
        }

        /// <summary>
        /// Reapplies the current global yarn-area selection as the native highlight.
        /// </summary>
        public void UpdateHighlightYarnAreas()
        {
            UpdateHighlightYarnAreas(GlobalStatus.YarnCarrierSelectionService.SelectedYarnAreas.SelectedItems);
        }

        #endregion Methods
    }
}
