using Phx.Components.Business;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

namespace Phx.Components.UI.GksViews.Common.Interfaces;

/// <summary>
/// Grading point state shared by the shape views. The Has*Dependency flags mark which kinds of
/// dependency apply to the point.
/// </summary>
public interface IGksGradingPoint : IZIndexed
{
    ITableItemGradingPointViewModel TableItemGradingPointViewModel { get; }

    bool HasHorizontalSymmetryAxis { get; set; }
    bool HasVerticalSymmetryAxis { get; set; }

    /// <summary>
    /// True if this grading point is the last one.
    /// </summary>
    bool IsLastGradingPoint { get; set; }
    /// <summary>
    /// Says which side of the vertical axis the point lies on. Echo lookup uses it to pair a point
    /// with its partner on the same half.
    /// </summary>
    bool IsCurrentPointLocationLeftHalf { get; set; }
    bool IsRemovable { get; set; }

    /// <summary>
    /// Absolute position, measured either in cm or in stitches.
    /// </summary>
    System.Windows.Point AbsolutePositionInCmOrStitches { get; set; }

    /// <summary>
    /// True if this point is mirrored on an optional axis 
    /// The visual will not be displayed.
    /// </summary>
    bool IsMirroredOnOptionalAxis { get; set; }

    /// <summary>
    /// True if this point is mirrored on vertical 
    /// axis of symmetry located in the origin. The 
    /// visual will not be displayed.
    /// </summary>
    bool IsMirroredOnVerticalOriginAxis { get; set; }

    /// <summary>
    /// This property indicates the fixed direction type (FixedDirectionType) of the group to which this point belongs, 
    /// or NotSet if the standard setting should apply.
    /// </summary>
    FixedDirectionType FixedDirectionTypeOfGroup { get; set; }

    /// <summary>
    /// This property indicates the fixed direction type (FixedDirectionType) of this point, or NotSet if the property FixedDirectionTypeOfGroup or the standard setting should apply.
    /// </summary>
    FixedDirectionType FixedDirectionTypeOfPoint { get; set; }

    /// <summary>
    /// This property indicates the fixed direction type (FixedDirectionType) of this point when moved in a group with fixed direction type.
    /// </summary>
    FixedDirectionType FixedDirectionTypeOfRelativeMovingInsideGroup { get; set; }
    /// <summary>
    /// Dependency flags set on the point. This interface stores them and does not enforce them.
    /// </summary>
    bool HasAxisDependency { get; set; }
    bool HasHorizontalOrientationDependency { get; set; }
    bool HasMirroringDependency { get; set; }
    bool HasPositionDependency { get; set; }
    bool HasVerticalOrientationDependency { get; set; }
}
