using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;

namespace Phx.Components.Business
{
    /// <summary>
    /// Provides all Phoenix business methods for the REARRANGE process parts of
    /// Grading and Line Shape processes in an application shell.
    /// </summary>
    internal class RearrangeBusinessForLineShape :
        RearrangeBusinessBase,
        IRearrangeBusinessForLineShape
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RearrangeBusinessForLineShape"/>
        /// class.
        /// </summary>
        /// <param name="shaping">The shaping object.</param> 
        internal RearrangeBusinessForLineShape(ShapingLineShape shaping) : base(shaping)
        {
        }
        #endregion

        #region Convenient properties

        /// <summary>
        /// Gets the parent shaping object.
        /// </summary>
        public new ShapingLineShape Shaping => base.Shaping as ShapingLineShape;                
        #endregion
    }
}
