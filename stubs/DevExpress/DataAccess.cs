// Stand-in for DevExpress.DataAccess.ObjectBinding.ObjectDataSource and DevExpress.Utils: an object
// data source gets its data by calling the method named by DataMember on its DataSource type (a
// static method, or an instance method of a new object); trusted classes are remembered.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.DataAccess.ObjectBinding
{
    public class ObjectDataSource
    {
        private int updateLevel;

        public string Name { get; set; }

        /// <summary>The type (or object) that gives the data.</summary>
        public object DataSource { get; set; }

        /// <summary>The name of the method or property that gives the data.</summary>
        public string DataMember { get; set; }

        /// <summary>The data got by the last Fill.</summary>
        public object Data { get; private set; }

        public void BeginUpdate() => updateLevel++;

        public void EndUpdate()
        {
            if (updateLevel > 0) updateLevel--;
        }

        public void Fill()
        {
            var type = DataSource as Type ?? DataSource?.GetType();
            if (type == null || string.IsNullOrEmpty(DataMember))
            {
                Data = DataSource is Type ? null : DataSource;
                return;
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
            var method = type.GetMethod(DataMember, flags, null, Type.EmptyTypes, null);
            var property = method == null ? type.GetProperty(DataMember, flags) : null;
            if (method == null && property == null)
                throw new MissingMemberException(type.FullName, DataMember);
            var isStatic = method?.IsStatic ?? property.GetMethod.IsStatic;
            var target = isStatic ? null : DataSource is Type ? Activator.CreateInstance(type) : DataSource;
            Data = method != null ? method.Invoke(target, null) : property.GetValue(target);
        }
    }
}

namespace DevExpress.Utils
{
    public static class DeserializationSettings
    {
        private static readonly HashSet<Type> trusted = new HashSet<Type>();

        public static void RegisterTrustedClass(Type type) => trusted.Add(type);

        public static bool IsTrustedType(Type type) => trusted.Contains(type);
    }
}
