/*
 * Creates instances of one implementation type through reflection, either fresh on every request
 * or as one shared instance once BindSingleton has cached it. The GetReference overloads check the
 * cached instance first and otherwise call Activator.CreateInstance, with or without constructor
 * arguments. Binding and unbinding take a lock on the object itself. An exception thrown inside
 * the constructor is rewrapped as InvalidProgramException.
 */
using System;

namespace Phx
{
    internal sealed class DependencyReference
    {
        private readonly Type implType;
        private object? singletonInstance;
        public DependencyReference(Type implType)
        {
            this.implType = implType;
        }

        /// <summary>
        /// Creates a new instance on every call, replacing any earlier one, and reports whether the
        /// cached reference is non-null.
        /// </summary>
        public bool BindSingleton()
        {
            lock (this)
            {
                singletonInstance = Activator.CreateInstance(implType);
                return singletonInstance != null;
            }
        }

        public void UnbindSingleton()
        {
            lock (this)
            {
                if (singletonInstance != null)
                {
                    // While a singleton is bound, this clears it, so later calls get a fresh
                    // instance per call.
                    singletonInstance = null;
                }
            }
        }

        /// <summary>
        /// The cast to T throws InvalidCastException when the instance is not a T.
        /// </summary>
        public T GetReference<T>()
        {
            if (singletonInstance != null)
            {
                return (T)singletonInstance;
            }

            try
            {
                return (T)Activator.CreateInstance(implType);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Source becomes the inner stack trace from just after its first " in "; if that
                // text is absent, IndexOf gives -1 and the substring starts at index 3.
                throw new InvalidProgramException("Constructor of " + implType + " crashed", ex.InnerException) { Source = ex.InnerException.StackTrace.Substring(ex.InnerException.StackTrace.IndexOf(" in ", StringComparison.OrdinalIgnoreCase) + 4) };
            }
        }

        public object GetReference()
        {
            if (singletonInstance != null)
            {
                return singletonInstance;
            }

            try
            {
                return Activator.CreateInstance(implType);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                throw new InvalidProgramException("Constructor of " + implType + " crashed", ex.InnerException) { Source = ex.InnerException.StackTrace.Substring(ex.InnerException.StackTrace.IndexOf(" in ", StringComparison.OrdinalIgnoreCase) + 4) };
            }
        }

        /// <summary>
        /// Throws ArgumentException while a singleton is bound; otherwise Activator picks a
        /// constructor that fits the argument types.
        /// </summary>
        public T GetReference<T>(object[] parameters)
        {
            if (singletonInstance != null)
            {
                throw new ArgumentException("Singleton cannot have parameters");
            }

            try
            {
                return (T)Activator.CreateInstance(implType, parameters);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                throw new InvalidProgramException("Parameterized constructor of " + implType + " crashed", ex.InnerException) { Source = ex.InnerException.StackTrace.Substring(ex.InnerException.StackTrace.IndexOf(" in ", StringComparison.OrdinalIgnoreCase) + 4) };
            }
        }
    }
}
