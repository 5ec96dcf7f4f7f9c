using Phx.Basics.Entities;
using Phx.Business;
using Phx.Components.Business.Base;
using Phx.Components.Business.Exceptions;
using Phx.Components.Business.LineShape;
using Phx.Components.DataAccess;
using Phx.Components.DataAccess.Entities;
using Phx.Controls.Tables;
using Phx.Controls.Wpf.Interfaces;
using Phx.Convert.Machines;
using Phx.Convert.Machines.Grading;
using Phx.Convert.Machines.Grading.Stands;
using Phx.Convert.Postprocessors;
using Phx.Exceptions;
using Phx.IO;
using Phx.IO.Files;
using Phx.IO.Interfaces;
using Phx.Lib.CadFileParser.SFL.CurvedBands;
using Phx.Lib.CadFileParser.SFL.Stands;
using Phx.Motion.Interfaces;
using Phx.NC;
using Phx.NC.Entities;
using Phx.NC.IO.WriterLib;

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
