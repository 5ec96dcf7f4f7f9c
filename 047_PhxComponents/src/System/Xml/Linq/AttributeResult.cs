/*
 * Internal three-way result: success, value not found, or invalid value.
 */
namespace System.Xml.Linq;

internal enum AttributeResult
{
	Success,
	ValueNotFound,
	InvalidValue
}
