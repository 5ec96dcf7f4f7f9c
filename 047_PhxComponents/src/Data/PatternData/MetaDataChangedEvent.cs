using System;
using System.Linq.Expressions;

namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// Describes a changed within an <see cref="IMetaData"/> instance
    /// </summary>
    public sealed class MetaDataChangedEvent : EventArgs
    {
        /// <summary>
        /// Internal, so only this assembly raises metadata change events.
        /// </summary>
        internal MetaDataChangedEvent(IMetaData metaData, ChangeKind changeKind, IMetaDataEncapsulatedProperty value)
        {
            // All three values are stored unchecked, so handlers must allow for whatever the
            // raiser passes.
            this.Kind = changeKind;
            this.MetaData = metaData;
            this.Value = value;
        }

        /// <summary>
        /// What changed?
        /// </summary>
        public ChangeKind Kind { get; }

        /// <summary>
        /// Instance which changed.
        /// </summary>
        public IMetaData MetaData { get; }

        /// <summary>
        /// Encapsulated value property.
        /// </summary>
        public IMetaDataEncapsulatedProperty Value { get; }

        /// <summary>
        /// Kind of change.
        /// </summary>
        public enum ChangeKind
        {
            /// <summary>
            /// Meta data was changed.
            /// </summary>
            Changed
        }

        /// <summary>
        /// Describes a value property within an <see cref="IMetaData"/> instance
        /// </summary>
        public interface IMetaDataEncapsulatedProperty
        {
            /// <summary>
            /// Checks if this instance describes the given property from <see cref="IMetaData"/>,
            /// e.g. <see cref="IMetaData.Note"/>.
            /// </summary>
            /// <typeparam name="TResult">property value type</typeparam>
            /// <param name="propertyExpression">property that should be checked</param>
            /// <returns>true if this instance represents the given property</returns>
            bool IsProperty<TResult>(Expression<Func<TResult>> propertyExpression);

            /// <summary>
            /// The changed property.
            /// </summary>
            string PropertyName { get; }
        }
    }
}
