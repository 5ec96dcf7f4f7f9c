namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementSubTypes
{
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// One selectable subtype entry; the Is... properties sort it into the filtered groups that the
    /// repository exposes.
    /// </summary>
    public class ModuleSubTypesItemViewModel : StaticRepositoryItem<ModuleSubTypes>, IModuleSubTypesItemViewModel
    {
        public ModuleSubTypesItemViewModel(ModuleSubTypes moduleSubType)
        {
            this.Value = moduleSubType;
            this.SetLanguageDependentProperties();
            this.SetFixedProperties();
        }

        public bool IsDrawingAttributeType
        {
            get
            {
                return false /* other version: this.Value == ModuleSubTypes.DrawingAttributePartOfLayout (ModuleSubTypes holds no DrawingAttributePartOfLayout) */;
            }
        }

        /// <summary>
        /// Intarsia counts as a jacquard type here even though its display text comes from the
        /// KnittingElementSubTypes_ keys rather than the JacquardType_ keys.
        /// </summary>
        public bool IsJacquardType
        {
            get
            {
                switch (this.Value)
                {
                    // case ModuleSubTypes.Intarsia: (other version)
                    // case ModuleSubTypes.JacquardIntarsia: (other version)
                    // case ModuleSubTypes.JacquardTuck: (other version)
                    // case ModuleSubTypes.JacquardSlipstitch: (other version)
                    // case ModuleSubTypes.JacquardFloats: (other version)
                    // case ModuleSubTypes.JacquardPlanking: (other version)
                    // case ModuleSubTypes.JacquardAppliqué: (other version)
                    // case ModuleSubTypes.JacquardEyelets: (other version)
                    //     return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsDesignTechnicType
        {
            get
            {
                switch (this.Value)
                {
                    // case ModuleSubTypes.Creaties: (other version)
                    // case ModuleSubTypes.Stretch: (other version)
                    //     return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsKwWideningType
        {
            get
            {
                switch (this.Value)
                {
                    // case ModuleSubTypes.KwWidening: (other version)
                    // case ModuleSubTypes.KwWideningAllGauge: (other version)
                    // case ModuleSubTypes.KwWideningFontureTransfer: (other version)
                    // case ModuleSubTypes.KwWideningSlippedTransfer: (other version)
                    // case ModuleSubTypes.KwWideningSlippedFontureTransfer: (other version)
                    //     return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsKwStartType
        {
            get
            {
                switch (this.Value)
                {
                    // case ModuleSubTypes.KwStart: (other version)
                    // case ModuleSubTypes.KwStartAllGauge: (other version)
                    // case ModuleSubTypes.KwStartFontureTransfer: (other version)
                    // case ModuleSubTypes.KwStartSlippedTransfer: (other version)
                    // case ModuleSubTypes.KwStartSlippedFontureTransfer: (other version)
                    //     return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// A subtype can match none of these groups, as None and DrawingAttributePartOfLayout do
        /// for this one; such entries are then left out of every filtered list except their own.
        /// </summary>
        public bool IsTechnicType
        {
            get
            {
                switch (this.Value)
                {
                    // case ModuleSubTypes.Ajour: (other version)
                    // case ModuleSubTypes.AjourNL: (other version)
                    // case ModuleSubTypes.Crimp: (other version)
                    // case ModuleSubTypes.CrimpNL: (other version)
                    // case ModuleSubTypes.Stepwidening: (other version)
                    // case ModuleSubTypes.StepwidneingNL: (other version)
                    // case ModuleSubTypes.Codes: (other version)
                    // case ModuleSubTypes.CodesNL: (other version)
                    // case ModuleSubTypes.StitchTransfer: (other version)
                    // case ModuleSubTypes.StitchTransferNL: (other version)
                    // case ModuleSubTypes.RawProgram: (other version)
                    // case ModuleSubTypes.Letters: (other version)
                    // case ModuleSubTypes.Numbers: (other version)
                    // case ModuleSubTypes.Points: (other version)
                    // case ModuleSubTypes.Lines: (other version)
                    // case ModuleSubTypes.ContinuousLaceDivided: (other version)
                    // case ModuleSubTypes.ContinuousLaceWideningDivided: (other version)
                    // case ModuleSubTypes.ContinuousLaceParallelogram: (other version)
                    // case ModuleSubTypes.ContinuousLaceParalleGram2: (other version)
                    // case ModuleSubTypes.ContinuousLaceParallelWide: (other version)
                    // case ModuleSubTypes.ContinuousLaceWideningSlant: (other version)
                    // case ModuleSubTypes.ContinuousLacePicotBand: (other version)
                    // case ModuleSubTypes.KmFrontBackCarriage: (other version)
                    // case ModuleSubTypes.KmSynchro: (other version)
                    // case ModuleSubTypes.KmCorrect: (other version)
                    // case ModuleSubTypes.Bindoff: (other version)
                    // case ModuleSubTypes.TuckStitch: (other version)
                    // case ModuleSubTypes.TuckStitchRows: (other version)
                    //     return true;
                    default:
                        return false;
                }
            }
        }

        protected sealed override void SetLanguageDependentProperties()
        {
            // Stays empty for any value not listed in the switch, such as
            // DrawingAttributePartOfLayout, so those values show their enum name untranslated.
            var strIndex = string.Empty;

            switch (this.Value)
            {
                case ModuleSubTypes.Undefined:
                    // Returns early so None shows as blank and never reaches the translation
                    // lookup.
                    this.DisplayText = string.Empty;
                    return;
                // case ModuleSubTypes.Intarsia: (other version)
                // case ModuleSubTypes.Ajour: (other version)
                // case ModuleSubTypes.AjourNL: (other version)
                // case ModuleSubTypes.Crimp: (other version)
                // case ModuleSubTypes.CrimpNL: (other version)
                // case ModuleSubTypes.Stepwidening: (other version)
                // case ModuleSubTypes.StepwidneingNL: (other version)
                // case ModuleSubTypes.Codes: (other version)
                // case ModuleSubTypes.CodesNL: (other version)
                // case ModuleSubTypes.StitchTransfer: (other version)
                // case ModuleSubTypes.StitchTransferNL: (other version)
                // case ModuleSubTypes.RawProgram: (other version)
                // case ModuleSubTypes.Letters: (other version)
                // case ModuleSubTypes.Numbers: (other version)
                // case ModuleSubTypes.Points: (other version)
                // case ModuleSubTypes.Lines: (other version)
                // case ModuleSubTypes.ContinuousLaceDivided: (other version)
                // case ModuleSubTypes.ContinuousLaceWideningDivided: (other version)
                // case ModuleSubTypes.ContinuousLaceParallelogram: (other version)
                // case ModuleSubTypes.ContinuousLaceParalleGram2: (other version)
                // case ModuleSubTypes.ContinuousLaceParallelWide: (other version)
                // case ModuleSubTypes.ContinuousLaceWideningSlant: (other version)
                // case ModuleSubTypes.ContinuousLacePicotBand: (other version)
                // case ModuleSubTypes.KmFrontBackCarriage: (other version)
                // case ModuleSubTypes.KmSynchro: (other version)
                // case ModuleSubTypes.KmCorrect: (other version)
                // case ModuleSubTypes.Bindoff: (other version)
                // case ModuleSubTypes.TuckStitch: (other version)
                // case ModuleSubTypes.TuckStitchRows: (other version)
                // case ModuleSubTypes.KwWidening: (other version)
                // case ModuleSubTypes.KwWideningAllGauge: (other version)
                // case ModuleSubTypes.KwWideningFontureTransfer: (other version)
                // case ModuleSubTypes.KwWideningSlippedTransfer: (other version)
                // case ModuleSubTypes.KwWideningSlippedFontureTransfer: (other version)
                // case ModuleSubTypes.KwStart: (other version)
                // case ModuleSubTypes.KwStartAllGauge: (other version)
                // case ModuleSubTypes.KwStartFontureTransfer: (other version)
                // case ModuleSubTypes.KwStartSlippedTransfer: (other version)
                // case ModuleSubTypes.KwStartSlippedFontureTransfer: (other version)
                //     // For example, Ajour gives the key "KnittingElementSubTypes_Ajour".
                //     strIndex = "KnittingElementSubTypes_" + this.Value.ToString();
                //     break;
                // case ModuleSubTypes.JacquardIntarsia: (other version)
                // case ModuleSubTypes.JacquardTuck: (other version)
                // case ModuleSubTypes.JacquardSlipstitch: (other version)
                // case ModuleSubTypes.JacquardFloats: (other version)
                // case ModuleSubTypes.JacquardPlanking: (other version)
                // case ModuleSubTypes.JacquardAppliqué: (other version)
                // case ModuleSubTypes.JacquardEyelets: (other version)
                // case ModuleSubTypes.Creaties: (other version)
                // case ModuleSubTypes.Stretch: (other version)
                //     // The "Jacquard" part is removed from the name, so JacquardTuck looks up
                //     // "JacquardType_Tuck". Creaties and Stretch contain no "Jacquard" and keep
                //     // their full names, giving "JacquardType_Creaties" and "JacquardType_Stretch".
                //     strIndex = "JacquardType_" + this.Value.ToString().Replace("Jacquard", string.Empty);
                //     break;
            }

            this.DisplayText = string.IsNullOrEmpty(strIndex) ? this.Value.ToString() : Translation[strIndex].ToString();
        }

        /// <summary>
        /// Deliberately empty, because subtypes have no icons.
        /// </summary>
        protected sealed override void SetFixedProperties()
        {
        }
    }
}
