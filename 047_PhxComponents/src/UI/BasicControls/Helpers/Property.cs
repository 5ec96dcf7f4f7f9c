/*
 * Turns a lambda such as () => a.B.C into the dotted property path B.C. Also compares a
 * changed-property name against a reference name.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Phx.Components.UI.BasicControls.Helpers {
    public static class Property {
        /// <summary>
        /// The lambda body must be a member access, or the cast throws InvalidCastException. The
        /// walk starts at the last member and moves outward, prepending each property it passes. It
        /// stops at the first member that is not a property, such as a captured variable's closure
        /// field, or at any other node. A conversion node is looked through, so () =&gt; ((X)a.B).C
        /// also gives B.C.
        /// </summary>
        public static string NameOf<T>(Expression<Func<T>> expression) {
            var body = (MemberExpression)expression.Body;
            string path = body.Member.Name;
            while (true) {
                if (body.Expression is MemberExpression memberExpression) {
                    body = memberExpression;
                    if (body.Member is PropertyInfo info) {
                        path = info.Name + "." + path;
                        continue;
                    }

                    break;
                }

                if (!(body.Expression is UnaryExpression unaryExpression)) {
                    break;
                }

                if (!(unaryExpression.Operand is MemberExpression operand)) {
                    break;
                }

                body = operand;
                if (!(body.Member is PropertyInfo info2)) {
                    break;
                }

                path = info2.Name + "." + path;
            }

            return path;
        }

        /// <summary>
        /// A null or empty name matches every reference, following the INotifyPropertyChanged
        /// convention that it means all properties changed. Otherwise the names must match exactly,
        /// case-sensitively.
        /// </summary>
        public static bool ChangedValidation(string changedProperty, string refProperty) {
            if (string.IsNullOrEmpty(changedProperty))
                return true;
            
            return changedProperty == refProperty;
            

        }
    }
}
