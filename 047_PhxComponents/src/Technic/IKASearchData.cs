using System;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    /// <remarks>Same Interface</remarks>
    [Guid("99ECBAF7-F848-45C1-9CE7-10430A4249CE")]
    public interface IKASearchData
    {
        /// <summary><para>If ke modul, Is the modul key of the KE. Invalid keys are not accepted.</para></summary>
        KeKey16 ModKey { get; set; }
        /// <summary>
        /// Visual row where the search starts.
        /// </summary>
        int VisualRow { get; set; }
        /// <summary><para>If ke it has a start form then length narrowing widening.</para></summary>
        int LengthNarrowingWidening { get; set; }
        /// <summary>
        /// IsBelow and IsBelow2 go with CoverWidth and CoverWidth2 respectively, for the first and
        /// second shape.
        /// </summary>
        bool IsBelow { get; set; }
        bool IsBelow2 { get; set; }
        ShapeSteppingDirection ShapeStepDirection { get; set; }
        AttribSide Side { get; set; }
        /// <summary>
        /// A null nullable criterion means that attribute is not searched on.
        /// </summary>
        byte? CoverWidth { get; set; }
        byte? CoverWidth2 { get; set; }
        CompareAttribut? Comparison { get; set; }
        UInt16? DistanceAttributeValue { get; set; }
        byte? AttribNeck { get; set; }
        KwLayer? Layer { get; set; }

        /// <summary>
        /// Restricts the search to this module type.
        /// </summary>
        ModuleTypes ModuleType { get; set; }

        /// <summary>
        /// Fills kaSearchDataOut from the module and its form flags; returns false if no search
        /// data can be derived.
        /// </summary>
        bool GetSearchDatas(IRegionizedModuleData keElementData, FormFlags formFlags, IKASearchData kaSearchDataOut);
    }
}
