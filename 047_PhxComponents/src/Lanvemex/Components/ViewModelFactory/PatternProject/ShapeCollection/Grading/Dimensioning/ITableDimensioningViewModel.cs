#nullable enable

using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;

#region public interface ITableDimensioningViewModel
/// <summary>
/// Represents a reference to a dimensioning table.
/// </summary>
public interface ITableDimensioningViewModel : ITableRefBaseViewModel<ITableRefDimensioning, ITableItemRefDimensioning, ITableItemDimensioningViewModel>, ITableRefBaseViewModel
{
    /// <summary>
    /// Validates whether the correction in cm value is valid.
    /// </summary>
    Validator CorrectionInCmValidation { get; }

    /// <summary>
    /// Invalid when <see cref="Validator.ErrorMessage"/> != <see cref="string.Empty"/>
    /// </summary>
    Validator CorrectionInInchValidation { get; }

    /// <summary>
    /// Gets a <see cref="Validator"/>.
    /// </summary>
    Validator CorrectionInStitchesValidation { get; }

    /// <summary>
    /// Gets a <see cref="Validator"/>.
    /// </summary>
    Validator LengthInCmValidation { get; }

    /// <summary>
    /// Gets a <see cref="Validator"/>.
    /// </summary>
    Validator LengthInInchValidation { get; }
}
#endregion
