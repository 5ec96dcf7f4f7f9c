using System;
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Business.LineShape;
using Newtonsoft.Json;

namespace Phx.Components.Business
{
    /// <summary>
    /// Provides all Phoenix business methods for the REARRANGE process parts of
    /// Grading and Line Shape processes in an application shell.
    /// </summary>
    internal class RearrangeBusinessForGrading :
        RearrangeBusinessBase,
        IRearrangeBusinessForGrading
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RearrangeBusinessForGrading"/>
        /// class.
        /// </summary>
        /// <param name="shaping">The shaping object.</param> 
        internal RearrangeBusinessForGrading(ShapingGrading shaping) : base(shaping)
        {
        }

    #region Convenient properties

        /// <summary>
        /// Gets the parent shaping object.
        /// </summary>
        public new ShapingGrading Shaping => base.Shaping as ShapingGrading;
 
    #endregion

    }
}
