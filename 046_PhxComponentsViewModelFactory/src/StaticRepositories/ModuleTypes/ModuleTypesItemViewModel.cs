/*
 * Wraps one ModuleTypes value as a list item with a translated display text and, for most module
 * types, a pair of icon resource names. The constructor stores the value first, then fills in the
 * language-dependent text, then the fixed icon names. Both setters read Value, so that order must
 * stay.
 */
namespace Phx.Components.ViewModelFactory.StaticRepositories.ModuleTypes
{
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.ViewModelFactory.Base;

    public class ModuleTypesItemViewModel : StaticRepositoryItem<Phx.Components.Data.PatternData.KnittingElements.ModuleTypes>, IModuleTypesItemViewModel
    {
        public ModuleTypesItemViewModel(Phx.Components.Data.PatternData.KnittingElements.ModuleTypes moduleType)
        {
            this.Value = moduleType;
            // Value must be assigned before this call and the next, because both switch on it or
            // format it.
            this.SetLanguageDependentProperties();
            this.SetFixedProperties();
        }

        protected sealed override void SetLanguageDependentProperties()
        {
            // The enum member's name is the translation key, so DrawingModule looks up
            // "DrawingModule"; renaming an enum member changes which text is found.
            this.DisplayText = Translation[this.Value.ToString()].ToString();
        }

        protected sealed override void SetFixedProperties()
        {
            // Each handled case sets a base icon name and derives the white variant by appending
            // "_White", so DrawingModule gives "DrawingModule16" and "DrawingModule16_White".
            switch (this.Value)
            {
                // case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.Dummy: (other version)
                //     this.IndicatorIconResource = "Dummy16";
                //     this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                //     break;
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.DrawingModule:
                    this.IndicatorIconResource = "DrawingModule16";
                    this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                    break;
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.TechnicModule:
                    this.IndicatorIconResource = "TechnicModule16";
                    this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                    break;
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.StartElement:
                    this.IndicatorIconResource = "StartElement16";
                    this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                    break;
                // WideningFormModule uses the generic "Shape16" icon rather than one named after
                // itself.
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.WideningFormModule:
                // case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.WideningRandBASt: (other version)
                // case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.Decrease: (other version)
                // case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.End: (other version)
                // case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.LooseCast: (other version)
                    this.IndicatorIconResource = "Shape16";
                    this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                    break;
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.JacquardElement:
                    this.IndicatorIconResource = "JacquardModule16";
                    this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                    break;
                // DesignTechnicModule shares the "TechnicModule16" icon pair with TechnicModule,
                // so the two look alike in lists.
                case Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.DesignTechnicModule:
                    this.IndicatorIconResource = "TechnicModule16";
                    this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                    break;
                // Values without a case of their own get no icon names from this method, because
                // the condition below is the constant false and its body never runs.
                default:
                    if (false) // this.Value > Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.LooseCast && this.Value < Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.JacquardElement (other version: no LooseCast here)
                    {
                        this.IndicatorIconResource = "Dummy16";
                        this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
                    }

                    break;
            }
        }
    }
}
