using Phx.Components.Data;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Repetition settings of an element; setting a factor raises ChangedRepetitionFactor.
/// </summary>
public interface IDrawingAttributeRepetitionElement
{
   /// <summary>
   /// Occurs when the factor for this repetition element was changed.
   /// </summary>
   event System.EventHandler ChangedRepetitionFactor;

   /// <summary>
   /// Sets the dimension.
   /// </summary>
   /// <param name="dimension">The dimension.</param>
   void SetDimension(Dimension<int> dimension);

   /// <summary>
   /// Gets if there a X repetition is needed.
   /// </summary>
   /// <value><c>true</c> if this instance is repetition x; otherwise, <c>false</c>.</value>
   bool IsRepetitionX { get; }

   /// <summary>
   /// Gets if there a Y repetition is needed.
   /// </summary>
   /// <value><c>true</c> if this instance is repetition y; otherwise, <c>false</c>.</value>
   bool IsRepetitionY { get; }

   /// <summary>
   /// Gets or sets the repetition factor.
   /// </summary>
   /// <value>The repetition factor.</value>
   Position<int> RepetitionFactor { get; set; }

   /// <summary>
   /// Gets or sets the repetition factor x.
   /// </summary>
   /// <value>The repetition factor x.</value>
   int RepetitionFactorX { get; set; }

   /// <summary>
   /// Gets or sets the repetition factor y.
   /// </summary>
   /// <value>The repetition factor y.</value>
   int RepetitionFactorY { get; set; }
}
