namespace Phx.Components.Data.PatternData;

using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Phx.Components.Data.PatternData.State;

/// <summary>
/// An <see cref="Element"/> key16 together with needed information for table KE search.
/// </summary>
[Serializable]
[JsonConverter(typeof(UnionKeKeyOrIdJsonConverter))]
[DebuggerDisplay("Module Id = {Id}, Key = {Key}")]
public struct UnionKeKeyOrId : IEquatable<UnionKeKeyOrId>
{
    /// <summary>
    /// Both id and key are nullable, so the default struct has neither and counts as empty; the
    /// constructors set exactly one of them.
    /// </summary>
    private readonly Guid? id;
    private readonly ushort? key;
    /// <summary>
    /// Technology and layer are kept apart, and every constructor sets at most one of them, but the
    /// setters can put both on the same value.
    /// </summary>
    private KnittingTechnology? knittingTechnology;
    private KwLayer? knittingLayer;
    private MirrorKind? mirrorKind;

    /// <summary>
    /// Neither id nor key (the default value): what the used-information updates pass for "no old
    /// or no new element".
    /// </summary>
    public static readonly UnionKeKeyOrId Empty = default;

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeKeyOrId"/>{Guid}"/> struct.
    /// </summary>
    /// <param name="newId"><see cref="Guid"/> of the <see cref="Element"/>.</param>
    public UnionKeKeyOrId(Guid newId)
    {
        this.id = newId;
        this.key = null;
        this.knittingTechnology = null;
        this.knittingLayer = null;
        this.mirrorKind = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeKeyOrId"/>{Guid}"/> struct.
    /// </summary>
    /// <param name="newId"><see cref="Guid"/> of the <see cref="Element"/>.</param>
    /// <param name="technology">The Technology (Jacquard/1x1)</param>
    public UnionKeKeyOrId(Guid newId, KnittingTechnology? technology)
    {
        this.id = newId;
        this.key = null;
        this.knittingTechnology = technology;
        this.knittingLayer = null;
        this.mirrorKind = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeKeyOrId"/>{Guid}"/> struct.
    /// </summary>
    /// <param name="newId"><see cref="Guid"/> of the <see cref="Element"/>.</param>
    /// <param name="technology">The Technology (Jacquard/1x1)</param>
    /// <param name="mirror">Mirror (Normal/Mirrored)</param>
    public UnionKeKeyOrId(Guid newId, KnittingTechnology? technology, MirrorKind? mirror)
    {
        this.id = newId;
        this.key = null;
        this.knittingTechnology = technology;
        this.knittingLayer = null;
        this.mirrorKind = mirror;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeKeyOrId"/>{Guid}"/> struct.
    /// </summary>
    /// <param name="newId"><see cref="Guid"/> of the <see cref="Element"/>.</param>
    /// <param name="knittingLayer">Front Layer or Layers 1-8 for Circ</param>
    public UnionKeKeyOrId(Guid newId, KwLayer? knittingLayer)
    {
        this.id = newId;
        this.key = null;
        this.knittingTechnology = null;
        this.knittingLayer = knittingLayer;
        this.mirrorKind = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeKeyOrId"/>{Guid}"/> struct.
    /// </summary>
    /// <param name="newId"><see cref="Guid"/> of the <see cref="Element"/>.</param>
    /// <param name="knittingLayer">Front Layer or Layers 1-8 for Circ</param>
    /// <param name="mirror">Mirror (Normal/Mirrored)</param>
    public UnionKeKeyOrId(Guid newId, KwLayer? knittingLayer, MirrorKind? mirror)
    {
        this.id = newId;
        this.key = null;
        this.knittingTechnology = null;
        this.knittingLayer = knittingLayer;
        this.mirrorKind = mirror;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeKeyOrId"/> struct.
    /// </summary>
    /// <param name="newKey">The 16 bit key of the <see cref="Element"/>.</param>
    public UnionKeKeyOrId(Key16 newKey)
    {
        this.id = null;
        this.key = newKey.Key;
        this.knittingTechnology = null;
        this.knittingLayer = null;
        this.mirrorKind = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeKeyOrId"/> struct.
    /// </summary>
    /// <param name="newKey">The 16 bit key of the <see cref="Element"/>.</param>
    /// <param name="technology">The Technology (Jacquard/1x1)</param>
    public UnionKeKeyOrId(Key16 newKey, KnittingTechnology? technology)
    {
        this.id = null;
        this.key = newKey.Key;
        this.knittingTechnology = technology;
        this.knittingLayer = null;
        this.mirrorKind = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeKeyOrId"/> struct.
    /// </summary>
    /// <param name="newKey">The 16 bit key of the <see cref="Element"/>.</param>
    /// <param name="technology">The Technology (Jacquard/1x1)</param>
    /// <param name="mirror">Mirror (Normal/Mirrored)</param>
    public UnionKeKeyOrId(Key16 newKey, KnittingTechnology? technology, MirrorKind? mirror)
    {
        this.id = null;
        this.key = newKey.Key;
        this.knittingTechnology = technology;
        this.knittingLayer = null;
        this.mirrorKind = mirror;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeKeyOrId"/> struct.
    /// </summary>
    /// <param name="newKey">The 16 bit key of the <see cref="Element"/>.</param>
    /// <param name="knittingLayer">Front Layer or Layers 1-8 for Circ</param>
    /// <param name="mirror">Mirror (Normal/Mirrored)</param>
    public UnionKeKeyOrId(Key16 newKey, KwLayer? knittingLayer, MirrorKind? mirror)
    {
        this.id = null;
        this.key = newKey.Key;
        this.knittingTechnology = null;
        this.knittingLayer = knittingLayer;
        this.mirrorKind = mirror;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeKeyOrId"/> struct.
    /// </summary>
    /// <param name="keyOrId">Object to copy</param>
    public UnionKeKeyOrId(UnionKeKeyOrId keyOrId)
    {
        this.id = keyOrId.id;
        this.key = keyOrId.key;
        // Copies through the public properties, so technology, layer and mirror come across as
        // they stand, nulls included.
        this.knittingTechnology = keyOrId.KnittingTechnology;
        this.knittingLayer = keyOrId.KnittingLayer;
        this.mirrorKind = keyOrId.MirrorKind;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnionKeKeyOrId"/> struct.
    /// </summary>
    /// <param name="keKey">The KE element key.</param>
    public UnionKeKeyOrId(KeKey16 keKey)
    {
        this.id = null;
        // Only the unflagged key is kept; technology, layer and mirror come from the KeKey16's own
        // properties rather than from the key bits.
        this.key = keKey.UnFlaggedKey.Key;
        this.knittingTechnology = keKey.KnittingTechnology;
        this.knittingLayer = keKey.KnittingLayer;
        this.mirrorKind = keKey.MirrorKind;
    }

    /// <summary>
    /// Gets a value indicating whether Id is valid and not empty.
    /// </summary>
    public bool IsId =>
        // Unsets/invalid is empty KeKey16, so if id !- null then is either empty Guid or valid Guid
        // Overriding w/o ids
        this.id.HasValue && !this.IsEmpty;

    /// <summary>
    /// Gets a value indicating whether Key is valid and not empty.
    /// </summary>
    public bool IsKey =>
        // Unsets/invalid is empty KeKey16, so if key !- null then is either empty $0000 or valid Key16
        // Overiding w/o keys
        this.key.HasValue && !this.IsEmpty;

    /// <summary>
    /// Gets or sets the Tehcnology (Jacquard/1x1).
    /// </summary>
    public KnittingTechnology? KnittingTechnology
    {
        get
        {
            return this.knittingTechnology;
        }

        set
        {
            this.knittingTechnology = value;
        }
    }

    /// <summary>
    /// Gets or sets the Knitting Layer (only matters for juqacrd Kw and KnitWin Circular).
    /// </summary>
    public KwLayer? KnittingLayer
    {
        get
        {
            return this.knittingLayer;
        }

        set
        {
            this.knittingLayer = value;
        }
    }

    /// <summary>
    /// Gets or sets the mirror kind.
    /// </summary>
    public MirrorKind? MirrorKind
    {
        get
        {
            return this.mirrorKind;
        }

        set
        {
            this.mirrorKind = value;
        }
    }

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
    public Key16 Key
    {
        get
        {
            // Only the low 13 bits are returned, so flag bits above them are dropped; for example
            // a stored 0x2005 reads back as key 5.
            return this.key == null ? Key16.Empty : new Key16((ushort)(this.key.Value & 0x1FFF));
        }
    }

    /// <summary>
    /// Get KeKey16.
    /// </summary>
    /// <param name="defaultTechnology">KnittingTechnology if null</param>
    /// <param name="defaultMirrorKind">MirrorKind if null</param>
    /// <returns>KeKey16 or Empty</returns>
    public KeKey16 GetKeKey(KnittingTechnology defaultTechnology, MirrorKind defaultMirrorKind)
    {
        // The raw stored key goes to KeKey16 unmasked, unlike the Key property, and a null
        // technology or mirror is filled in from the defaults.
        return this.IsKey
                   ? new KeKey16(
                       this.key!.Value,
                       this.KnittingTechnology ?? defaultTechnology,
                       this.MirrorKind ?? defaultMirrorKind)
                   : KeKey16.Empty;
    }

    /// <summary>
    /// Get KeKey16.
    /// </summary>
    /// <param name="defaultKnittingLayer">KwLayer if null</param>
    /// <param name="defaultMirrorKind">MirrorKind if null</param>
    /// <returns>KeKey16 or Empty</returns>
    public KeKey16 GetKeKey(KwLayer defaultKnittingLayer, MirrorKind defaultMirrorKind)
    {
        return this.IsKey
                   ? new KeKey16(this.key!.Value, this.KnittingLayer ?? defaultKnittingLayer, this.MirrorKind ?? defaultMirrorKind)
                   : KeKey16.Empty;
    }

    /// <summary>
    /// Converts to a string.
    /// </summary>
    /// <returns>The string.</returns>
    public override string ToString()
    {
        if (this.IsId)
        {
            // When a layer is set it takes the second field in place of the technology, so the
            // text never holds both; a null part shows as an empty field, as in "5;;".
            return this.knittingLayer != null
                 ? $"{this.Id};{this.knittingLayer};{this.MirrorKind}"
                 : $"{this.Id};{this.KnittingTechnology};{this.MirrorKind}";
        }

        if (this.IsKey)
        {
            // Writes the raw stored key, not the masked Key, so any flag bits survive the round
            // trip through TryParse.
            return this.knittingLayer != null
                 ? $"{this.key};{this.knittingLayer};{this.MirrorKind}"
                 : $"{this.key};{this.KnittingTechnology};{this.MirrorKind}";
        }

        // An empty value gives an empty string, which TryParse accepts again as an empty value.
        return string.Empty;
    }

    /// <summary>
    /// Converts from a string.
    /// </summary>
    /// <param name="source">The string.</param>
    /// <returns>The parsed <see cref="UnionKeKeyOrId"/> object.</returns>
    public static UnionKeKeyOrId Parse(string source)
    {
        if (TryParse(source, out var result))
        {
            return result;
        }

        // A string that cannot be parsed gives an empty value instead of throwing.
        return new UnionKeKeyOrId(KeKey16.Empty);
    }

    /// <summary>
    /// Tries to convert from a string.
    /// </summary>
    /// <param name="source">The string.</param>
    /// <param name="uki"><see cref="UnionKeKeyOrId"/> the result.</param>
    /// <returns>True for success, false otherwise.</returns>
    public static bool TryParse(string source, out UnionKeKeyOrId uki)
    {
        KnittingTechnology? technology = null;
        KwLayer? knittingLayer = null;
        MirrorKind? mirror = null;

        // ";;" is what an empty value with all parts null looks like on its own, so it is taken as
        // empty and the call succeeds.
        if (string.IsNullOrEmpty(source) || (source == ";;"))
        {
            uki = new UnionKeKeyOrId();
            return true;
        }

        var split = source.Split(";".ToCharArray());
        if (split.Length > 1)
        {
            // The second field is tried as a technology first and only then as a layer. Any name
            // that parses as a technology never reaches the layer, and text that is neither is
            // ignored.
            if (Enum.TryParse(split[1], out KnittingTechnology value))
            {
                technology = value;
            }
            else
            {
                if (Enum.TryParse(split[1], out KwLayer layer))
                {
                    knittingLayer = layer;
                }
            }
        }

        if (split.Length > 2)
        {
            // A mirror field that cannot be parsed is ignored rather than failing the parse.
            if (Enum.TryParse(split[2], out MirrorKind mirrorKind))
            {
                mirror = mirrorKind;
            }
        }

        // A number is tried before a Guid, so a first field of "5" is always taken as a key.
        // Values above 65535 fail as keys and fall through to the Guid parse.
        if (ushort.TryParse(split[0], out var id16))
        {
            if (knittingLayer != null)
            {
                uki = new UnionKeKeyOrId(new Key16(id16), knittingLayer, mirror);
            }
            else
            {
                uki = new UnionKeKeyOrId(new Key16(id16), technology, mirror);
            }

            return true;
        }

        if (Guid.TryParse(split[0], out var idGuid))
        {
            if (knittingLayer != null)
            {
                uki = new UnionKeKeyOrId(idGuid, knittingLayer, mirror);
            }
            else
            {
                uki = new UnionKeKeyOrId(idGuid, technology, mirror);
            }

            return true;
        }

        // Fails only when the first field is neither a ushort nor a Guid; bad optional fields
        // alone never fail the parse.
        uki = default;
        return false;
    }

    /// <summary>
    /// The implicit conversion operator.
    /// </summary>
    /// <param name="value">The KeKey16.</param>
    /// <returns>The constructed <see cref="UnionKeKeyOrId"/> structure.</returns>
    public static implicit operator UnionKeKeyOrId(KeKey16 value)
    {
        return new UnionKeKeyOrId(value);
    }

    /// <summary>
    /// The implicit conversion operator.
    /// </summary>
    /// <param name="first">The first <see cref="UnionKeKeyOrId"/> value.</param>
    /// <param name="second">The second <see cref="UnionKeKeyOrId"/> value.</param>
    /// <returns>True for equal, false otherwise.</returns>
    public static bool operator ==(UnionKeKeyOrId first, UnionKeKeyOrId second)
    {
        return first.Equals(second);
    }

    /// <summary>
    /// The implicit conversion operator.
    /// </summary>
    /// <param name="first">The first <see cref="UnionKeKeyOrId"/> value.</param>
    /// <param name="second">The second <see cref="UnionKeKeyOrId"/> value.</param>
    /// <returns>True for not equal, false otherwise.</returns>
    public static bool operator !=(UnionKeKeyOrId first, UnionKeKeyOrId second)
    {
        return !(first.Equals(second));
    }

    /// <summary>
    /// Compares the object to this instance.
    /// </summary>
    /// <param name="other">The other object to compare.</param>
    /// <returns>True if equal, false otherwise.</returns>
    public bool Equals(UnionKeKeyOrId other)
    {
        // Keys are compared masked to 13 bits, so keys that differ only in the upper flag bits
        // count as equal.
        if ((this.Id == other.Id)
            && (this.Key.Key == other.Key.Key)
            && (this.knittingTechnology == other.knittingTechnology)
            && (this.knittingLayer == other.knittingLayer)
            && (this.mirrorKind == other.mirrorKind))
        {
            return true;
        }

        return false;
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

        var result = false;

        if (obj is UnionKeKeyOrId uki)
        {
            result = this.Equals(uki);
        }

        return result;
    }

    /// <summary>
    /// Gets the hash code of the object.
    /// </summary>
    /// <returns>The hash code.</returns>
    public override int GetHashCode()
    {
        unchecked
        {
            // The hash uses only the id and the masked key, matching how Equals compares them.
            return (this.Id.GetHashCode() * 397) ^ this.Key.Key.GetHashCode();
        }
    }
}
