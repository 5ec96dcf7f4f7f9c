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
                                         // this.CreateNewItem(ModuleSubTypes.Ajour), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.AjourNL), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.Crimp), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.CrimpNL), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.Stepwidening), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.StepwidneingNL), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.Codes), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.CodesNL), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.StitchTransfer), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.StitchTransferNL), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.RawProgram), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.Letters), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.Numbers), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.Points), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.Lines), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.ContinuousLaceDivided), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.ContinuousLaceWideningDivided), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.ContinuousLaceParallelogram), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.Intarsia), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.ContinuousLaceParalleGram2), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.ContinuousLaceParallelWide), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.ContinuousLaceWideningSlant), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.ContinuousLacePicotBand), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.KmFrontBackCarriage), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.JacquardIntarsia), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.JacquardTuck), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.JacquardSlipstitch), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.JacquardFloats), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.JacquardPlanking), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.JacquardAppliqué), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.JacquardEyelets), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.DrawingAttributePartOfLayout), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.KmSynchro), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.KmCorrect), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.Bindoff), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.TuckStitch), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.TuckStitchRows), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.Creaties), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.Stretch), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.KwWidening), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.KwWideningAllGauge), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.KwWideningFontureTransfer), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.KwWideningSlippedTransfer), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.KwWideningSlippedFontureTransfer), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.KwStart), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.KwStartAllGauge), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.KwStartFontureTransfer), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.KwStartSlippedTransfer), (other version)
                                         // this.CreateNewItem(ModuleSubTypes.KwStartSlippedFontureTransfer) (other version)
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
