/*
 * A WPF dialog for creating a new pattern that builds its view model before loading its XAML and
 * passes the INewKwPatternDialog members straight through to that view model. It restores the
 * window's placement from the IInterProcessData service when constructed and writes it back to the
 * same service when closed.
 */
using Phx.Components.UI.Theme;
using System;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.Extensions;
using Size = System.Windows.Size;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Pattern.NewPattern
{
    /// <summary>
    /// Interaction logic for NewKwPatternDialog.xaml
    /// </summary>
    public partial class NewKwPatternDialog : DialogBase, INewKwPatternDialog
    {
        public NewKwPatternDialog()
        {
            GenericLoader.Load();
            // The data context is set before InitializeComponent, so XAML bindings resolve against
            // the view model as soon as the markup loads.
            DataContext = new NewKwPatternDialogViewModel();
            InitializeComponent();
            ShowInTaskbar = true;
            // The stored placement is applied before SizeToScreen and MoveIntoView run, so those
            // later calls act on the restored size and position.
            LoadDialogSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        public IPatternProjectData PatternProjectData
        {
            get { return ViewModel.TempPatternCollection.PatternProject; }
        }

        public IPatternCollectionKw PatternCollectionKw
        {
            get { return ViewModel.PatternCollectionKw; }
        }

        public void PrepareForImageToPattern(IPatternElementData patternElementData)
        {
            ViewModel.PrepareForImageToPattern(patternElementData);
        }

        public IPatternElementData GetPatternElementForImageToPattern()
        {
            return ViewModel.GetPatternElementForImageToPattern();
        }

        /// <summary>
        /// The as cast yields null if DataContext has been replaced by another type, and every
        /// member that goes through ViewModel would then throw.
        /// </summary>
        public NewKwPatternDialogViewModel ViewModel { get { return DataContext as NewKwPatternDialogViewModel; } }

        protected override void OnClosed(EventArgs e)
        {
            // The placement is captured here on every close, so the next instance reopens with it.
            SaveDialogSize();
            base.OnClosed(e);
        }

        /// <summary>
        /// Load dialog position and size.
        /// </summary>
        private void LoadDialogSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetNewKwPatternDialogPosition());
        }

        /// <summary>
        /// Save dialog position and size.
        /// </summary>
        private void SaveDialogSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetNewKwPatternDialogPosition(this.GetPositionSizeAndWindowsState());
        }
    }
}
