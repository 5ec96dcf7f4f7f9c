/*
 * Collects the outcome of comparing two states as one flag per aspect, and the comparing code sets
 * each flag. IsSizeChanged joins the width and height flags. IsChanged is true when any aspect
 * differs, and IsOnlyCommentChanged is true when the comment differs and nothing else does.
 * IsAnyNeedleRangeChangedInTechnicRow is not part of either combined result.
 */
namespace Phx.Components.Data.PatternData
{
    using System.Diagnostics;

    /// <summary>
    /// The debugger shows the negation of IsChanged, so it reads true when no difference was
    /// recorded.
    /// </summary>
    [DebuggerDisplay("StateCompareResult = {!IsChanged}")]
    internal class StateCompareResult : IStateCompareResult
    {
        #region Properties

        public bool IsCommentChanged { get; set; }

        public bool IsWidthChanged { get; set; }

        public bool IsHeightChanged { get; set; }

        public bool IsAnyColorIndexChanged { get; set; }

        public bool IsAnyKeKeyInfoChanged { get; set; }

        public bool IsAnyNeedleActionInfoChanged { get; set; }

        public bool IsAnySystemModificationChanged { get; set; }

        public bool IsAnyShapeInfoChanged { get; set; }

        public bool IsAnyNPJChanged { get; set; }

        public bool IsAnyWarpInfoChanged { get; set; }

        public bool IsAnyControlDataChanged { get; set; }

        public bool IsAnyNeedleRangeChanged { get; set; }

        public bool IsAnyTransparencyInfoChanged { get; set; }

        public bool IsAnyNeedleRangeChangedInTechnicRow { get; set; }

        public bool IsAnyLocalTableChanged { get; set; }

        public bool IsSizeChanged
        {
            get { return this.IsWidthChanged || this.IsHeightChanged; }
        }

        /// <summary>
        /// Die Eigenschaft gibt <c>true</c> zurück, wenn sich irgendetwas geändert hat (einschließlich des Kommentars).
        /// </summary>
        /// <value>
        /// <c>true</c> wenn mindestens ein Unterschied besteht; andernfalls <c>false</c>.
        /// </value>
        public bool IsChanged
        {
            get { 
                // IsSizeChanged stands for width and height here, so for example setting only
                // IsHeightChanged makes the result true.
                return this.IsSizeChanged ||
                    this.IsAnyColorIndexChanged ||
                    this.IsAnyNeedleActionInfoChanged ||
                    this.IsAnyKeKeyInfoChanged ||
                    this.IsAnyShapeInfoChanged ||
                    this.IsAnyNPJChanged ||
                    this.IsAnyWarpInfoChanged ||
                    this.IsAnyControlDataChanged ||
                    this.IsAnyNeedleRangeChanged ||
                    this.IsAnySystemModificationChanged ||
                    this.IsAnyLocalTableChanged ||
                    this.IsAnyTransparencyInfoChanged ||
                    this.IsCommentChanged;
            }
        }

        /// <summary>
        /// Die Eigenschaft gibt <c>true</c> zurück, wenn alles außer dem Kommentar gleich ist.
        /// </summary>
        /// <value>
        /// <c>true</c> wenn ausschließlich der Kommentar unterschiedlich ist; andernfalls <c>false</c>.
        /// </value>
        public bool IsOnlyCommentChanged
        {
            get
            {
                // Any other flag being set makes this false even when the comment changed too. For
                // example, comment and width both changed gives false here while IsChanged is
                // true.
                return (
                    (!this.IsSizeChanged &&
                    !this.IsAnyColorIndexChanged &&
                    !this.IsAnyNeedleActionInfoChanged &&
                    !this.IsAnyKeKeyInfoChanged &&
                    !this.IsAnyShapeInfoChanged &&
                    !this.IsAnyNPJChanged &&
                    !this.IsAnyWarpInfoChanged &&
                    !this.IsAnyControlDataChanged &&
                    !this.IsAnyNeedleRangeChanged &&
                    !this.IsAnySystemModificationChanged &&
                    !this.IsAnyLocalTableChanged &&
                    !this.IsAnyTransparencyInfoChanged &&
                    this.IsCommentChanged));
            }
        }

        #endregion
    }
}
