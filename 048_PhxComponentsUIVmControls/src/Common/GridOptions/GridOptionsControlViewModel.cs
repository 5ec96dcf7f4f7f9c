/*
 * Edits the grid settings held by an IGridOptionViewModel. The constructor copies main line
 * visibility, distance and both line colours into local state, wrapping each colour in a
 * ColorOption. With DirectApply true, each edit is written back to the source immediately through
 * the property setters or the ColorChanged handlers. With it false, nothing reaches the source
 * until ApplyValues copies all four values at once. Cleanup detaches the colour handlers.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Option.ViewOption.Symbol.Common;

namespace Phx.Components.UI.VmControls.Common.GridOptions
{
    [HelpTopic(HelpTopicId.DialogGridOptionsControl)]
    public class GridOptionsControlViewModel : BindingBase, ICleanup
    {
        #region Constructor

        /// <summary>
        /// DirectApply is assigned before the other setters run, so in direct mode the initial
        /// IsMainLineVisible and MainLineDistance copies may be written straight back to the source
        /// with unchanged values.
        /// </summary>
        public GridOptionsControlViewModel(IGridOptionViewModel gridOptionViewModel, bool directApply)
        {
            GridOptionViewModel = gridOptionViewModel;
            DirectApply = directApply;
            IsMainLineVisible = GridOptionViewModel.IsMainLineVisible;

            MainLineColorOption = new ColorOption(GridOptionViewModel.MainLine);
            HelpLineColorOption = new ColorOption(GridOptionViewModel.HelpLine);

            // The handlers are attached only after both options exist; the ColorChanged raised
            // inside each ColorOption constructor reaches no handler here.
            MainLineColorOption.ColorChanged += OnMainLineColorChanged;
            HelpLineColorOption.ColorChanged += OnHelpLineColorChanged;

            MainLineDistance = GridOptionViewModel.MainLineDistance;
        }

        #endregion Constructor

        #region Cleanup

        /// <summary>
        /// Detaches the two handlers added in the constructor, so later colour changes no longer
        /// reach this instance or its source.
        /// </summary>
        public void Cleanup()
        {
            MainLineColorOption.ColorChanged -= OnMainLineColorChanged;
            HelpLineColorOption.ColorChanged -= OnHelpLineColorChanged;
        }

        #endregion Cleanup

        #region Properties

        public bool DirectApply { get; } = false;
        public IGridOptionViewModel GridOptionViewModel { get; }

        public ColorOption HelpLineColorOption { get; }

        /// <summary>
        /// This is only a view flag: it starts false and is never copied to or from
        /// GridOptionViewModel.
        /// </summary>
        public bool IsMainLineGridCheckBoxVisible
        {
            get => isMainLineGridCheckBoxVisible;
            set
            {
                if (IsMainLineGridCheckBoxVisible != value)
                {
                    isMainLineGridCheckBoxVisible = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ColorOption MainLineColorOption { get; }

        public int MainLineDistance
        {
            get => mainLineDistance;
            set
            {
                // Equal values are ignored, so re-entering the same distance neither writes the
                // source nor raises a change.
                if (MainLineDistance != value)
                {
                    mainLineDistance = value;
                    if (DirectApply)
                    {
                        GridOptionViewModel.MainLineDistance = value;
                    }
                    OnAutoPropertyChanged();
                }

            }
        }
        public bool IsMainLineVisible
        {
            get => isMainLineVisible;
            set
            {
                if (IsMainLineVisible != value)
                {
                    isMainLineVisible = value;
                    if (DirectApply)
                    {
                        GridOptionViewModel.IsMainLineVisible = value;
                    }
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion Properties
      
        #region Event Handling

        /// <summary>
        /// The event argument is ignored; the handler reads the option's current value, which the
        /// ColorOption stores before firing.
        /// </summary>
        private void OnHelpLineColorChanged(object? sender, DataColor e)
        {
            if (DirectApply)
            {
                GridOptionViewModel.HelpLine = HelpLineColorOption.DataColor.Color;
            }
        }

        private void OnMainLineColorChanged(object? sender, DataColor e)
        {
            if (DirectApply)
            {
                GridOptionViewModel.MainLine = MainLineColorOption.DataColor.Color;
            }
        }

        #endregion Event Handling

        #region IOkCommandExecute

        /// <summary>
        /// Writes all four local values to the source regardless of DirectApply, so in direct mode
        /// it only repeats values already sent.
        /// </summary>
        public void ApplyValues()
        {
            GridOptionViewModel.IsMainLineVisible = IsMainLineVisible;
            GridOptionViewModel.MainLine = MainLineColorOption.Color;
            GridOptionViewModel.HelpLine = HelpLineColorOption.Color;
            GridOptionViewModel.MainLineDistance = MainLineDistance;
        }

        #endregion IOkCommandExecute

        #region Locals


        private bool isMainLineVisible;
        private bool isMainLineGridCheckBoxVisible;
        private int mainLineDistance;
        #endregion Locals
    }
}
