/*
 * Repository for YC preset item view models, where each item is built from a preset record plus a
 * kind value. CreateNewItem with one argument classifies the record via
 * GetVmFactoryYcPresetItemKindOfControlData, which checks the record's nullable fields in a fixed
 * order and returns the kind for the first check that returns. CreateNewEditableItems instead
 * builds its template records itself and passes their kind explicitly. Undefined comes back when
 * no check returns.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset
{
    /// <summary>
    /// The base repository is typed on the item interface and the writable record interface; this
    /// class supplies item construction and the template list.
    /// </summary>
    public class ControlDataYcPresetViewModel : ControlDataRepository<IControlDataItemYcPresetViewModel, IControlDataYcPresetRw>, IControlDataYcPresetViewModel
    {
        /// <summary>
        /// SetBaseInformation is inherited and runs once on construction.
        /// </summary>
        public ControlDataYcPresetViewModel() => SetBaseInformation();

        /// <summary>
        /// Overload that takes the kind from the caller instead of deriving it, so a template's
        /// kind is fixed by CreateNewEditableItems rather than by its record's fields.
        /// </summary>
        public IControlDataItemYcPresetViewModel CreateNewItem(IControlDataYcPresetRw cdItem, VmFactoryYcPresetItemKind vmFactoryYcPresetItemKind) => new ControlDataItemYcPresetViewModel(cdItem, vmFactoryYcPresetItemKind);

        /// <summary>
        /// Override used for records that already exist; the kind is derived from the record
        /// itself, so records with different fields can get different kinds.
        /// </summary>
        public override IControlDataItemYcPresetViewModel CreateNewItem(IControlDataYcPresetRw cdItem) => new ControlDataItemYcPresetViewModel(cdItem, GetVmFactoryYcPresetItemKindOfControlData(cdItem));

        /// <summary>
        /// Checks run in priority order, so the first set field decides; e.g. a record with IsSwing
        /// false and IsExcludeFromCombining true yields ItemSwingFalse, because the IsSwing check
        /// returns before the second check is reached.
        /// </summary>
        public VmFactoryYcPresetItemKind GetVmFactoryYcPresetItemKindOfControlData(IControlDataYcPresetRw controlDataYcPreset)
        {
            // A set IsSwing maps its value to one of two kinds: true gives ItemSwingTrue, false
            // gives ItemSwingFalse.
            if (controlDataYcPreset.IsSwing is not null)
                return (bool)controlDataYcPreset.IsSwing
                    ? VmFactoryYcPresetItemKind.ItemSwingTrue
                    : VmFactoryYcPresetItemKind.ItemSwingFalse;

            // Reached only when IsSwing is null.
            if (controlDataYcPreset.IsExcludeFromCombining is not null)
                return VmFactoryYcPresetItemKind.ItemIsExcludeFromCombiningTrue;

            if (controlDataYcPreset.ClampInstruction is not null)
                switch (controlDataYcPreset.ClampInstruction)
                {
                    // case ClampInstruction.CloseOnly: (other version)
                    //     return VmFactoryYcPresetItemKind.ClampInstruction_CloseOnly;
                    // case ClampInstruction.LaySpecifiedWidth: (other version)
                    //     return VmFactoryYcPresetItemKind.ClampInstruction_LaySpecifiedWidth;
                    // case ClampInstruction.LayCentered: (other version)
                    //     return VmFactoryYcPresetItemKind.ClampInstruction_LayCentered;
                    // case ClampInstruction.LaySpecifiedWidth_LeftEdgeHoldsAt3: (other version)
                    //     return VmFactoryYcPresetItemKind.ClampInstruction_LaySpecifiedWidth_LeftEdgeHoldsAt3;
                    // case ClampInstruction.LaySpecifiedWidth_MiddleBetween3And4: (other version)
                    //     return VmFactoryYcPresetItemKind.ClampInstruction_LaySpecifiedWidth_MiddleBetween3And4;
                    // case ClampInstruction.LaySpecifiedWidth_RightEdgeHoldsAt4: (other version)
                    //     return VmFactoryYcPresetItemKind.ClampInstruction_LaySpecifiedWidth_RightEdgeHoldsAt4;
                }

            if (controlDataYcPreset.ClampOpenInstruction is not null)
                switch (controlDataYcPreset.ClampOpenInstruction)
                {
                    // case ClampInstruction.OpenBetweenEdge1And2: (other version)
                    //     return VmFactoryYcPresetItemKind.ClampOpenInstruction_OpenBetweenEdge1And2;
                    // case ClampInstruction.OpenBetweenEdge3And4: (other version)
                    //     return VmFactoryYcPresetItemKind.ClampOpenInstruction_OpenBetweenEdge3And4;
                    // case ClampInstruction.OpenAndRiseForKnitting: (other version)
                    //     return VmFactoryYcPresetItemKind.ClampOpenInstruction_OpenAndRiseForKnitting;
                }

            if (controlDataYcPreset.YcBorderPos is not null)
                switch (controlDataYcPreset.YcBorderPos)
                {
                    // case IControlDataEnums.YCBorderPos.FlatworkLeftEdge: (other version)
                    //     return VmFactoryYcPresetItemKind.YCBorderRow_FlatworkLeftEdge;
                    // case IControlDataEnums.YCBorderPos.FlatworkMiddle: (other version)
                    //     return VmFactoryYcPresetItemKind.YCBorderRow_FlatworkMiddle;
                    // case IControlDataEnums.YCBorderPos.FlatworkRightEdge: (other version)
                    //     return VmFactoryYcPresetItemKind.YCBorderRow_FlatworkRightEdge;
                }

            // A record whose IsSwing and IsExcludeFromCombining are both null, such as one with no
            // fields set, ends here.
            return VmFactoryYcPresetItemKind.Undefined;
        }

        /// <summary>
        /// Returns three templates in this order: swing on, swing off, then exclude from combining.
        /// Each kind is passed explicitly and matches what the classifier would return for the flag
        /// set on its record, provided the fields checked before that flag are null.
        /// </summary>
        public override IEnumerable<IControlDataItemYcPresetViewModel> CreateNewEditableItems()
        {
            // Records are resolved one per variable before any flag is written; whether the
            // factory returns separate objects depends on its registration for
            // IControlDataYcPresetRw.
            IControlDataYcPresetRw controlData1 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData2 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData3 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData4 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData5 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData6 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData7 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData8 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData9 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData16 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData10 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData11 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData12 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData13 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData14 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
            IControlDataYcPresetRw controlData15 = Phx.DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();

            // Flags are written before the records are wrapped, because the item view model
            // receives the record in its constructor.
            controlData1.IsSwing = true;
            controlData2.IsSwing = false;
            // controlData3 carries IsExcludeFromCombining true and becomes the last template in
            // the list.
            controlData3.IsExcludeFromCombining = true;
            controlData4.IsExcludeFromCombining = false;
            // controlData5.SetClampInstruction(ClampInstruction.CloseOnly); (other version)
            // controlData6.SetClampInstruction(ClampInstruction.LaySpecifiedWidth_MiddleBetween3And4); (other version)
            // controlData7.SetClampInstruction(ClampInstruction.LaySpecifiedWidth_RightEdgeHoldsAt4); (other version)
            // controlData8.SetClampInstruction(ClampInstruction.LaySpecifiedWidth_LeftEdgeHoldsAt3); (other version)
            // controlData9.SetClampInstruction(ClampInstruction.LayCentered); (other version)
            // controlData16.SetClampInstruction(ClampInstruction.LaySpecifiedWidth); (other version)
            // controlData10.SetClampOpenInstruction(ClampInstruction.OpenBetweenEdge3And4); (other version)
            // controlData11.SetClampOpenInstruction(ClampInstruction.OpenBetweenEdge1And2); (other version)
            // controlData12.SetClampOpenInstruction(ClampInstruction.OpenAndRiseForKnitting); (other version)
            // controlData13.SetYcBorderPos(IControlDataEnums.YCBorderPos.FlatworkLeftEdge); (other version)
            // controlData14.SetYcBorderPos(IControlDataEnums.YCBorderPos.FlatworkMiddle); (other version)
            // controlData15.SetYcBorderPos(IControlDataEnums.YCBorderPos.FlatworkRightEdge); (other version)

            return new List<IControlDataItemYcPresetViewModel>()
            {
                CreateNewItem(controlData1, VmFactoryYcPresetItemKind.ItemSwingTrue),
                CreateNewItem(controlData2, VmFactoryYcPresetItemKind.ItemSwingFalse),
                // CreateNewItem(controlData5, VmFactoryYcPresetItemKind.ClampInstruction_CloseOnly), (other version)
                // CreateNewItem(controlData6, VmFactoryYcPresetItemKind.ClampInstruction_LaySpecifiedWidth_MiddleBetween3And4), (other version)
                // CreateNewItem(controlData7, VmFactoryYcPresetItemKind.ClampInstruction_LaySpecifiedWidth_RightEdgeHoldsAt4), (other version)
                // CreateNewItem(controlData8, VmFactoryYcPresetItemKind.ClampInstruction_LaySpecifiedWidth_LeftEdgeHoldsAt3), (other version)
                // CreateNewItem(controlData9, VmFactoryYcPresetItemKind.ClampInstruction_LayCentered), (other version)
                // CreateNewItem(controlData16, VmFactoryYcPresetItemKind.ClampInstruction_LaySpecifiedWidth), (other version)
                // CreateNewItem(controlData10, VmFactoryYcPresetItemKind.ClampOpenInstruction_OpenBetweenEdge3And4), (other version)
                // CreateNewItem(controlData11, VmFactoryYcPresetItemKind.ClampOpenInstruction_OpenBetweenEdge1And2), (other version)
                // CreateNewItem(controlData12, VmFactoryYcPresetItemKind.ClampOpenInstruction_OpenAndRiseForKnitting), (other version)
                // CreateNewItem(controlData13, VmFactoryYcPresetItemKind.YCBorderRow_FlatworkLeftEdge), (other version)
                // CreateNewItem(controlData14, VmFactoryYcPresetItemKind.YCBorderRow_FlatworkMiddle), (other version)
                // CreateNewItem(controlData15, VmFactoryYcPresetItemKind.YCBorderRow_FlatworkRightEdge), (other version)
                CreateNewItem(controlData3, VmFactoryYcPresetItemKind.ItemIsExcludeFromCombiningTrue)
            };
        }
    }
}
