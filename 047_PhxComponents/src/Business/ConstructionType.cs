/*
 * Knitting or fabric structure kinds, each serialized through EnumMember under a readable text
 * that differs from its member name.
 */
using System.Runtime.Serialization;

namespace Phx.Components.Business
{
    /// <summary>
    /// Type of knitting structure of a <see cref="Data.PatternData.KnittingElements.ICourseData"/>
    /// </summary>
    public enum ConstructionType
    {
        /// <summary>
        /// Numeric values come from declaration order, so inserting or reordering members shifts
        /// the numbers of every later member while their EnumMember texts stay the same; unknown,
        /// first, is zero and thus the default of an unset value.
        /// </summary>
        [EnumMember(Value = "unknown")]
        unknown,
        [EnumMember(Value = "other")]
        other,
        /// <summary>
        /// Member names can't hold spaces or start with a digit, so the serialized text carries the
        /// readable form, here "1 x 1 flatknit".
        /// </summary>
        [EnumMember(Value = "1 x 1 flatknit")]
        flatknit_1_x_1,
        [EnumMember(Value = "1 x 1 rib")]
        rib_1_x_1,
        [EnumMember(Value = "2 x 2 rib")]
        rib_2_x_2,
        [EnumMember(Value = "4 x 2 rib")]
        rib_4_x_2,
        [EnumMember(Value = "Canvas")]
        Canvas,
        [EnumMember(Value = "Dobby")]
        Dobby,
        [EnumMember(Value = "Doubleknit")]
        Doubleknit,
        [EnumMember(Value = "Doubleweave")]
        Doubleweave,
        [EnumMember(Value = "Engineered")]
        Engineered,
        [EnumMember(Value = "Fleece")]
        Fleece,
        [EnumMember(Value = "French terry")]
        French_terry,
        [EnumMember(Value = "Interlock")]
        Interlock,
        [EnumMember(Value = "Jacquard")]
        Jacquard,
        [EnumMember(Value = "Mesh")]
        Mesh,
        [EnumMember(Value = "Oxford")]
        Oxford,
        [EnumMember(Value = "Plain weave")]
        Plain_weave,
        [EnumMember(Value = "Polarfleece")]
        Polarfleece,
        [EnumMember(Value = "Poplin")]
        Poplin,
        [EnumMember(Value = "Raschel")]
        Raschel,
        [EnumMember(Value = "Ripstop")]
        Ripstop,
        [EnumMember(Value = "Satin")]
        Satin,
        [EnumMember(Value = "Single jersey")]
        Single_jersey,
        [EnumMember(Value = "Spacer")]
        Spacer,
        /// <summary>
        /// The serialized text is exactly "TafFeta", with this casing; stored text must match it as
        /// written.
        /// </summary>
        [EnumMember(Value = "TafFeta")]
        TafFeta,
        [EnumMember(Value = "Terry loop")]
        Terry_loop,
        [EnumMember(Value = "Towel")]
        Towel,
        [EnumMember(Value = "Tricot")]
        Tricot,
        /// <summary>
        /// The S and Z twill variants are separate members with their own values, apart from plain
        /// Twill.
        /// </summary>
        [EnumMember(Value = "Twill - left hand (S)")]
        Twill_left_hand_S,
        [EnumMember(Value = "Twill - right hand (Z)")]
        Twill_right_hand_Z,
        /// <summary>
        /// Plain Twill follows its two hand variants, so its numeric value comes after both of
        /// them.
        /// </summary>
        [EnumMember(Value = "Twill")]
        Twill,
        [EnumMember(Value = "Velour")]
        Velour,
        [EnumMember(Value = "Waffle")]
        Waffle,
    }
}
