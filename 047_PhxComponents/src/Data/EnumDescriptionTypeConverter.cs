/*
 * Turns enum values into display strings using their Description attribute, falling back to the
 * member name.
 */
using System;
using System.ComponentModel;
using System.Reflection;


namespace Phx.Components.Data
{
	public class EnumDescriptionTypeConverter : EnumConverter
	{
		public EnumDescriptionTypeConverter(Type type) : base(type)
		{ }

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value != null)
				{
					// The field is looked up by the value's ToString name. A combined flags value
					// like "A, B", or an undefined number, finds no field and yields an empty
					// string.
					FieldInfo fi = value.GetType().GetField(value.ToString());
					if (fi != null)
					{
						DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
						// Falls back to the member name when there is no Description or it is
						// empty.
						return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Description))) ? attributes[0].Description : value.ToString();
					}
				}

				return string.Empty;
			}

			// Conversions to any other target type use the normal EnumConverter behaviour.
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
