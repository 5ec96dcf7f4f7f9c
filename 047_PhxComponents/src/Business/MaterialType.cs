/*
 * Lists material categories, each with an EnumMember value that data-contract serialization writes
 * instead of the member name.
 */
using System.Runtime.Serialization;

namespace Phx.Components.Business {
    public enum MaterialType {
        /// <summary>
        /// unknown is member zero and so the enum's default value.
        /// </summary>
        [EnumMember(Value = "unknown")]
        unknown,
        [EnumMember(Value = "other")]
        other,
        [EnumMember(Value = "Artwork")]
        Artwork,
        [EnumMember(Value = "Elastics")]
        Elastics,
        [EnumMember(Value = "Knit")]
        Knit,
        [EnumMember(Value = "Leather")]
        Leather,
        [EnumMember(Value = "Metal")]
        Metal,
        [EnumMember(Value = "Seam")]
        Seam,
        [EnumMember(Value = "Wood")]
        Wood,
        [EnumMember(Value = "Woven")]
        Woven,
    }
}
