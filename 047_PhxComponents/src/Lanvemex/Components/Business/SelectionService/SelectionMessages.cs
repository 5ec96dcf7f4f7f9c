using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business.SelectionService
{
    /// <summary>
    /// Inheritel from <see cref="IEventAggregatorMessage"/>
    /// </summary>
    /// <typeparam name="T">The type of the t.</typeparam>
    public abstract class SelectionMessageBase<T> : IEventAggregatorMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionMessageBase{T}"/> class.
        /// </summary>
        protected SelectionMessageBase(object sender, [NotNull] IEnumerable<T> selectedItems, bool hasAdditionalSelection)
        {
            this.Sender = sender;
            // A null item list throws KeyNotFoundException, not ArgumentNullException, so callers
            // catching by type must expect that.
            this.SelectedItems = selectedItems ?? throw new KeyNotFoundException();
            HasAdditionalSelection = hasAdditionalSelection;
        }

        /// <summary>
        /// Gets the sender.
        /// </summary>
        public object Sender { get; private set; }

        /// <summary>
        /// Gets the selected t.
        /// </summary>
        /// <value>
        /// The selected t.
        /// </value>
        [NotNull]
        public IEnumerable<T> SelectedItems { get; private set; }

        /// <summary>
        /// Did additional data merge, e.g. <see cref="ISingleShapeData"/>
        /// </summary>
        public bool HasAdditionalSelection { get; private set; }
    }

    /// <summary>
    /// Inheritel from <see cref="IEventAggregatorMessage"/>
    /// </summary>
    /// <typeparam name="T">The type of the t.</typeparam>
    public class SelectionMessageWithSingleShape<T> : SelectionMessageBase<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionMessageWithSingleShape{T}"/> class.
        /// </summary>
        public SelectionMessageWithSingleShape(object sender, [NotNull] IEnumerable<T> selectedItems, bool hasAdditionalSelection, ISingleShapeData singleShape)
            : base(sender, selectedItems, hasAdditionalSelection)
        {
            this.SingleShape = singleShape;
        }

        /// <summary>
        /// Gets the single shape. non consecutive shapes
        /// </summary>
        public ISingleShapeData SingleShape { get; private set; }
    }
}
