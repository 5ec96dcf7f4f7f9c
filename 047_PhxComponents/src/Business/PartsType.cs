/*
 * Lists the fibre and component kinds of a part. Each member carries an EnumMember value, which a
 * data-contract serializer reads and writes instead of the member name. Renaming a member
 * therefore leaves the stored text unchanged, while editing a Value string changes the text that
 * is read and written.
 */
using System.Runtime.Serialization;

namespace Phx.Components.Business {
    public enum PartsType {
        /// <summary>
        /// unknown is member zero, so it is the value of any PartsType field or array element that
        /// has not been assigned.
        /// </summary>
        [EnumMember(Value = "unknown")]
        unknown,
        [EnumMember(Value = "other")]
        other,
        [EnumMember(Value = "Abaca")]
        Abaca,
        [EnumMember(Value = "Acetate")]
        Acetate,
        [EnumMember(Value = "Acrylic")]
        Acrylic,
        [EnumMember(Value = "Alfa")]
        Alfa,
        [EnumMember(Value = "Alginate")]
        Alginate,
        [EnumMember(Value = "Alpaca")]
        Alpaca,
        [EnumMember(Value = "Aluminium")]
        Aluminium,
        [EnumMember(Value = "Angora")]
        Angora,
        [EnumMember(Value = "Aramid")]
        Aramid,
        [EnumMember(Value = "Beaver")]
        Beaver,
        [EnumMember(Value = "Camelhair")]
        Camelhair,
        [EnumMember(Value = "Cashmere")]
        Cashmere,
        [EnumMember(Value = "Cotton")]
        Cotton,
        [EnumMember(Value = "Cupro")]
        Cupro,
        [EnumMember(Value = "Elastane")]
        Elastane,
        [EnumMember(Value = "Guanaco")]
        Guanaco,
        [EnumMember(Value = "Hardware")]
        Hardware,
        [EnumMember(Value = "Hemp")]
        Hemp,
        [EnumMember(Value = "Jute")]
        Jute,
        [EnumMember(Value = "Linen")]
        Linen,
        [EnumMember(Value = "Llama")]
        Llama,
        [EnumMember(Value = "Lycra")]
        Lycra,
        [EnumMember(Value = "Lyocell")]
        Lyocell,
        [EnumMember(Value = "Meril")]
        Meril,
        /// <summary>
        /// Member names cannot contain spaces, so multi-word kinds use an underscore in the name
        /// and a space in the Value text; for example, Metallic_Fibre is written as "Metallic
        /// Fibre".
        /// </summary>
        [EnumMember(Value = "Metallic Fibre")]
        Metallic_Fibre,
        [EnumMember(Value = "Metallised Polyester")]
        Metallised_Polyester,
        [EnumMember(Value = "Micropolypch")]
        Micropolypch,
        [EnumMember(Value = "Modacrylic")]
        Modacrylic,
        /// <summary>
        /// Integer values follow declaration order from zero, so Modal_Cotton gets the number just
        /// below Modal. Inserting a member anywhere in the middle of this list would shift the
        /// number of every member after it.
        /// </summary>
        [EnumMember(Value = "Modal Cotton")]
        Modal_Cotton,
        [EnumMember(Value = "Modal")]
        Modal,
        [EnumMember(Value = "Mohair")]
        Mohair,
        [EnumMember(Value = "Neoprene")]
        Neoprene,
        [EnumMember(Value = "Nylon")]
        Nylon,
        [EnumMember(Value = "Organic cotton")]
        Organic_cotton,
        [EnumMember(Value = "Polyacryl")]
        Polyacryl,
        [EnumMember(Value = "Polyamid")]
        Polyamid,
        [EnumMember(Value = "Polyester")]
        Polyester,
        [EnumMember(Value = "Polyethylene")]
        Polyethylene,
        [EnumMember(Value = "Polypropylen")]
        Polypropylen,
        [EnumMember(Value = "Polytaslan")]
        Polytaslan,
        [EnumMember(Value = "Ramie")]
        Ramie,
        [EnumMember(Value = "Rayon")]
        Rayon,
        [EnumMember(Value = "Recycled Cotton")]
        Recycled_Cotton,
        [EnumMember(Value = "Recycled Polyamide")]
        Recycled_Polyamide,
        [EnumMember(Value = "Recycled Polyester")]
        Recycled_Polyester,
        [EnumMember(Value = "Silk")]
        Silk,
        [EnumMember(Value = "Spandex")]
        Spandex,
        [EnumMember(Value = "Tactel")]
        Tactel,
        [EnumMember(Value = "Triacetate")]
        Triacetate,
        [EnumMember(Value = "Vicugna")]
        Vicugna,
        [EnumMember(Value = "Vinyl")]
        Vinyl,
        [EnumMember(Value = "Virgin Wool")]
        Virgin_Wool,
        [EnumMember(Value = "Wild Silk")]
        Wild_Silk,
        /// <summary>
        /// Yack is the last member, so new members appended after it leave the integer values of
        /// all existing members unchanged.
        /// </summary>
        [EnumMember(Value = "Yack")]
        Yack,
    }
}
