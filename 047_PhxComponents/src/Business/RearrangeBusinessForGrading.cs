using System;
using Phx.Basics.Entities;
using Phx.Business;
using Phx.Components.DataAccess.Values;
using Phx.Components.Business.Base;
using Phx.Components.Business.Exceptions;
using Phx.Components.Business.Grading;
using Phx.Components.Business.LineShape;
using Phx.Components.DataAccess;
using Phx.Components.DataAccess.Entities;
using Phx.Controls.Tables;
using Phx.Controls.Wpf.Interfaces;
using Phx.Convert.Machines;
using Phx.Convert.Machines.Grading;
using Phx.Convert.Machines.Grading.Stands;
using Phx.Convert.Postprocessors;
using Phx.Convert.Postprocessors.Modules;
using Phx.Exceptions;
using Phx.IO;
using Phx.IO.Files;
using Phx.IO.Interfaces;
using Phx.Lib.CadFileParser.SFL;
using Phx.Lib.CadFileParser.SFL.CurvedBands;
using Phx.Lib.CadFileParser.SFL.Stands;
using Phx.Motion.Interfaces;
using Phx.NC;
using Phx.NC.Entities;
using Phx.NC.IO.Writer;
using Newtonsoft.Json;
using static Phx.Convert.Machines.Grading.BandGradingAttributes;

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
