/*
 * Chooses the template for each main container of the setup editor by testing the item's type in a
 * fixed order and returning the matching property. The templates are assigned from outside, and a
 * property left unset returns null for its type. Comment containers are resolved in two steps:
 * first the comment base type, then its listed subtypes. Any unrecognised item or null gets null,
 * without calling the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.TemplateSelector;

public class MainContainerItemTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Each property holds the template shown for one container type. They are read only when
    /// SelectTemplate runs, so changing one affects templates chosen after the change.
    /// </summary>
    public DataTemplate TakeDownDataTemplate
    {
        get;
        set;
    }

    public DataTemplate YarnCarrierDataTemplate
    {
        get;
        set;
    }

    public DataTemplate StitchLengthDataTemplate
    {
        get;
        set;
    }

    public DataTemplate CarriageSpeedDataTemplate
    {
        get;
        set;
    }

    public DataTemplate CycleDataTemplate
    {
        get;
        set;
    }

    public DataTemplate ColumnCycleDataTemplate
    {
        get;
        set;
    }

    public DataTemplate ColorDataTemplate
    {
        get;
        set;
    }

    public DataTemplate StitchDensityDataTemplate
    {
        get;
        set;
    }

    public DataTemplate SintralDataTemplate
    {
        get;
        set;
    }

    public DataTemplate RackingCorrectionDataTemplate
    {
        get;
        set;
    }

    public DataTemplate CommentDataTemplate
    {
        get;
        set;
    }

    public DataTemplate PatternCommentDataTemplate
    {
        get;
        set;
    }

    public DataTemplate ShapeCommentDataTemplate
    {
        get;
        set;
    }

    public DataTemplate PatternElementCommentDataTemplate
    {
        get;
        set;
    }

    public DataTemplate KnittingElementCommentDataTemplate
    {
        get;
        set;
    }

    public DataTemplate HoldDownDataTemplate
    {
        get;
        set;
    }

    public DataTemplate PresserFootCorrectionDataTemplate
    {
        get;
        set;
    }

    public DataTemplate FournisseurDataTemplate
    {
        get;
        set;
    }

    public DataTemplate YarnMeasureWheelDataTemplate
    {
        get;
        set;
    }

    public DataTemplate NeedleBedDistanceDataTemplate
    {
        get;
        set;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // Carriage speed is tested first. Because "is" also matches derived types, an item that
        // passes two of these tests gets the template of the earlier one.
        if (item is CarriageSpeedContainerViewModel)
        {
            return CarriageSpeedDataTemplate;
        }
        // All comment containers enter this branch, and the nested tests below pick the specific
        // kind.
        if (item is CommentContainerViewModel commentContainerViewModel)
        {
            // The subtypes are tested in this order, so a comment container matching more than one
            // of them gets the first matching template.
            if (commentContainerViewModel is PatternCommentContainerViewModel)
            {
                return PatternCommentDataTemplate;
            }
            if (commentContainerViewModel is ShapeCommentContainerViewModel)
            {
                return ShapeCommentDataTemplate;
            }
            if (commentContainerViewModel is KnittingElementCommentContainerViewModel)
            {
                return KnittingElementCommentDataTemplate;
            }
            if (commentContainerViewModel is PatternElementCommentContainerViewModel)
            {
                return PatternElementCommentDataTemplate;
            }
            // A comment container that is none of the four listed kinds gets the generic comment
            // template.
            return CommentDataTemplate;
        }
        if (item is CycleContainerViewModel)
        {
            return CycleDataTemplate;
        }
        if (item is ColumnCycleContainerViewModel)
        {
            return ColumnCycleDataTemplate;
        }
        if (item is ColorContainerViewModel)
        {
            return ColorDataTemplate;
        }
        if (item is StitchDensityContainerViewModel)
        {
            return StitchDensityDataTemplate;
        }
        if (item is SintralContainerViewModel)
        {
            return SintralDataTemplate;
        }
        if (item is RackingCorrectionContainerViewModel)
        {
            return RackingCorrectionDataTemplate;
        }
        if (item is StitchLengthContainerViewModel)
        {
            return StitchLengthDataTemplate;
        }
        if (item is TakeDownContainerViewModel)
        {
            return TakeDownDataTemplate;
        }
        if (item is YarnCarrierContainerViewModel)
        {
            return YarnCarrierDataTemplate;
        }
        if (item is PresserFootCorrectionContainerViewModel)
        {
            return PresserFootCorrectionDataTemplate;
        }
        if (item is FournisseurContainerViewModel)
        {
            return FournisseurDataTemplate;
        }
        if (item is YarnMeasureWheelContainerViewModel)
        {
            return YarnMeasureWheelDataTemplate;
        }
        if (item is NeedleBedDistanceContainerViewModel)
        {
            return NeedleBedDistanceDataTemplate;
        }
        // Unknown types and null return null here, without calling the base selector, and no
        // template is applied.
        return null;
    }
}
