namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    using System;
    using Data.PatternData.Machine;
    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// Defines a machines needle bed attribute ViewModel interface
    /// </summary>
    public interface IMachineNeedleBedViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Gets the count.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the data attribute.
        /// </summary>
        IMcAttribNeedleBed DataAttribute { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has right back rack to transfer ring rack.
        /// </summary>
        bool HasRRTransferRacking { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is additional bed divisible.
        /// </summary>
        bool IsAdditionalBedDivisible { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is holding down sinker available.
        /// </summary>
        bool IsHoldingDownSinkerAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is holding down sinker to control.
        /// </summary>
        bool IsHoldingDownSinkerToControl { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is holding down sinker to control with vector.
        /// </summary>
        bool IsHoldingDownSinkerToControlWithVector { get; }

        /// <summary>
        /// Gets the maximum rack additional bed front.
        /// </summary>
        double MaxRackAdditionalBedFront { get; }

        /// <summary>
        /// Gets the maximum rack additional bed rear.
        /// </summary>
        double MaxRackAdditionalBedRear { get; }

        /// <summary>
        /// Gets the maximum rack front.
        /// </summary>
        double MaxRackFront { get; }

        /// <summary>
        /// Gets the maximum rack rear.
        /// </summary>
        double MaxRackRear { get; }

        /// <summary>
        /// Gets the type of the PSC.
        /// </summary>
        int PscType { get; }

        /// <summary>
        /// Gets the system middle racking minimum distance.
        /// </summary>
        double SysMiddleRackingMinDistance { get; }

        /// <summary>
        /// Gets the type of the system middle racking.
        /// </summary>
        int SysMiddleRackingType { get; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        double Width { get; }
    }
}
