using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    /// <summary>
    /// Read-only wrapper over the needle bed attribute; it subscribes to no data events, so values
    /// refresh only when the attribute is swapped.
    /// </summary>
    public class MachineNeedleBedViewModel : BindingBase, IMachineNeedleBedViewModel
    {
        public MachineNeedleBedViewModel(MachineDataViewModel parentViewModel, IMcAttribNeedleBed dataAttribute)
        {
            ParentViewModel = parentViewModel;
            DataAttribute = dataAttribute;
        }

        #region IMcAttribNeedleBed Members

        /// <summary>
        /// contains the count of needle bed sections (0, 1 or 2);
        /// </summary>
        public int Count
        {
            get { return DataAttribute.Count; }
        }

        /// <summary>
        /// Gets the data attribute interface.
        /// </summary>
        public IMcAttribNeedleBed DataAttribute { get; private set; }

        /// <summary>
        /// Flag for rack-and-rack-transfer availablility
        /// </summary>
        public bool HasRRTransferRacking
        {
            get { return DataAttribute.HasRRTransferRacking; }
        }

        /// <summary>
        /// Indicates if the additional bed can be divided at all
        /// </summary>
        public bool IsAdditionalBedDivisible
        {
            get { return DataAttribute.IsAdditionalBedDivisible; }
        }

        /// <summary>
        /// True if Holding down sinkers is Available
        /// </summary>
        public bool IsHoldingDownSinkerAvailable
        {
            get { return DataAttribute.IsHoldingDownSinkerAvailable; }
        }

        /// <summary>
        /// True if Holding down sinkers are to be moved
        /// </summary>
        public bool IsHoldingDownSinkerToControl
        {
            get { return DataAttribute.IsHoldingDownSinkerToControl; }
        }

        /// <summary>
        /// if true the sinker transfer will be made with vectors (for presetting during the racking operation)
        /// </summary>
        public bool IsHoldingDownSinkerToControlWithVector
        {
            get { return DataAttribute.IsHoldingDownSinkerToControlWithVector; }
        }

        /// <summary>
        /// front maximum range on the second bed
        /// </summary>
        public double MaxRackAdditionalBedFront
        {
            get { return DataAttribute.MaxRackAdditionalBedFront; }
        }

        /// <summary>
        /// rear maximum range on the second bed
        /// </summary>
        public double MaxRackAdditionalBedRear
        {
            get { return DataAttribute.MaxRackAdditionalBedRear; }
        }

        /// <summary>
        /// front maximum racking range
        /// </summary>
        public double MaxRackFront
        {
            get { return DataAttribute.MaxRackFront; }
        }

        /// <summary>
        /// rear maximum racking range
        /// </summary>
        public double MaxRackRear
        {
            get { return DataAttribute.MaxRackRear; }
        }

        public MachineDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Yarn feeder type ( 0-9 )
        /// </summary>
        public int PscType
        {
            get { return DataAttribute.PscType; }
        }

        /// <summary>
        /// this minimum spacing has to be kept only once for a machine gauge (may be null)
        /// </summary>
        public double SysMiddleRackingMinDistance
        {
            get { return DataAttribute.SysMiddleRackingMinDistance; }
        }

        /// <summary>
        /// middle racking type ( 0 or 1 )
        /// </summary>
        public int SysMiddleRackingType
        {
            get { return DataAttribute.SysMiddleRackingType; }
        }

        /// <summary>
        /// width of needle bed section in mm
        /// </summary>
        public double Width
        {
            get { return DataAttribute.Width; }
        }

        #endregion

        /// <summary>
        /// Updates the using data attribute instance.
        /// </summary>
        /// <param name="dataAttribute">Data attribute.</param>
        public void UpdateMachineData(IMcAttribNeedleBed dataAttribute)
        {
            // No handler to move, since none was attached; the full refresh is the only update
            // path.
            DataAttribute = dataAttribute;

            OnAllPropertiesChanged();
        }
    }
}
