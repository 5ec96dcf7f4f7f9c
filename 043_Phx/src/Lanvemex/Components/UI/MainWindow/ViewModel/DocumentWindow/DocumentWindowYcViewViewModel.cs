/*
 * Hosts a yarn carrier view as a dockable, floatable document window. The constructor takes the
 * current yarn carrier definition and the file's view options from the main window, builds the
 * inner YcViewViewModel on those options, and seeds a default inner tool window layout when the
 * options hold none. Hot keys, key previews, centering, mouse sync and mouse-over queries are
 * passed on to YcViewViewModel. Activation also makes this window's definition current on the main
 * window and its state data the transaction manager's active contract. The dock layout lives in
 * the view options, and closing may offer to apply modified recolor state.
 */
namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow
{
    using ActiproSoftware.Windows.Controls.Docking.Serialization;

    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.DependencyInject;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI;
    using Phx.Components.UI.BasicControls.Dialogs;
    using Phx.Components.UI.Dialogs.Common;
    using Phx.Components.UI.MainWindow.ViewModel.MainWindow.Pattern;
    using Phx.Components.UI.MainWindow.ViewModel.Ribbon.Pattern;
    using Phx.Components.UI.YcView.ViewModels;
    using Phx.Components.ViewModelFactory.Base;
    using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
    using Phx.Components.ViewModelFactory.Option.ViewOption;
    using Phx.Components.ViewModelFactory.Option.ViewOption.PatternForcings;
    using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
    using Phx.Extensions;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;


    public class DocumentWindowYcViewViewModel : DocumentWindowViewModelBase, IDocumentWindowStateDataViewModelBase, IDocumentWindowLayoutStorageProvider
    {
        /// <summary>
        /// Subscribers to RequestSaveLayout and RequestReloadLayout are kept in these objects
        /// through the custom event accessors below, not in delegate fields; SaveLayout fires the
        /// save one.
        /// </summary>
        private readonly UiWeakEvent requestSaveLayoutWeakEvent = new("RequestSaveLayoutEvent");
        private readonly UiWeakEvent requestReloadLayoutWeakEvent = new("RequestReloadLayoutEvent");

        public DocumentWindowYcViewViewModel(MainWindowPatternViewModelBase mainWindowViewModel, OpenYarnCarrierViewParameter openYcViewParameter)
            : base(mainWindowViewModel, DocumentWindowType.YcView)
        {
            Icon16 = "YarnCarrierViewColored16";
            TitleTranslationKey = "YarnCarrierDefinition_ViewTitle";
            this.CanFloat = true;
            this.OpenViewParameter = openYcViewParameter;

            // Captured once at construction, so the window stays bound to the definition that was
            // current when it opened; OnActivated writes it back to the main window as the current
            // one.
            this.YarnCarrierDefinitionViewModel = mainWindowViewModel.CurrentYarnCarrierDefinitionViewModel;
            this.VmfYcViewOptionsViewModel = this.MainWindowViewModel.FileOptionViewModel.GetYarnCarrierDefinitionViewOptionViewModel(openYcViewParameter);


            this.OrderDataViewModel = openYcViewParameter.OrderDataViewModel;

            // The inner view gets the same options object that SaveLayout later writes size and
            // zoom into, plus the definition's recolor state service.
            this.YcViewViewModel = new YcViewViewModel(openYcViewParameter, this.VmfYcViewOptionsViewModel, this.YarnCarrierDefinitionViewModel.UpdateRecolorSlimStateService);

            this.InitialFloatingSize = this.VmfYcViewOptionsViewModel.InitialFloatingSize;

            this.InnerToolWindowViewModelsInternal.Add(this.YarnCarrierDefinitionViewModel.ToolWindowYarnCarrierViewModel);
            // Runs on each inner tool window, including the yarn carrier tool window added just
            // above.
            this.InnerToolWindowViewModelsInternal.ForEach(itm => itm.ResetIsOpen());
            // A default layout is built only when the options carry no saved one; a saved layout
            // is left untouched.
            if (this.VmfYcViewOptionsViewModel.Layout is null)
            {
                // One config: the yarn carrier tool window at its own default dock side and
                // floating settings, open at start only when GetOpenYcViewPropertiesInitially
                // returns true.
                var toolWindowLayoutConfigList = new System.Collections.Generic.List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig>()
                {
                    new InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig()
                    {
                        // A new Guid is made each time a default layout is built.
                        UniqueId = Guid.NewGuid(),
                        SerializationId = this.YarnCarrierDefinitionViewModel.ToolWindowYarnCarrierViewModel.SerializationId,
                        DefaultDockSide = this.YarnCarrierDefinitionViewModel.ToolWindowYarnCarrierViewModel.DefaultDockSide,
                        IsOpenInitially = this.InterProcessData.GetOpenYcViewPropertiesInitially(),
                        OpenFloating = this.YarnCarrierDefinitionViewModel.ToolWindowYarnCarrierViewModel.OpenFloating,
                        FloatingPoint = this.YarnCarrierDefinitionViewModel.ToolWindowYarnCarrierViewModel.InitialFloatingPoint,
                        FloatingSize = this.YarnCarrierDefinitionViewModel.ToolWindowYarnCarrierViewModel.InitialFloatingSize
                    }
                };
                this.VmfYcViewOptionsViewModel.Layout = InnerToolwindowDefaultLayoutBuilder.CreateNewLayout(toolWindowLayoutConfigList);
            }
        }

        public IVmfYcViewOptionsViewModel VmfYcViewOptionsViewModel { get; }

        public YarnCarrierDefinitionViewModel YarnCarrierDefinitionViewModel { get; }

        public IOrderDataViewModel OrderDataViewModel { get; }

        public YcViewViewModel YcViewViewModel { get; }

        /// <summary>
        /// Hides the base property to give typed access; the getter casts whatever the base holds,
        /// which the constructor sets to the OpenYarnCarrierViewParameter it received.
        /// </summary>
        public new OpenYarnCarrierViewParameter OpenViewParameter
        {
            get { return (OpenYarnCarrierViewParameter)base.OpenViewParameter; }
            protected set { base.OpenViewParameter = value; }
        }

        /// <summary>
        /// Outputs 0 and 0 and returns false unless state data exists and the mouse is over the
        /// view area; otherwise the inner view decides the result.
        /// </summary>
        public bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
        {
            if (this.StateData is not null && this.YcViewViewModel != null && this.YcViewViewModel.IsMouseOverViewArea)
            {
                return this.YcViewViewModel.GetMouseOverStatePosition(out columnIndex, out rowId);
            }

            columnIndex = 0;
            rowId = 0;
            return false;
        }

        public IStateDataBase StateData
        {
            get { return this.YcViewViewModel.StateData; }
        }

        public bool CloseHandlingCloseWithoutRequest { get; set; }
        public event EventHandler RequestSaveLayout
        {
            add
            {
                this.requestSaveLayoutWeakEvent.Add(value);
            }
            remove
            {
                this.requestSaveLayoutWeakEvent.Remove(value);
            }
        }
        public event EventHandler RequestReloadLayout
        {
            add
            {
                this.requestReloadLayoutWeakEvent.Add(value);
            }
            remove
            {
                this.requestReloadLayoutWeakEvent.Remove(value);
            }
        }

        /// <summary>
        /// Yields null when there are no view options, and SetLayout then ignores the layout it is
        /// given.
        /// </summary>
        public XmlDockSiteLayout GetDockSiteLayout() => this.VmfYcViewOptionsViewModel?.Layout;
        public void SetLayout(XmlDockSiteLayout layout)
        {
            if (this.VmfYcViewOptionsViewModel is null)
            {
                return;
            }
            this.VmfYcViewOptionsViewModel.Layout = layout;
        }


        public override bool HandleHotKey(KeyEventArgs e)
        {
            return this.YcViewViewModel != null && this.YcViewViewModel.HandleHotKey(e);
        }

        public override void HandlePreviewKeyUp(KeyEventArgs e)
        {
            this.YcViewViewModel?.HandlePreviewKeyUp(e);
        }

        public override void HandlePreviewKeyDown(KeyEventArgs e)
        {
            this.YcViewViewModel?.HandlePreviewKeyDown(e);
        }

        /// <summary>
        /// YcViewViewModel.CenterView takes the row id first, so the arguments are passed in that
        /// order.
        /// </summary>
        public void CenterView(int columnIndex, uint rowId)
        {
            this.YcViewViewModel?.CenterView(rowId, columnIndex);
        }

        public override void Cleanup()
        {
            this.YcViewViewModel.Cleanup();
        }

        /// <summary>
        /// Same checks and defaults as the overload above, but with an int row index in place of a
        /// uint row id.
        /// </summary>
        public bool GetMouseOverStatePosition(out int columnIndex, out int rowIndex)
        {
            if (this.StateData is not null && this.YcViewViewModel != null && this.YcViewViewModel.IsMouseOverViewArea)
            {
                return this.YcViewViewModel.GetMouseOverStatePosition(out columnIndex, out rowIndex);
            }

            columnIndex = 0;
            rowIndex = 0;
            return false;
        }

        public override void OnActivated()
        {
            this.OrderDataViewModel?.SetDocumentFocus(true);
            // The null-conditional skips the whole call, arguments included, when there is no
            // order data; otherwise First() needs at least one single pattern in the collection.
            this.OrderDataViewModel?.PatternCollectionViewModel.SetCurrentSinglePattern(this.OrderDataViewModel.SinglePatternCollection.First());

            if (this.MainWindowViewModel is MainWindowPatternViewModelBase mainWindow)
            {
                mainWindow.CurrentYarnCarrierDefinitionViewModel = this.YarnCarrierDefinitionViewModel;
            }

            // The cast requires the state data to implement IDataContract.
            if (this.StateData is not null)
                Phx.DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = (IDataContract)this.StateData;

            base.OnActivated();
        }

        public override void OnDeactivated()
        {
            this.OrderDataViewModel?.SetDocumentFocus(false);
            base.OnDeactivated();
        }

        public override void OnSelected()
        {
            this.OrderDataViewModel?.SetDocumentSelection(true);
            base.OnSelected();
        }

        public override void OnDeselected()
        {
            this.OrderDataViewModel?.SetDocumentSelection(false);
            base.OnDeselected();
        }

        /// <summary>
        /// Returns true at once when there is no definition or its recolor state is out of date;
        /// otherwise decides whether to ask about applying changes.
        /// </summary>
        protected override bool CanCloseInstance()
        {
            if (this.YarnCarrierDefinitionViewModel is null || false /* other version: this.YarnCarrierDefinitionViewModel.RecolorSlimStateViewModel.StateInformation == RecolorSlimStateInformation.YarnCarrierView (no such state information here) */)
            {
                return true;
            }

            if (this.YarnCarrierDefinitionViewModel.RecolorSlimStateViewModel.IsOutOfDate)
            {
                return true;
            }

            MessageBoxResult messageBoxResult;

            // Closing without a request, or with unmodified recolor state, counts as answering No,
            // so the window closes without applying.
            if (this.CloseHandlingCloseWithoutRequest)
            {
                messageBoxResult = MessageBoxResult.No;
            }
            else if (!this.YarnCarrierDefinitionViewModel.RecolorSlimStateViewModel.RecolorSlimState.IsModified)
            {
                messageBoxResult = MessageBoxResult.No;
            }
            else
            {
                // The prompt appears only when the recolor state is modified and the close was not
                // flagged as without request.
                string title = this.Translation["YcView_Close_Messagebox_Title"].ToString();
                messageBoxResult = PhxMessageBox.Show(this.Translation["YcView_Close_Messagebox_MessageApply"].ToString(), title, MessageBoxButton.YesNo);
            }

            bool result = true;
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                // Only a Yes answer applies the definition, and its result becomes the return
                // value, so a false from ApplyYarnCarrierDefinition makes CanCloseInstance return
                // false; No returns true.
                result = this.YarnCarrierDefinitionViewModel.ApplyYarnCarrierDefinition(true);
            }

            return result;
        }

        public void SyncMousePosition(int columnIndex, uint rowId)
        {
            this.YcViewViewModel?.SyncMousePosition(columnIndex, rowId);
        }

        /// <summary>
        /// Both content hooks are overridden to do nothing here.
        /// </summary>
        internal override void SetActiveAndCreateContent()
        {
        }

        internal override void SetInactiveAndCleanContent()
        {
        }

        public override void SaveLayout()
        {
            // Floating windows store a larger size than the actual one: 800 by 600 actual is saved
            // as 814 by 667, while a docked window saves 800 by 600 as is.
            this.VmfYcViewOptionsViewModel.InitialFloatingSize = this.IsFloating ? new Size(ActualWidth + 14, ActualHeight + 67) : new Size(ActualWidth, ActualHeight);
            this.VmfYcViewOptionsViewModel.Zoom = this.YcViewViewModel.TransformationHandler.ZoomValue;
            
            // Subscribers are notified only after size and zoom are written to the options, and
            // base.SaveLayout runs after them.
            this.requestSaveLayoutWeakEvent.FireEvent(this, EventArgs.Empty);
            base.SaveLayout();
        }
    }
}
