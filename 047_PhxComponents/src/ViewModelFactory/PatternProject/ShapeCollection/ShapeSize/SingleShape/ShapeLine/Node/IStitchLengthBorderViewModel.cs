using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// Identifier for properties of a <see cref="IStitchLengthBorder"/>.
    /// </summary>
    public enum StitchLengthBorderProperties
    {
        /// <summary>
        /// see <see cref="IStitchLengthBorderViewModel.WidthFront"/>
        /// </summary>
        StitchLengthBorderWidthFront,

        /// <summary>
        /// see <see cref="IStitchLengthBorderViewModel.WidthRear"/>
        /// </summary>
        StitchLengthBorderWidthRear,

        /// <summary>
        /// see <see cref="IStitchLengthBorderViewModel.KeyFront"/>
        /// </summary>
        StitchLengthBorderKeyFront,

        /// <summary>
        /// See <see cref="IStitchLengthBorderViewModel.KeyRear"/>
        /// </summary>
        StitchLengthBorderKeyRear,
    }

    /// <summary>
    ///  View model of a <see cref="IStitchLengthBorder"/>
    /// </summary>
    public interface IStitchLengthBorderViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Gets the view model from <see cref="StitchLengthUsageFront"/>
        /// </summary>
        IStitchLengthUsageWithInheritanceViewModel StitchLengthUsageFrontViewModel
        {
            // Read-only, with no setter. To change the front border, set WidthFront or KeyFront.
            // The front and rear view models are separate properties, so a change to one side
            // should be checked against that side only.
            get;
        }

        /// <summary>
        /// Gets the view model from <see cref="StitchLengthUsageRear"/>
        /// </summary>
        IStitchLengthUsageWithInheritanceViewModel StitchLengthUsageRearViewModel { get; }

        /// <summary>
        /// Width needles (front side) which are not knitted with the normal stitch length,
        /// but with the <see cref="KeyFront"/>.
        /// If set, the width must be greater than 0.
        /// </summary>
        ushort? WidthFront { get; set; }

        /// <summary>
        /// Width needles (rear side) which are not knitted with the normal stitch length,
        /// but with the <see cref="KeyRear"/>.
        /// If set, the width must be greater than 0.
        /// </summary>
        ushort? WidthRear { get; set; }

        /// <summary>
        /// Gets the <see cref="ITableItemStitchLengthViewModel"/> of the <see cref="IStitchLengthBorder"/>
        /// </summary>
        ITableItemStitchLengthViewModel FrontViewModel
        {
            // Read-only. It shows the stitch length selected by KeyFront, which the interface
            // requires to exist. If KeyFront is left unset, look at DefaultKeyFront to see which
            // stitch length applies.
            get;
        }

        /// <summary>
        /// Key of the stitch length for the <see cref="IStitchLengthBorder"/>.
        /// </summary>
        /// <remarks>
        /// The <see cref="IStitchLength"/> must exist.
        /// </remarks>
        Key16? KeyFront { get; set; }

        /// <summary>
        /// Key of the stitch length for the left border.
        /// </summary>
        /// <remarks>
        /// The <see cref="IStitchLength"/> must exist.
        /// </remarks>
        Key16? KeyRear { get; set; }

        /// <summary>
        /// Gets the <see cref="ITableItemStitchLengthViewModel"/> of the <see cref="IStitchLengthBorder"/>
        /// </summary>
        ITableItemStitchLengthViewModel RearViewModel
        {
            // Read-only, and the rear counterpart of FrontViewModel. It belongs with KeyRear, and
            // that stitch length must also exist. The remark on KeyRear says "left border", but
            // this entry pairs with the rear width and the rear key.
            get;
        }

        /// <summary>
        /// Gets the default width front.
        /// </summary>
        ushort DefaultWidthFront { get; }

        /// <summary>
        /// Gets the default width rear.
        /// </summary>
        ushort DefaultWidthRear { get; }

        /// <summary>
        /// Gets the default key front.
        /// </summary>
        Key16 DefaultKeyFront { get; }

        /// <summary>
        /// Gets the default key rear.
        /// </summary>
        Key16 DefaultKeyRear { get; }

        /// <summary>
        /// Will be raised if something inside of the <see cref="IStitchLengthBorder"/> changed.
        /// </summary>
        event EventHandler<EventArgs<StitchLengthBorderProperties>> ItemChanged;
    }
}
