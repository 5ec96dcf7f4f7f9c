/*
 * Wraps another racking rear value item so a search-and-replace list can show it while keeping its
 * own IsUsedInPattern flag. Nearly every getter and setter reads or writes the wrapped item, so
 * edits to IsAuto, IsTransparent, IsUnknown, Value or the racking instructions change that shared
 * item directly. Load, Save, Parse, both IsEqual overloads and PhxClone throw
 * NotSupportedException, so this wrapper cannot be persisted, parsed, compared or cloned. Only
 * AsControlDataBase and ChangeLanguage are forwarded among the methods.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper
{
    public class ControlDataItemRackingRearValueViewModel : BindingBase, IControlDataItemRackingRearValueViewModel
    {
        /// <summary>
        /// Backing field owned by the wrapper alone; it is not read from or written to the wrapped
        /// item.
        /// </summary>
        private bool isUsedInPattern;

        public ControlDataItemRackingRearValueViewModel(IControlDataItemRackingRearValueViewModel viewModel)
        {
            ControlDataItemRackingRearValue = viewModel;
            // Always starts false, whatever the wrapped item reports, and raises no change
            // notification because false is already the field's value.
            IsUsedInPattern = false;
        }
        public IControlDataRackingRearValueRw ControlData => ControlDataItemRackingRearValue.ControlData;

        public string IndicatorValue => ControlDataItemRackingRearValue.IndicatorValue;

        public string DisplayText => ControlDataItemRackingRearValue.DisplayText;

        public string DisplayTextWithValue => ControlDataItemRackingRearValue.DisplayTextWithValue;

        public System.Windows.Media.Color IndicatorColor => ControlDataItemRackingRearValue.IndicatorColor;

        public string? IndicatorIconResource => ControlDataItemRackingRearValue.IndicatorIconResource;
        public string? IndicatorWhiteIconResource => ControlDataItemRackingRearValue.IndicatorWhiteIconResource;

        public string? IndicatorText => ControlDataItemRackingRearValue.IndicatorText;

        public bool IsAuto { get => ControlDataItemRackingRearValue.IsAuto; set => ControlDataItemRackingRearValue.IsAuto = value; }

        public bool IsTransparent { get => ControlDataItemRackingRearValue.IsTransparent; set => ControlDataItemRackingRearValue.IsTransparent = value; }

        /// <summary>
        /// Notifies bindings only when the new value differs from the current one, so assigning the
        /// same value twice raises nothing the second time.
        /// </summary>
        public bool IsUsedInPattern { get => isUsedInPattern; set { if (IsUsedInPattern != value) { isUsedInPattern = value; OnAutoPropertyChanged(); } } }

        public bool IsUnknown { get => ControlDataItemRackingRearValue.IsUnknown; set => ControlDataItemRackingRearValue.IsUnknown = value; }

        public ControlDataKind Kind => ControlDataItemRackingRearValue.Kind;

        public RackingMax? RackingMaxInstruction { get => ControlDataItemRackingRearValue.RackingMaxInstruction; set => ControlDataItemRackingRearValue.RackingMaxInstruction = value; }
        /// <summary>
        /// Fixed at construction and never checked for null; a null argument is accepted by the
        /// constructor and fails only when a forwarding member first reads through it.
        /// </summary>
        public IControlDataItemRackingRearValueViewModel ControlDataItemRackingRearValue { get; }

        public RackingRelation? RackingRelationInstruction { get => ControlDataItemRackingRearValue.RackingRelationInstruction; set => ControlDataItemRackingRearValue.RackingRelationInstruction = value; }
        public sbyte ValueRangeMinimum => ControlDataItemRackingRearValue.ValueRangeMinimum;

        public sbyte ValueRangeMaximum => ControlDataItemRackingRearValue.ValueRangeMaximum;

        public sbyte? Value { get => ControlDataItemRackingRearValue.Value; set => ControlDataItemRackingRearValue.Value = value; }

        /// <summary>
        /// Every method from here to Save throws for any input, so callers must use the wrapped
        /// item's ControlData for these operations.
        /// </summary>
        public bool Load(YElement node)
        {
            throw new System.NotSupportedException();
        }

        public bool IsEqual(IControlDataBase other)
        {
            throw new System.NotSupportedException();
        }

        public bool IsEqual(IControlDataBaseRw other)
        {
            throw new System.NotSupportedException();
        }

        public bool Parse(string text)
        {
            throw new System.NotSupportedException();
        }

        public IControlDataBaseRw PhxClone()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Forwards through ControlData, so the result is the wrapped item's control data, not this
        /// wrapper.
        /// </summary>
        public IControlDataBase AsControlDataBase() => ControlData.AsControlDataBase();

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            throw new System.NotSupportedException();
        }
        /// <summary>
        /// This wrapper raises no PropertyChanged of its own here, so bindings to its forwarded
        /// text properties refresh only if something else notifies them.
        /// </summary>
        public void ChangeLanguage() => ControlDataItemRackingRearValue.ChangeLanguage();
    }
}
