namespace Phx.Components.UI.BasicControls.Helpers
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Contains reflection helper methods
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// Set a value with reflection on a object property.
        /// </summary>
        /// <param name="item">
        /// The item with the property.
        /// </param>
        /// <param name="propertyName">
        /// The name of the property.
        /// Example: Value
        /// It is also possible to write a path to the property. The used character is a ".".
        /// Example: Value.Text.Length
        /// </param>
        /// <param name="value">
        /// The value which should be assigned
        /// </param>
        public static void SetValueOnProperty(object item, string propertyName, object value)
        {
            // Resolves every path segment except the last, so hostElement is the object that owns
            // the final property.
            var propInfo = GetPropertyInfo(item, propertyName, out var hostElement);
            if (propInfo != null && propInfo.CanWrite)
            {
                // A string assigned to a Nullable property always clears it to null, whatever the
                // string holds, because the string itself could not be stored there.
                if (value is string && propInfo.PropertyType.IsGenericType &&
                    propInfo.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    propInfo.SetValue(hostElement, null);
                    return;
                }

                propInfo.SetValue(hostElement, value);
            }
        }

        /// <summary>
        /// Gets the property value on the given item.
        /// </summary>
        /// <param name="item">
        /// The item on which the property should be read.
        /// </param>
        /// <param name="propertyName">
        /// The name of the property which should be read.
        /// It is also possible to write a path to the property. The used character is a ".".
        /// Example: Value.Text.Length
        /// </param>
        /// <returns>
        /// The property value.
        /// </returns>
        public static object GetProperty(object item, string propertyName)
        {
            var prop = GetPropertyInfo(item, propertyName, out var hostElement);
            if (prop != null && prop.CanRead)
            {
                return prop.GetValue(hostElement);
            }

            return null;
        }

        /// <summary>
        /// Gets the property information of the property identified by the given propertyName.
        /// </summary>
        /// <param name="sourceObject">
        /// The source object which has the property.
        /// </param>
        /// <param name="propertyName">
        /// The name of the property(possibly with a property path).
        /// </param>
        /// <param name="hostElement">
        /// Returns the property host element.
        /// </param>
        /// <returns>
        /// Returns the property info.
        /// </returns>
        public static PropertyInfo GetPropertyInfo(object sourceObject, string propertyName, out object hostElement)
        {
            PropertyInfo retPropInfo = null;
            hostElement = sourceObject;

            // "Items[2].Name" splits into "Items[2]" and "Name"; the counter i marks the last
            // segment, whose owner is not stepped into.
            string[] splittedPropName = propertyName.Split('.');
            int i = 0;
            foreach (var propName in splittedPropName)
            {
                i++;
                // A null anywhere along the path ends the walk and yields null rather than
                // throwing.
                if (hostElement == null)
                {
                    retPropInfo = null;
                    break;
                }

                if (!propName.Contains("["))
                {
                    retPropInfo = hostElement.GetType().GetProperty(propName);
                    // On the last segment the owner is kept, so callers read or write the property
                    // on it.
                    if (retPropInfo != null && i != splittedPropName.Length)
                    {
                        hostElement = retPropInfo.GetValue(hostElement, null);
                    }
                }
                else
                {
                    // Collection
                    int indexOfBrace = propName.IndexOf("[", StringComparison.Ordinal) + 1;
                    string subPropName = propName.Substring(0, indexOfBrace - 1);
                    // For "Items[2]" the brace sits at 5, giving name "Items" and index "2"; the
                    // text between the brackets is taken without the closing bracket.
                    string subPropIndex = propName.Substring(indexOfBrace, propName.Length - indexOfBrace - 1);

                    // A non-numeric index leaves 0, which still selects the first element of an
                    // array or list.
                    int.TryParse(subPropIndex, out var subPropIntIndex);

                    // Indexer
                    if (string.IsNullOrEmpty(subPropName))
                    {
                        // A segment like "[abc]" with no name reads the type's indexer "Item";
                        // only Guid and byte keys are converted, any other key type is passed as
                        // null.
                        var indexerPropDescriptor = hostElement.GetType().GetProperty("Item", BindingFlags.Public | BindingFlags.Instance);
                        if (indexerPropDescriptor != null)
                        {
                            var indexParameterDescriptor = indexerPropDescriptor.GetIndexParameters().FirstOrDefault();
                            if (indexParameterDescriptor != null)
                            {
                                var fct = indexerPropDescriptor.GetGetMethod();

                                object parameterData = null;
                                if (indexParameterDescriptor.ParameterType == typeof(Guid))
                                {
                                    parameterData = new Guid(subPropIndex);
                                }
                                else if (indexParameterDescriptor.ParameterType == typeof(byte))
                                {
                                    parameterData = (byte)subPropIntIndex;
                                }

                                hostElement = fct.Invoke(hostElement, new[] { parameterData });
                            }
                        }
                    }

                    // After an indexer step subPropName is empty, so this looks up a property
                    // named "" on the new host.
                    retPropInfo = hostElement.GetType().GetProperty(subPropName);
                    if (retPropInfo != null)
                    {
                        object element = retPropInfo.GetValue(hostElement, null);

                        // Arrays, lists and dictionaries are stepped into only when more segments
                        // follow; a trailing indexed segment returns the collection property
                        // itself.
                        if (element == null)
                        {
                            if (i != splittedPropName.Length)
                            {
                                hostElement = null;
                            }
                        }
                        else if (element.GetType().IsArray)
                        {
                            if (element is Array elementList)
                            {
                                if (i != splittedPropName.Length)
                                {
                                    hostElement = elementList.GetValue(subPropIntIndex);
                                }
                            }
                        }
                        else if (element is IList elementList)
                        {
                            if (i != splittedPropName.Length)
                            {
                                hostElement = elementList[subPropIntIndex];
                            }
                        }
                        else if (element is IDictionary dictionary)
                        {
                            if (i != splittedPropName.Length)
                            {
                                // The dictionary key type is taken from its first generic
                                // argument, and the bracket text is converted to it, so "[5]" on a
                                // string-keyed dictionary looks up "5".
                                var indexerType = dictionary.GetType().GenericTypeArguments.First();

                                var indexer = Convert.ChangeType(subPropIndex, indexerType);
                                hostElement = dictionary[indexer];
                            }
                        }
                    }
                }
            }

            return retPropInfo;
        }
    }
}
