using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData;

/// <summary>
/// Defines the table references of <see cref="IFormData" />.
/// </summary>
public interface IFormDataTablePresenter
{
    /// <summary>
    /// The three table references are declared NotNull, so consumers may dereference them without a
    /// check.
    /// </summary>
    [NotNull]
    ITableRefFormBorderColor TableFormBorderColor { get; }

    [NotNull]
    ITableRefFormPiece TableFormPiece { get; }

    [NotNull]
    ITableRefFormMarks TableFormMarks { get; }
}
