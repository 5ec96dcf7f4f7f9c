using System;
using System.Collections;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State;

// is not const. In the extended case an instance may refers to a big 2-dimensional array and needs the capacity to increase its memory requirements.
// its easier to hava a instance compared to a struct which is copied around
// is not a component. Is allocated mostly by data containing objects such as RowData. Needs to be used instantly, and should not be a replacement for
// a IStateDataBase. Needs to be instanciable without importing the complete component relation of the complete StateDataBase component.
//
// are not a replacement of IStateDataBase. NeedleData instances use different layer inside the memory hierarchy and is too low tolevel anything
// to be mixed up with the other complete concept. Nevertheless those NeedleData may be a part of a StateDataBase instance.
/// <summary>
/// A generic layer for internal needle datatypes. The Kind of used needledata is described by the <see cref="NeedleDataKind"/> enum. 
/// </summary>
public interface INeedleDataBase
{
    /// <summary>
    /// Copies the <see cref="INeedleDataBase"/> to a <see cref="Array"/>.
    /// </summary>
    /// <param name="array">An <see cref="Array"/> that is the destination of the elements copied from  the <see cref="INeedleDataBase"/>.
    ///  The <see cref="Array"/> must have <see cref="IList.Count"/> elements after the specified index.</param>
    /// <param name="index">The index in the destination array where the elements from <paramref name="array"/> will be copied.</param>
    void CopyTo(Array array, int index);

    /// <summary>
    /// Copies the <see cref="INeedleDataBase"/> to a <see cref="Array"/>.
    /// </summary>
    /// <param name="array">An <see cref="Array"/> that is the destination of the elements copied from  the <see cref="INeedleDataBase"/>.
    /// The <see cref="Array"/> must have <paramref name="length"/> elements after the specified <paramref name="index"/>.</param>
    /// <param name="index">The index in the destination array where the elements from <paramref name="array"/> will be copied.</param>
    /// <param name="length">The number of elements from <paramref name="array"/> to be copied to <paramref name="array"/>, which start at <paramref name="index"/></param>
    void CopyTo(Array array, int index, int length);

    /// <summary>
    /// Count of elements, which is always equal to the number of needles. 
    /// </summary>
    int Length { get; }


    /// <summary>
    /// Determine if a element/needle at a given <paramref name="position"/> is empty.
    /// </summary>
    /// <param name="position">A 0-based needle position.</param>
    /// <returns><c>true</c> if the specified element is empty, otherwise <c>false</c>.
    /// </returns>
    [Pure]
    bool IsEmptyAt(int position);


    /// <summary>
    /// This tells whether the buffer still holds only default values.
    /// </summary>
    bool IsDefault { get; }


    /// <summary>
    /// Clones the current instance and cast them to a matching <see cref="INeedleDataBaseRw"/> instance. 
    /// </summary>
    /// <returns>The closed object.</returns>
    INeedleDataBaseRw PhxClone();

    /// <summary>
    /// The compression kind chosen here must also be used when reading the bytes back.
    /// </summary>
    [Pure]
    [NotNull]
    byte[] ToStream(CompressionKind compressKind);

    /// <summary>
    /// Gets a instance which can be modified and hides all read only methods. 
    /// </summary>
    /// <returns>A writeable/readONly instance.</returns>
    [Pure, NotNull]
    INeedleDataBaseRw GetWriteable();

    /// <summary>
    /// This compares the contents of the two needle buffers.
    /// </summary>
    bool IsEqual(INeedleDataBase other);
}

// is not const. In the extended case an instance may refers to a big 2-dimensional array and needs the capacity to increase its memory requirements.
// its easier to hava a instance compared to a struct which is copied around
// is not a component. Is allocated mostly by data containing objects such as RowData. Needs to be used instantly, and should not be a replacement for
// a IStateDataBase. Needs to be instanciable without importing the complete component relation of the complete StateDataBase component.
//
// are not a replacement of IStateDataBase. NeedleData instances use different layer inside the memory hierarchy and is too low tolevel anything
// to be mixed up with the other complete concept. Nevertheless those NeedleData may be a part of a StateDataBase instance.
/// <summary>
/// A generic layer for internal needle datatypes. The Kind of used needledata is described by the <see cref="NeedleDataKind"/> enum. 
/// </summary>
public interface INeedleDataBaseRw
{
    /// <summary>
    /// Copies the <see cref="INeedleDataBase"/> to a <see cref="Array"/>.
    /// </summary>
    /// <param name="array">An <see cref="Array"/> that is the destination of the elements copied from  the <see cref="INeedleDataBase"/>.
    ///  The <see cref="Array"/> must have <see cref="IList.Count"/> elements after the specified index.</param>
    /// <param name="index">The index in the destination array where the elements from <paramref name="array"/> will be copied.</param>
    void CopyTo(Array array, int index);

    /// <summary>
    /// Copies the <see cref="INeedleDataBase"/> to a <see cref="Array"/>.
    /// </summary>
    /// <param name="array">An <see cref="Array"/> that is the destination of the elements copied from  the <see cref="INeedleDataBase"/>.
    /// The <see cref="Array"/> must have <paramref name="length"/> elements after the specified <paramref name="index"/>.</param>
    /// <param name="index">The index in the destination array where the elements from <paramref name="array"/> will be copied.</param>
    /// <param name="length">The number of elements from <paramref name="array"/> to be copied to <paramref name="array"/>, which start at <paramref name="index"/></param>
    void CopyTo(Array array, int index, int length);

    /// <summary>
    /// The clone is separate, so changes to it do not affect this instance.
    /// </summary>
    INeedleDataBaseRw PhxClone();

    /// <summary>
    /// Count of elements, which is always equal to the number of needles. 
    /// </summary>
    int Length { get; }


    /// <summary>
    /// Reverses all element within this <see cref="INeedleDataBase" /> instance.
    /// </summary>
    void Reverse();

    /// <summary>
    /// Reverses the element order for a subsection of the instance.
    /// </summary>
    /// <param name="index">
    /// The starting position of the subsection to reverse.
    /// </param>
    /// <param name="length">
    /// The number of elements inside the subsection to reverse.
    /// </param>
    /// <exception cref="ArgumentException">length is greater than the number of elements from index to the end of list.</exception>
    void Reverse(int index, int length);

    /// <summary>
    /// Determine if a element/needle at a given <paramref name="position"/> is empty.
    /// </summary>
    /// <param name="position">A 0-based needle position.</param>
    /// <returns><c>true</c> if the specified element is empty, otherwise <c>false</c>.
    /// </returns>
    [Pure]
    bool IsEmptyAt(int position);


    /// <summary>
    /// This tells whether the buffer still holds only default values.
    /// </summary>
    bool IsDefault { get; }

    /// <summary>
    /// This sets the needle at the position to the empty value, so IsEmptyAt then returns true for
    /// it.
    /// </summary>
    void SetEmptyAt(int position);

        
    /// <summary>
    /// Removes one or more elements at a random location.
    /// </summary>
    /// <param name="pos">The start location where deleting begins.</param>
    /// <param name="count">The number of elements to remove.</param>
    /// <exception cref="ArgumentOutOfRangeException">pos points outside of the range of the instance.</exception>
    /// <exception cref="ArgumentOutOfRangeException">count plus pos point outside of the range of the instance.</exception>
    /// <exception cref="ArgumentOutOfRangeException">count is less 0.</exception>
    void Delete(int pos, int count);

    /// <summary>
    /// Overwrites part of the current needle buffer, beginning at a specific position, with a another buffer. Both instance may not have the same Type.
    /// </summary>
    /// <param name="index">Position within the current buffer where overwriting begins.</param>
    /// <param name="sourceData">The instance to copy into the current instance.</param>
    /// <exception cref="ArgumentNullException">sourceData is NULL.</exception>
    /// <exception cref="ArgumentOutOfRangeException">index is no valid index in the range of the current instance.</exception>
    /// <exception cref="ArgumentOutOfRangeException">index plus the number of elements of sourceData exceeds the length of the current instance</exception>
    bool CopyFrom(int index, [NotNull] INeedleDataBase sourceData);

    /// <summary>
    /// Overwrites part of the current instance, starting at a specific position, with a another data buffer if both instances have the same type.
    /// </summary>
    /// <param name="index">A position within the current instance where overwriting begins.</param>
    /// <param name="sourceData">The instance to copy into the current instance.</param>
    /// <param name="fromIndex">The first position of the subsection of sourceData to be copied into the current instance. </param>
    /// <param name="length">The number of elements from the subsection to copy into the current instance.</param>
    /// <exception cref="ArgumentNullException">sourceData is NULL.</exception>
    /// <exception cref="ArgumentOutOfRangeException">index is no valid index in the range of the current instance.</exception>
    /// <exception cref="ArgumentOutOfRangeException">fromIndex is no valid index in the range of the provided instance.</exception>
    /// <exception cref="ArgumentOutOfRangeException">index plus length elements exceeds the length of the curreent instance.</exception>
    /// <exception cref="ArgumentOutOfRangeException">fromIndex plus length exceeds the length of sourceData.</exception>
    bool CopyFrom(int index, [NotNull] INeedleDataBase sourceData, int fromIndex, int length);


    /// <summary>
    /// Closes the current needle data buffer an returns its data as compressed byte array.
    /// </summary>
    [Pure]
    [NotNull]
    byte[] ToStream(CompressionKind compressKind);
        
    /// <summary>
    /// This replaces the contents with newData, which must not be null and must match the element
    /// type of the buffer.
    /// </summary>
    void Set([NotNull] Array newData);

    /// <summary>
    /// Indicates if the Needle data buffer has been modified because changes have been made since the last "Close" operation
    /// </summary>
    bool IsModified { get; }

}
