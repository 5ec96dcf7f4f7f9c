using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Phx.Components.Infrastructure;

namespace System.Diagnostics
{
    /// <summary>
    /// Extension for tracing contents
    /// </summary>
    public static class TraceExtension
    {
        /// <summary>
        /// The filter
        /// </summary>
        private static readonly List<Type> filter = new List<Type>();

        /// <summary>
        /// Dump a object with a (normal) trace befehl
        /// </summary>
        /// <typeparam name="T">Type of the value</typeparam>
        /// <param name="instance">Value of the type T</param>
        public static void Dump<T>(T instance) where T : class
        {
            // Null instances are ignored instead of producing an empty dump.
            if (instance == null)
            {
                return;
            }

            // Dumps by the static type T, not the runtime type, so members of a derived instance
            // are not listed unless T declares them.
            DumpByType(typeof(T), instance, true);
        }

        /// <summary>
        /// Enables the logging for type.
        /// </summary>
        /// <typeparam name="T">The 1. Type</typeparam>
        public static void EnableLoggingForType<T>()
        {
            // The list allows duplicates, so enabling a type twice needs two disables to switch it
            // off again.
            TraceExtension.filter.Add(typeof(T));
        }

        /// <summary>
        /// Disables the logging for type.
        /// </summary>
        /// <typeparam name="T">The 1. Type</typeparam>
        public static void DisableLoggingForType<T>()
        {
            // Removes only one occurrence of the type.
            TraceExtension.filter.Remove(typeof(T));
        }

        /// <summary>
        /// Writes the specified format.
        /// </summary>
        /// <typeparam name="T">The 1st type</typeparam>
        /// <param name="text">The format</param>
        public static void Write<T>(string text)
        {
            // Tracing is off for every type until EnableLoggingForType has been called for it.
            if (TraceExtension.filter.Contains(typeof(T)))
            {
                Log.Write(text);
            }
        }

        /// <summary>
        /// Writes the specified format.
        /// </summary>
        /// <typeparam name="T">The 1st type</typeparam>
        /// <param name="format">The format</param>
        /// <param name="args">The args.</param>
        public static void Write<T>(string format, params object[] args)
        {
            if (TraceExtension.filter.Contains(typeof(T)))
            {
                // Formatting happens only when the type is enabled, so disabled calls cost just
                // the filter lookup.
                Log.Write(string.Format(format, args));
            }
        }

        /// <summary>
        /// Writes the message to the on fileOutput (Console, FileStream,..) Attached listener
        /// </summary>
        /// <param name="type">Type of the instance</param>
        /// <param name="instance">The instance.</param>
        /// <param name="recursive">if set to true then dump all base classes also</param>
        private static void DumpByType(Type type, object instance, bool recursive)
        {
            Trace.TraceInformation("Dump {0}, {1}", type, instance);
            Trace.TraceInformation("{");
            // Every increment is paired with the decrement below; an exception while reading a
            // member would leave the indent raised.
            Trace.IndentLevel++;
            // GetMembers returns only public members, and already includes inherited ones, so base
            // classes are listed again by the recursion.
            var members = type.GetMembers();
            foreach (var memberInfo in members)
            {
                switch (memberInfo.MemberType)
                {
                    case MemberTypes.Field:
                        object value = type.GetField(memberInfo.Name).GetValue(instance);
                        if (value != null)
                        {
                            Trace.TraceInformation("{0} ({1}) = {2}", memberInfo.Name, memberInfo.MemberType, value);
                        }
                        else
                        {
                            Trace.TraceInformation("{0} ({1}) = ?", memberInfo.Name, memberInfo.MemberType);
                        }

                        break;

                    case MemberTypes.Property:
                        // Indexed properties and write-only properties are skipped because the
                        // getter is called with no arguments.
                        PropertyInfo propertyInfo = (PropertyInfo)memberInfo;
                        MethodInfo getMethod = propertyInfo.GetGetMethod();
                        if (getMethod == null || propertyInfo.GetIndexParameters().Length > 0)
                        {
                            break;
                        }

                        object invokeValue = getMethod.Invoke(instance, null);
                        if (invokeValue != null)
                        {
                            Trace.TraceInformation("{0} ({1}) = {2}", memberInfo.Name, memberInfo.MemberType, invokeValue);
                        }
                        else
                        {
                            Trace.TraceInformation("{0} ({1}) = ?", memberInfo.Name, memberInfo.MemberType);
                        }

                        break;
                }
            }

            // Recursion stops at object, whose BaseType is null.
            if (recursive && type.BaseType != null)
            {
                TraceExtension.DumpByType(type.BaseType, instance, recursive);
            }

            Trace.IndentLevel--;
            Trace.TraceInformation("}");
        }
    }
}
