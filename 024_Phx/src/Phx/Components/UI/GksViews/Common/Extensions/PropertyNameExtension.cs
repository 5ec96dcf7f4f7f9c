/*
 * Returns the member name from a lambda whose body is a member access, so () => this.Zoom gives
 * "Zoom". Any other body, such as a method call, gives an empty string. The source argument only
 * fixes the type parameter.
 */
namespace Phx.Components.UI.GksViews.Common.Extensions;

using System;
using System.Linq.Expressions;

public static class PropertyNameExtension
{
	public static string GetPropertyName<TClass, TProperty>(this TClass source, Expression<Func<TProperty>> expression) where TClass : class
	{
		if (!(expression.Body is MemberExpression memberExpression))
		{
			return string.Empty;
		}
		return memberExpression.Member.Name;
	}

	public static string GetPropertyName<TClass, TProperty>(this TClass source, Expression<Func<TClass, TProperty>> expression) where TClass : class
	{
		if (!(expression.Body is MemberExpression memberExpression))
		{
			return string.Empty;
		}
		return memberExpression.Member.Name;
	}
}
