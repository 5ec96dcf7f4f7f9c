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
                return this.Value == ModuleSubTypes.DrawingAttributePartOfLayout;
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
                    case ModuleSubTypes.Intarsia:
                    case ModuleSubTypes.JacquardIntarsia:
                    case ModuleSubTypes.JacquardTuck:
                    case ModuleSubTypes.JacquardSlipstitch:
                    case ModuleSubTypes.JacquardFloats:
                    case ModuleSubTypes.JacquardPlanking:
                    case ModuleSubTypes.JacquardAppliqué:
                    case ModuleSubTypes.JacquardEyelets:
                        return true;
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
                    case ModuleSubTypes.Creaties:
                    case ModuleSubTypes.Stretch:
                        return true;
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
                    case ModuleSubTypes.KwWidening:
                    case ModuleSubTypes.KwWideningAllGauge:
                    case ModuleSubTypes.KwWideningFontureTransfer:
                    case ModuleSubTypes.KwWideningSlippedTransfer:
                    case ModuleSubTypes.KwWideningSlippedFontureTransfer:
                        return true;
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
                    case ModuleSubTypes.KwStart:
                    case ModuleSubTypes.KwStartAllGauge:
                    case ModuleSubTypes.KwStartFontureTransfer:
                    case ModuleSubTypes.KwStartSlippedTransfer:
                    case ModuleSubTypes.KwStartSlippedFontureTransfer:
                        return true;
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
                    case ModuleSubTypes.Ajour:
                    case ModuleSubTypes.AjourNL:
                    case ModuleSubTypes.Crimp:
                    case ModuleSubTypes.CrimpNL:
                    case ModuleSubTypes.Stepwidening:
                    case ModuleSubTypes.StepwidneingNL:
                    case ModuleSubTypes.Codes:
                    case ModuleSubTypes.CodesNL:
                    case ModuleSubTypes.StitchTransfer:
                    case ModuleSubTypes.StitchTransferNL:
                    case ModuleSubTypes.RawProgram:
                    case ModuleSubTypes.Letters:
                    case ModuleSubTypes.Numbers:
                    case ModuleSubTypes.Points:
                    case ModuleSubTypes.Lines:
                    case ModuleSubTypes.ContinuousLaceDivided:
                    case ModuleSubTypes.ContinuousLaceWideningDivided:
                    case ModuleSubTypes.ContinuousLaceParallelogram:
                    case ModuleSubTypes.ContinuousLaceParalleGram2:
                    case ModuleSubTypes.ContinuousLaceParallelWide:
                    case ModuleSubTypes.ContinuousLaceWideningSlant:
                    case ModuleSubTypes.ContinuousLacePicotBand:
                    case ModuleSubTypes.KmFrontBackCarriage:
                    case ModuleSubTypes.KmSynchro:
                    case ModuleSubTypes.KmCorrect:
                    case ModuleSubTypes.Bindoff:
                    case ModuleSubTypes.TuckStitch:
                    case ModuleSubTypes.TuckStitchRows:
                        return true;
                    default:
                        return false;
                }
            }
        }

        protected sealed override void SetLanguageDependentProperties()
        {
            // Stays empty for any value not listed in the switch, such as
            // DrawingAttributePartOfLayout, so those values are looked up under an empty key.
            var strIndex = string.Empty;

            switch (this.Value)
            {
                case ModuleSubTypes.Undefined:
                    // Returns early so None shows as blank and never reaches the translation
                    // lookup.
                    this.DisplayText = string.Empty;
                    return;
                case ModuleSubTypes.Intarsia:
                case ModuleSubTypes.Ajour:
                case ModuleSubTypes.AjourNL:
                case ModuleSubTypes.Crimp:
                case ModuleSubTypes.CrimpNL:
                case ModuleSubTypes.Stepwidening:
                case ModuleSubTypes.StepwidneingNL:
                case ModuleSubTypes.Codes:
                case ModuleSubTypes.CodesNL:
                case ModuleSubTypes.StitchTransfer:
                case ModuleSubTypes.StitchTransferNL:
                case ModuleSubTypes.RawProgram:
                case ModuleSubTypes.Letters:
                case ModuleSubTypes.Numbers:
                case ModuleSubTypes.Points:
                case ModuleSubTypes.Lines:
                case ModuleSubTypes.ContinuousLaceDivided:
                case ModuleSubTypes.ContinuousLaceWideningDivided:
                case ModuleSubTypes.ContinuousLaceParallelogram:
                case ModuleSubTypes.ContinuousLaceParalleGram2:
                case ModuleSubTypes.ContinuousLaceParallelWide:
                case ModuleSubTypes.ContinuousLaceWideningSlant:
                case ModuleSubTypes.ContinuousLacePicotBand:
                case ModuleSubTypes.KmFrontBackCarriage:
                case ModuleSubTypes.KmSynchro:
                case ModuleSubTypes.KmCorrect:
                case ModuleSubTypes.Bindoff:
                case ModuleSubTypes.TuckStitch:
                case ModuleSubTypes.TuckStitchRows:
                case ModuleSubTypes.KwWidening:
                case ModuleSubTypes.KwWideningAllGauge:
                case ModuleSubTypes.KwWideningFontureTransfer:
                case ModuleSubTypes.KwWideningSlippedTransfer:
                case ModuleSubTypes.KwWideningSlippedFontureTransfer:
                case ModuleSubTypes.KwStart:
                case ModuleSubTypes.KwStartAllGauge:
                case ModuleSubTypes.KwStartFontureTransfer:
                case ModuleSubTypes.KwStartSlippedTransfer:
                case ModuleSubTypes.KwStartSlippedFontureTransfer:
                    // For example, Ajour gives the key "KnittingElementSubTypes_Ajour".
                    strIndex = "KnittingElementSubTypes_" + this.Value.ToString();
                    break;
                case ModuleSubTypes.JacquardIntarsia:
                case ModuleSubTypes.JacquardTuck:
                case ModuleSubTypes.JacquardSlipstitch:
                case ModuleSubTypes.JacquardFloats:
                case ModuleSubTypes.JacquardPlanking:
                case ModuleSubTypes.JacquardAppliqué:
                case ModuleSubTypes.JacquardEyelets:
                case ModuleSubTypes.Creaties:
                case ModuleSubTypes.Stretch:
                    // The "Jacquard" part is removed from the name, so JacquardTuck looks up
                    // "JacquardType_Tuck". Creaties and Stretch contain no "Jacquard" and keep
                    // their full names, giving "JacquardType_Creaties" and "JacquardType_Stretch".
                    strIndex = "JacquardType_" + this.Value.ToString().Replace("Jacquard", string.Empty);
                    break;
            }

            this.DisplayText = Translation[strIndex].ToString();
        }

        /// <summary>
        /// Deliberately empty, because subtypes have no icons.
        /// </summary>
        protected sealed override void SetFixedProperties()
        {
        }
    }
}
