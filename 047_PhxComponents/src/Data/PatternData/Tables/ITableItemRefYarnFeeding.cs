namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using JetBrains.Annotations;
    using Newtonsoft.Json;

    /// <summary>
    /// This interface provides a method to get and set the properties of a Yarn Feeding table item, which is located in
    /// the yarn feeding table item reference call the YC reports table.
    /// </summary>
    public interface ITableItemRefYarnFeeding : ITableItemRefBase
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefYcReportProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Creates a deep copy of the current Yarn Feeding table item plus its node items.
        /// </summary>
        /// <returns>The deep copy of the Yarn Feeding table item.</returns>
        [NotNull]
        ITableItemRefYarnFeeding PhxClone();
        
        /// <summary>
        /// The key to the yarn carrier object in the yarn carrier table.
        /// </summary>
        Key16 YarnCarrierKey { get; set; }

        /// <summary>
        /// The key to the yarn color object in the yarn color table.
        /// </summary>
        Key16 YarnColorKey { get; set; }

        /// <summary>
        /// The key to the yarn object in the yarn table.
        /// </summary>
        Key16 YarnKey { get; set; }

        /// <summary>
        /// The yarn feeding direction.
        /// </summary>
        YarnFeedingDirection Direction { get; set; }

        /// <summary>
        /// Not marked NotNull, unlike the strings on other items, so callers must allow null.
        /// </summary>
        string FeedWheelFirstName { get; set; }

        /// <summary>
        /// May be null.
        /// </summary>
        string FKENumber { get; set; }

        /// <summary>
        /// May be null.
        /// </summary>
        string FKEBrake { get; set; }

        /// <summary>
        /// Null when not set. Note that BrakeBackStrength is a double, so the two strengths use
        /// different types.
        /// </summary>
        short? FKEBackStrength { get; set; }

        /// <summary>
        /// May be null.
        /// </summary>
        string FeedWheelSecondName { get; set; }

        /// <summary>
        /// May be null.
        /// </summary>
        string BrakeValue { get; set; }

        /// <summary>
        /// Null when not set.
        /// </summary>
        short? BrakeBackWay { get; set; }

        /// <summary>
        /// Null when not set.
        /// </summary>
        double? BrakeBackStrength { get; set; }

        /// <summary>
        /// May be null.
        /// </summary>
        string ByPass { get; set; }

        /// <summary>
        /// Free text, which may be null.
        /// </summary>
        string Comment { get; set; }
    }
}
