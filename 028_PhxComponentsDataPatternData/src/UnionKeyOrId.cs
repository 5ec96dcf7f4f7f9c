namespace Phx.Components.Data.PatternData;

using System;
using System.Diagnostics;
using Newtonsoft.Json;

/// <summary>
/// Structure for holding ID or Key Union
/// </summary>
[Serializable]
[JsonConverter(typeof(UnionKeyOrIdJsonConverter))]
[DebuggerDisplay("Id = {Id}, Key = {Key}")]
public struct UnionKeyOrId : IEquatable<UnionKeyOrId>
{
    private readonly Guid? id;
    private readonly ushort? key;

    /// <summary>
    /// Neither id nor key (the default value): what the used-information updates pass for "no old
    /// or no new element".
    /// </summary>
    public static readonly UnionKeyOrId Empty = default;

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeyOrId"/> struct.
    /// </summary>
    /// <param name="newId"><see cref="Guid"/> of the <see cref="Element"/>.</param>
    public UnionKeyOrId(Guid newId)
    {
        // A Guid.Empty id is stored as set but still counts as empty, so IsId is false for it.
        this.id = newId;
        this.key = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeyOrId"/> struct.
    /// </summary>
    /// <param name="newKey">The 16 bit key of the <see cref="Element"/>.</param>
    public UnionKeyOrId(Key16 newKey)
    {
        this.id = null;
        this.key = newKey.Key;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeyOrId"/> struct.
    /// </summary>
    /// <param name="keyOrId">Object to copy</param>
    public UnionKeyOrId(UnionKeyOrId keyOrId)
    {
        this.id = keyOrId.id;
        this.key = keyOrId.key;
    }

    /// <summary>
    /// Gets a value indicating whether Id is valid and not empty.
    /// </summary>
    public bool IsId =>
        // Unsets/invalid is empty KeKey16, so if id !- null then is either empty Guid or valid Guid
        // Overriding w/o ids
        this.id != null && !this.IsEmpty;

    /// <summary>
    /// Gets a value indicating whether Key is valid and not empty.
    /// </summary>
    public bool IsKey =>
        // Unsets/invalid is empty KeKey16, so if key !- null then is either empty $0000 or valid Key16
        // Overiding w/o keys
        this.key != null && !this.IsEmpty;

    /// <summary>
    /// Gets a value indicating whether both Id and Key are invalid or empty.
    /// </summary>
    public bool IsEmpty => ((this.id == null) || (this.id.Value == Guid.Empty))
                               && ((this.key == null) || (this.key.Value == 0));

    /// <summary>
    /// Gets the <see cref="Element"/> identifier (that is a <see cref="Guid"/>).
    /// </summary>
    public Guid Id => this.id ?? Guid.Empty;

    /// <summary>
    /// Gets the 16 bit key (often referred to as Key16) of the element.
    /// </summary>
    public Key16 Key => this.key == null ? Key16.Empty : new Key16(this.key.Value);

    /// <summary>
    /// Converts to a string.
    /// </summary>
    /// <returns>The string.</returns>
    public override string ToString()
    {
        // An id wins over a key; an empty value gives an empty string, which TryParse reads back
        // as empty.
        return this.IsId
            ? this.Id.ToString()
            : this.IsKey
                ? this.key!.ToString()!
                : string.Empty;
    }

    /// <summary>
    /// Converts from a string.
    /// </summary>
    /// <param name="source">The string.</param>
    /// <returns>The parsed <see cref="UnionKeKeyOrId"/> object.</returns>
    public static UnionKeyOrId Parse(string source)
    {
        // A string that cannot be parsed gives the default empty value instead of throwing.
        return TryParse(source, out var result) ? result : default;
    }

    /// <summary>
    /// Tries to convert from a string.
    /// </summary>
    /// <param name="source">The string.</param>
    /// <param name="uki"><see cref="UnionKeKeyOrId"/> the result.</param>
    /// <returns>True for success, false otherwise.</returns>
    public static bool TryParse(string source, out UnionKeyOrId uki)
    {
        // Address somhow got a '' trailing string from JSON, maybe older version from data?
        if (string.IsNullOrEmpty(source))
        {
            uki = default;
            return true;
        }

        // ";;" is the text of an empty value in the union with KE parts, so it is also taken as
        // empty here.
        if (source == ";;")
        {
            uki = default;
            return true;
        }

        // Address somhow got more (';0' trailing string) from JSON
        source = source.Split(";".ToCharArray())[0];

        // A number is tried before a Guid, so digit-only input is always taken as a key.
        if (ushort.TryParse(source, out var key16))
        {
            uki = new UnionKeyOrId(new Key16(key16));
            return true;
        }

        if (Guid.TryParse(source, out var guid))
        {
            uki = new UnionKeyOrId(guid);
            return true;
        }

        uki = default;
        return false;
    }

    /// <summary>
    /// The implicit conversion operator.
    /// </summary>
    /// <param name="value">The KeKey16.</param>
    /// <returns>The constructed <see cref="UnionKeyOrId"/> structure.</returns>
    public static implicit operator UnionKeyOrId(Key16 value)
    {
        return new UnionKeyOrId(value);
    }

    /// <summary>
    /// The implicit conversion operator.
    /// </summary>
    /// <param name="value">The ushort key16.</param>
    /// <returns>The constructed <see cref="UnionKeyOrId"/> structure.</returns>
    public static implicit operator UnionKeyOrId(ushort value)
    {
        return new UnionKeyOrId(new Key16(value));
    }

    /// <summary>
    /// The implicit conversion operator.
    /// </summary>
    /// <param name="value">The Guid.</param>
    /// <returns>The constructed <see cref="UnionKeyOrId"/> structure.</returns>
    public static implicit operator UnionKeyOrId(Guid value)
    {
        return new UnionKeyOrId(value);
    }

    /// <summary>
    /// The implicit conversion operator.
    /// </summary>
    /// <param name="first">The first <see cref="UnionKeyOrId"/> value.</param>
    /// <param name="second">The second <see cref="UnionKeyOrId"/> value.</param>
    /// <returns>True for equal, false otherwise.</returns>
    public static bool operator ==(UnionKeyOrId first, UnionKeyOrId second)
    {
        // Compares the same way as Equals: id and unmasked key only.
        return (first.Id == second.Id) && (first.Key.Key == second.Key.Key);
    }

    /// <summary>
    /// The implicit conversion operator.
    /// </summary>
    /// <param name="first">The first <see cref="UnionKeyOrId"/> value.</param>
    /// <param name="second">The second <see cref="UnionKeyOrId"/> value.</param>
    /// <returns>True for not equal, false otherwise.</returns>
    public static bool operator !=(UnionKeyOrId first, UnionKeyOrId second)
    {
        return !(first == second);
    }

    /// <summary>
    /// Compares the object to this instance.
    /// </summary>
    /// <param name="other">The other object to compare.</param>
    /// <returns>True if equal, false otherwise.</returns>
    public bool Equals(UnionKeyOrId other)
    {
        return (this.Id == other.Id) && (this.Key.Key == other.Key.Key);
    }

    /// <summary>
    /// Compares the object to this instance.
    /// </summary>
    /// <param name="obj">The other object to compare.</param>
    /// <returns>True if equal, false otherwise.</returns>
    public override bool Equals(object? obj)
    {
        if (obj == null)
        {
            return false;
        }

        return obj is UnionKeyOrId uki && this.Equals(uki);
    }

    /// <summary>
    /// Gets the hash code of the object.
    /// </summary>
    /// <returns>The hash code.</returns>
    public override int GetHashCode()
    {
        unchecked
        {
            // The hash uses the raw nullable fields, so a null id and a Guid.Empty id, which
            // compare equal, can hash differently.
            return ((this.id?.GetHashCode() ?? 0) * 397) ^ (this.key?.GetHashCode() ?? 0);
        }
    }
}
