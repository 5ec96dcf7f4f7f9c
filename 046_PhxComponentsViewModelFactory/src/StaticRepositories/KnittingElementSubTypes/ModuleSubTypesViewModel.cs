namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementSubTypes
{
    using System.Collections.Generic;
    using System.Linq;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// Repository of subtypes built from a hand-written list rather than from the whole enum, so a
    /// new enum member appears only once it is added here.
    /// </summary>
    public class ModuleSubTypesViewModel : StaticRepository<IModuleSubTypesItemViewModel, Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes>, IModuleSubTypesViewModel
    {
        public ModuleSubTypesViewModel()
        {
            // This order is the display order, and the filtered lists below keep it too. Intarsia
            // is placed among the lace entries, so it comes first in JacquardTypes. Each value is
            // listed once; adding a value twice would give duplicate entries.
            this.InternalItems = new AsyncObservableCollection<IModuleSubTypesItemViewModel>
                                     {
                                         this.CreateNewItem(ModuleSubTypes.Undefined),
                                         this.CreateNewItem(ModuleSubTypes.Ajour),
                                         this.CreateNewItem(ModuleSubTypes.AjourNL),
                                         this.CreateNewItem(ModuleSubTypes.Crimp),
                                         this.CreateNewItem(ModuleSubTypes.CrimpNL),
                                         this.CreateNewItem(ModuleSubTypes.Stepwidening),
                                         this.CreateNewItem(ModuleSubTypes.StepwidneingNL),
                                         this.CreateNewItem(ModuleSubTypes.Codes),
                                         this.CreateNewItem(ModuleSubTypes.CodesNL),
                                         this.CreateNewItem(ModuleSubTypes.StitchTransfer),
                                         this.CreateNewItem(ModuleSubTypes.StitchTransferNL),
                                         this.CreateNewItem(ModuleSubTypes.RawProgram),
                                         this.CreateNewItem(ModuleSubTypes.Letters),
                                         this.CreateNewItem(ModuleSubTypes.Numbers),
                                         this.CreateNewItem(ModuleSubTypes.Points),
                                         this.CreateNewItem(ModuleSubTypes.Lines),
                                         this.CreateNewItem(ModuleSubTypes.ContinuousLaceDivided),
                                         this.CreateNewItem(ModuleSubTypes.ContinuousLaceWideningDivided),
                                         this.CreateNewItem(ModuleSubTypes.ContinuousLaceParallelogram),
                                         this.CreateNewItem(ModuleSubTypes.Intarsia),
                                         this.CreateNewItem(ModuleSubTypes.ContinuousLaceParalleGram2),
                                         this.CreateNewItem(ModuleSubTypes.ContinuousLaceParallelWide),
                                         this.CreateNewItem(ModuleSubTypes.ContinuousLaceWideningSlant),
                                         this.CreateNewItem(ModuleSubTypes.ContinuousLacePicotBand),
                                         this.CreateNewItem(ModuleSubTypes.KmFrontBackCarriage),
                                         this.CreateNewItem(ModuleSubTypes.JacquardIntarsia),
                                         this.CreateNewItem(ModuleSubTypes.JacquardTuck),
                                         this.CreateNewItem(ModuleSubTypes.JacquardSlipstitch),
                                         this.CreateNewItem(ModuleSubTypes.JacquardFloats),
                                         this.CreateNewItem(ModuleSubTypes.JacquardPlanking),
                                         this.CreateNewItem(ModuleSubTypes.JacquardAppliqué),
                                         this.CreateNewItem(ModuleSubTypes.JacquardEyelets),
                                         this.CreateNewItem(ModuleSubTypes.DrawingAttributePartOfLayout),
                                         this.CreateNewItem(ModuleSubTypes.KmSynchro),
                                         this.CreateNewItem(ModuleSubTypes.KmCorrect),
                                         this.CreateNewItem(ModuleSubTypes.Bindoff),
                                         this.CreateNewItem(ModuleSubTypes.TuckStitch),
                                         this.CreateNewItem(ModuleSubTypes.TuckStitchRows),
                                         this.CreateNewItem(ModuleSubTypes.Creaties),
                                         this.CreateNewItem(ModuleSubTypes.Stretch),
                                         this.CreateNewItem(ModuleSubTypes.KwWidening),
                                         this.CreateNewItem(ModuleSubTypes.KwWideningAllGauge),
                                         this.CreateNewItem(ModuleSubTypes.KwWideningFontureTransfer),
                                         this.CreateNewItem(ModuleSubTypes.KwWideningSlippedTransfer),
                                         this.CreateNewItem(ModuleSubTypes.KwWideningSlippedFontureTransfer),
                                         this.CreateNewItem(ModuleSubTypes.KwStart),
                                         this.CreateNewItem(ModuleSubTypes.KwStartAllGauge),
                                         this.CreateNewItem(ModuleSubTypes.KwStartFontureTransfer),
                                         this.CreateNewItem(ModuleSubTypes.KwStartSlippedTransfer),
                                         this.CreateNewItem(ModuleSubTypes.KwStartSlippedFontureTransfer)
                                     };
        }

        internal sealed override IModuleSubTypesItemViewModel CreateNewItem(ModuleSubTypes value)
        {
            return new ModuleSubTypesItemViewModel(value);
        }

        public IReadOnlyList<IModuleSubTypesItemViewModel> DrawingAttributeTypes
        {
            get
            {
                // Each getter builds a new list on every call, so callers get a snapshot that will
                // not follow later changes to InternalItems.
                return this.InternalItems.Where(itm => itm.IsDrawingAttributeType).ToList();
            }
        }

        public IReadOnlyList<IModuleSubTypesItemViewModel> JacquardTypes
        {
            get
            {
                return this.InternalItems.Where(itm => itm.IsJacquardType).ToList();
            }
        }

        public IReadOnlyList<IModuleSubTypesItemViewModel> TechnicTypes
        {
            get
            {
                return this.InternalItems.Where(itm => itm.IsTechnicType).ToList();
            }
        }

        public IReadOnlyList<IModuleSubTypesItemViewModel> DesignTechnicTypes
        {
            get
            {
                return this.InternalItems.Where(itm => itm.IsDesignTechnicType).ToList();
            }
        }

        public IReadOnlyList<IModuleSubTypesItemViewModel> KwWideningTypes
        {
            get
            {
                return this.InternalItems.Where(itm => itm.IsKwWideningType).ToList();
            }
        }

        /// <summary>
        /// Returns the start group, the subtypes for which IsKwStartType is true.
        /// </summary>
        public IReadOnlyList<IModuleSubTypesItemViewModel> KwWStartTypes
        {
            get
            {
                return this.InternalItems.Where(itm => itm.IsKwStartType).ToList();
            }
        }

        /// <summary>
        /// Deliberately empty.
        /// </summary>
        protected override void SetBaseInformation()
        {
            return;
        }
    }
}
