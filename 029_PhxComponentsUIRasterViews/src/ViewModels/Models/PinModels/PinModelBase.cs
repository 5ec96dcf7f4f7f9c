/*
 * Holds the state shared by every pin model: an editable comment and classification, a highlight
 * flag, and optional back-reference rectangles fixed at construction. Because the constructor is
 * internal, only types in this assembly can derive from this class directly.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;
public class PinModelBase
{
  internal PinModelBase(PinClassificationKind pinClassification, string comment, IEvidenceMessageDataBackReferenceRectangles evidenceMessageDataBackReferenceRectangles = null)
  {
    this.Comment = comment;
    this.PinClassification = pinClassification;
    this.EvidenceMessageDataBackReferenceRectangles = evidenceMessageDataBackReferenceRectangles;
  }

  public string Comment { get; set; }

  public IEvidenceMessageDataBackReferenceRectangles EvidenceMessageDataBackReferenceRectangles { get; }

  public PinClassificationKind PinClassification { get; set; }

  /// <summary>
  /// The constructor never sets this, so every pin starts out not highlighted.
  /// </summary>
  public bool IsHighlighted { get; set; }

  public enum PinClassificationKind
  {
    Comment,
    Warning,
    Error,
    Reference,

    /// <summary>
    /// The pin of an evidence message that is no error.
    /// </summary>
    Info
  };
    
}
