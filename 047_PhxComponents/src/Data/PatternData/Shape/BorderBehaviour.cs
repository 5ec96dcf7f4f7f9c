namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Chooses whether the border width counts inside or outside the shape outline. This changes
    /// the outer size of the shape.
    /// </summary>
    public enum BorderBehaviour
    {
        /// <summary>
        /// Kantenverhalten Innen    
        ///
        /// Der optionale Rand liegt innerhalb des Gestricktes.
        /// Also verbleibt die graphische Begrenzung der Shape ohne Rand.
        /// </summary>
        BorderInside,

        /// <summary>
        /// Kantenverhalten Außen   
        /// 
        /// Der optionale Rand liegt außerhalb des Gestricktes.
        /// Also umfasst die graphische Begrenzung der Shape den Rand.
        /// </summary>
        BorderOutside,
    }
}
