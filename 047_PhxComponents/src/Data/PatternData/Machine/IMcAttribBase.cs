/*
 * Declares the machine attribute contract: descriptive values such as names, file names, numeric
 * identifiers and capability flags, some settable and some read-only, plus a DataChanged event
 * that carries McBaseProperties and CopyTo for transferring values to another instance. The nested
 * NeedlebedDistances class groups five double gap values with a comment string and copies them
 * itself, so callers can duplicate a distance set without going through the interface.
 */
using System;

namespace Phx.Components.Data.PatternData.Machine
{
    public interface IMcAttribBase : IDataContractRef, Contracts.ITableYcAndTechnicPresenter
    {
        event EventHandler<EventArgs<McBaseProperties>> DataChanged;
        string TypeName { get; set; }
        string DalranixTypeName { get; }
        string FileName { get; set; }
        string FileNameConfigurationTemplate { get; set; }
        string FileNameKwConfigurationTemplate { get; set; }
        string FullName { get; }
        string McOsVersion { get; set; }

        int NameServerId { get; set; }
        string Annotations { get; }

        int DalranixMcId { get; }
        int DkNo { get; }

        int ClassId { get; }
        int GenerationId { get; }
        int ComponentType { get; }
        string CPU { get; }
        int CPUVersion { get; }
        bool IsKnitAndWear { get; }
        bool IsNotSupported { get; }
        bool IsDesignMachine { get; }
        bool IsNeedleBedGapAdjustable { get; }
        NeedlebedDistances NeedlebedDistancesForCurrentGauge { get; }
        NeedleSelectionType NeedleSelection { get; }
        bool IsClientMachine { get; set; }
        void CopyTo(IMcAttribBase destination);


        public class NeedlebedDistances
        {
            public double CombGapSmall { get; set; }
            public double CombGapMedium { get; set; }
            public double CombGapLarge { get; set; }
            public double CarriageMoveGapMin { get; set; }
            public double CarriageMoveGapMax { get; set; }
            public string Comment { get; set; }
            /// <summary>
            /// Overwrites all six properties of target with this instance's values, so target ends
            /// up equal field by field; target must not be null, because the first assignment
            /// dereferences it.
            /// </summary>
            public void CopyTo(NeedlebedDistances target)
            {
                target.CombGapSmall = CombGapSmall;
                target.CombGapMedium = CombGapMedium;
                target.CombGapLarge = CombGapLarge;
                target.CarriageMoveGapMin = CarriageMoveGapMin;
                target.CarriageMoveGapMax = CarriageMoveGapMax;
                target.Comment = Comment;
            }
        }
    }
}
