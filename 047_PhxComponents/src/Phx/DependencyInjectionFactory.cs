namespace Phx {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data;
    using Phx.Components.Infrastructure;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    /// <summary>
    /// Resolves a contract interface to an implementation by the Guid declared on that interface.
    /// An id can be resolved only when bindingConfiguration holds it. If visionCache has the same
    /// id, its built-in type is used directly; otherwise the class is loaded by name from the
    /// configured assembly file. Bound references are recorded in injectionHash so later requests
    /// skip this work. Lock order: injectionHash may be held while bindingConfiguration is taken,
    /// because the lazy and future overloads call Bind under injectionHash. Never take
    /// injectionHash while holding bindingConfiguration.
    /// </summary>
    [ThreadSafe]
    public static class DependencyInjectionFactory {
        /// <summary>
        /// Result of reading the Guid and Singleton attributes once per interface type, so
        /// GetInstance&lt;T&gt;() does not use reflection on every call. Only attributes declared
        /// on the interface itself count, because inherit is false.
        /// </summary>
        class InterfaceAttributeCacheElement {
            internal readonly Guid InterfaceGuid;
            internal readonly bool IsSingleton;
            /// <summary>
            /// A contract without GuidAttribute is cached with Guid.Empty, which
            /// GetInstance&lt;T&gt;() treats as unresolvable, so its error is traced only on the
            /// first request. A malformed Guid string makes Guid.Parse throw FormatException before
            /// anything is cached, so every later request throws again.
            /// </summary>
            internal InterfaceAttributeCacheElement(Type type) {
                // Get the GUID by the custom attribute
                var guidAttribute = type.GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
                if (guidAttribute == null) {
                    Trace.TraceError("There is no Guid attached to the contract {0}", type);
                    this.InterfaceGuid = Guid.Empty;
                    this.IsSingleton = false;
                } else {
                    this.InterfaceGuid = Guid.Parse(guidAttribute.Value);
                }
                // Read for every contract. When the Guid is missing the flag is never consulted,
                // because the lookup stops at the empty id.
                this.IsSingleton = type.GetCustomAttribute(typeof(SingletonAttribute), false) is SingletonAttribute;
            }
        }

        /// <summary>
        /// Maps a contract id to the implementation class name and assembly file name. The embedded
        /// configuration fills it in the type initializer, and afterwards only ChangeDynamicBinding
        /// changes it. Guard every access by locking the dictionary itself. An id missing here
        /// cannot be resolved even when visionCache has an entry for it.
        /// </summary>
        static readonly Dictionary<Guid, BindingDefinition> bindingConfiguration = new Dictionary<Guid, BindingDefinition>();
        /// <summary>
        /// Ids that Bind has already linked to a DependencyReference. Lock the dictionary itself
        /// for every access. An entry stays here even when Bind returned false because the
        /// singleton could not be created.
        /// </summary>
        static readonly Dictionary<Guid, DependencyReference> injectionHash = new Dictionary<Guid, DependencyReference>();
        /// <summary>
        /// Keyed by the assembly file name exactly as written in the binding, using the default
        /// ordinal, case-sensitive comparer. The same file under two spellings is therefore
        /// searched and cached twice.
        /// </summary>
        static readonly Dictionary<string, Assembly> loadedAssemblies = new Dictionary<string, Assembly>();
        /// <summary>
        /// Gates only the informational traces; errors are traced regardless. Trace configuration
        /// uses the switch name to turn it on.
        /// </summary>
        static readonly BooleanSwitch traceSwitch = new BooleanSwitch("DependencyInjectionFactory", string.Empty);

        // The caching method is not mandatory, it increments the performance a bit by caching the actual
        // interfaces
        static readonly ConcurrentDictionary<Type, InterfaceAttributeCacheElement> cachedInterfaces =
          new ConcurrentDictionary<Type, InterfaceAttributeCacheElement>();

        /// <summary>
        /// Built-in id-to-type table filled by InitPatches. It is written only in the type
        /// initializer, and Bind reads it without a lock. For the same id, an entry here takes
        /// precedence over the class and assembly named in bindingConfiguration.
        /// </summary>
        static readonly Dictionary<Guid, DependencyReference> visionCache = new Dictionary<Guid, DependencyReference>();

        /// <summary>
        /// Type initializer. Any exception here becomes a TypeInitializationException on every
        /// later use of the class, not just the first. Causes include a repeated id in InitPatches,
        /// a duplicate or malformed id in the configuration, and a missing root element.
        /// </summary>
        static DependencyInjectionFactory() {
            InitPatches();
            LoadConfiguration();

            // Runs after LoadConfiguration so it sees every configured entry. Entries added later
            // through ChangeDynamicBinding are not rewritten. Each configured assembly name that
            // IsVision accepts is replaced by the single combined assembly file name; for example,
            // "X.Business.Y.dll" is redirected while "X.Other.dll" is kept.
            foreach (var vision in bindingConfiguration) {
                var binding = vision.Value;
                if (IsVision(binding.Assembly)) {
                    binding.Assembly = "Dalranix.Cps.Vision.dll";
                }
            }
        }

        /// <summary>
        /// Gets the required instance.
        /// </summary>
        /// <typeparam name="T">
        /// The parameter must define a Guid and a target interface
        /// </typeparam>
        /// <returns>
        /// As reference type Vision will return null in case no binding is found.
        /// Thread-safe
        /// </returns>
        public static T GetInstance<T>() where T : class {
            // Only this overload uses cachedInterfaces; every other overload reads the attributes
            // again on each call. A call with no arguments binds here rather than to the params
            // overload, because C# prefers the normal form over the expanded params form.
            var interfaceType = typeof(T);
            InterfaceAttributeCacheElement cachedItem;
            // Both lookups and the add run under the same lock, so at most one element is ever
            // built per type.
            lock (cachedInterfaces) {
                cachedInterfaces.TryGetValue(interfaceType, out cachedItem);
                if (cachedItem == null) {
                    // Try again, as it might have changed since
                    cachedInterfaces.TryGetValue(interfaceType, out cachedItem);
                    if (cachedItem == null) {
                        cachedItem = new InterfaceAttributeCacheElement(interfaceType);
                        cachedInterfaces.TryAdd(interfaceType, cachedItem);
                    }
                }
            }
            // No Guid on the contract, so return null without consulting configuration.
            if (cachedItem.InterfaceGuid == Guid.Empty) {
                return default(T);
            }

            var interfaceId = cachedItem.InterfaceGuid;
            var isSingleton = cachedItem.IsSingleton;

            DependencyReference item;
            // Only the read holds the lock. Bind takes the locks it needs itself.
            lock (injectionHash) {
                injectionHash.TryGetValue(interfaceId, out item);
            }
            if (item != null) {
                // A recorded reference is reused without looking at bindingConfiguration again.
                // ChangeDynamicBinding removes it to force a new Bind.
                return (T)item.GetReference<T>();
            }
            // First request for this id resolves and records it. A false result yields null:
            // unknown id, assembly not loadable, class not found, or singleton creation failed.
            // The reason is in the trace.
            if (Bind(interfaceId, isSingleton, out item)) {
                return (T)item.GetReference<T>();
            }

            return default(T);
        }

        /// <summary>
        /// Gets a lazy instance over Vision internal dependency management.
        /// </summary>
        /// <typeparam name="T">Target interface</typeparam>
        /// <returns>Lazy container with the <see cref="Lazy{T}"/> type</returns>
        public static Lazy<T> GetInstanceLazy<T>()
            where T : class {
            // Only the type name is taken now, for the failure trace; resolution waits until Value
            // is first read.
            var interfaceType = typeof(T).ToString();

            // Lazy<T> defaults to ExecutionAndPublication: the factory runs once even under
            // concurrent Value calls, and any exception it throws is cached and rethrown on every
            // later Value. A null result is cached too, so a binding added after the first Value
            // is not seen by this instance.
            return new Lazy<T>(() => {
                var guidAttribute = typeof(T).GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
                if (guidAttribute == null) {
                    Trace.TraceError("There is no Guid attached to the contract {0}", typeof(T));
                    return default(T);
                }

                var interfaceId = Guid.Parse(guidAttribute.Value);
                var isSingleton = typeof(T).GetCustomAttribute(typeof(SingletonAttribute), false) is SingletonAttribute;

                // Lookup, Bind and GetReference all run while injectionHash is held, so the
                // implementation is constructed under that lock. The monitor is reentrant, so
                // nested resolutions from the constructor on the same thread proceed. Other
                // threads resolving any contract wait until construction finishes.
                lock (injectionHash) {
                    DependencyReference item;
                    if (injectionHash.TryGetValue(interfaceId, out item)) {
                        return (T)item.GetReference<T>();
                    }
                    if (Bind(interfaceId, isSingleton, out item)) {
                        return (T)item.GetReference<T>();
                    }
                }

                // Reached when the id is unknown or Bind failed before recording a reference.
                Trace.TraceError("Failed to create an instance for the contract {0}", interfaceType);

                return default(T);
            });
        }

        /// <summary>
        /// Same resolution as GetInstanceLazy&lt;T&gt;(), but the returned task has already been
        /// started. A failed resolution completes the task with null rather than faulting it.
        /// Exceptions from Guid parsing or construction fault the task and surface on Result or
        /// await.
        /// </summary>
        public static Task<T> GetInstanceFuture<T>()
            where T : class {
            var interfaceType = typeof(T).ToString();

            var task = new Task<T>(() => {
                var guidAttribute = typeof(T).GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
                if (guidAttribute == null) {
                    Trace.TraceError("There is no Guid attached to the contract {0}", typeof(T));
                    return default(T);
                }

                var interfaceId = Guid.Parse(guidAttribute.Value);
                var isSingleton = typeof(T).GetCustomAttribute(typeof(SingletonAttribute), false) is SingletonAttribute;

                // As in the lazy overload, construction runs with injectionHash held, so a long
                // constructor delays every other resolution.
                lock (injectionHash) {
                    DependencyReference item;

                    if (injectionHash.TryGetValue(interfaceId, out item)) {
                        return (T)item.GetReference<T>();
                    }

                    if (Bind(interfaceId, isSingleton, out item)) {
                        return (T)item.GetReference<T>();
                    }
                }

                Trace.TraceError("Failed to create an instance for the contract {0}", interfaceType);

                return default(T);
            });

            // Start schedules on TaskScheduler.Current. That is the thread pool unless this is
            // called from a task running on another scheduler, in which case the work runs there.
            task.Start();

            return task;
        }

        /// <summary>
        /// Gets a required instance over the type of the target interface
        /// </summary>
        /// <param name="type">The target interface</param>
        /// <returns>Reference type could be null</returns>
        public static object GetInstance(Type type) {
            // Only this Type overload checks for null. It throws ArgumentException rather than
            // ArgumentNullException.
            if (type == null) {
                throw new ArgumentException("Value cannot be null", "type");
            }

            // Attributes are read on every call; nothing is cached per type here.
            var guidAttribute = type.GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
            if (guidAttribute == null) {
                Trace.TraceError("There is no Guid attached to the contract {0}", type);
                return null;
            }

            var interfaceId = Guid.Parse(guidAttribute.Value);
            var isSingleton = type.GetCustomAttribute(typeof(SingletonAttribute), false) is SingletonAttribute;

            DependencyReference item;
            lock (injectionHash) {
                injectionHash.TryGetValue(interfaceId, out item);
            }
            if (item != null) {
                return item.GetReference();
            }
            // First request for this id resolves and records it. On false the result is null,
            // matching the generic overload.
            if (Bind(interfaceId, isSingleton, out item)) {
                return item.GetReference();
            }

            return null;
        }

        /// <summary>
        /// A null type is not checked here. The attribute lookup throws on the first Value, and
        /// Lazy caches that exception.
        /// </summary>
        public static Lazy<object> GetInstanceLazy(Type type) {
            return new Lazy<object>(() => {
                var guidAttribute = type.GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
                if (guidAttribute == null) {
                    Trace.TraceError("There is no Guid attached to the contract {0}", type);
                    return null;
                }

                var interfaceId = Guid.Parse(guidAttribute.Value);
                var isSingleton = type.GetCustomAttribute(typeof(SingletonAttribute), false) is SingletonAttribute;

                // Construction runs with injectionHash held, as in the generic lazy overload.
                lock (injectionHash) {
                    DependencyReference item;
                    if (injectionHash.TryGetValue(interfaceId, out item)) {
                        return item.GetReference();
                    }
                    if (Bind(interfaceId, isSingleton, out item)) {
                        return item.GetReference();
                    }
                }

                Trace.TraceError("Failed to create an instance for the contract {0}", type);

                return null;
            });
        }

        /// <summary>
        /// A null type faults the returned task instead of throwing from this call.
        /// </summary>
        public static Task<object> GetInstanceFuture(Type type) {
            var task = new Task<object>(() => {
                var guidAttribute = type.GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
                if (guidAttribute == null) {
                    Trace.TraceError("There is no Guid attached to the contract {0}", type);
                    return null;
                }

                var interfaceId = Guid.Parse(guidAttribute.Value);
                var isSingleton = type.GetCustomAttribute(typeof(SingletonAttribute), false) is SingletonAttribute;

                lock (injectionHash) {
                    DependencyReference item;
                    if (injectionHash.TryGetValue(interfaceId, out item)) {
                        return item.GetReference();
                    }
                    if (Bind(interfaceId, isSingleton, out item)) {
                        return item.GetReference();
                    }
                }

                Trace.TraceError("Failed to create an instance for the contract {0}", type);

                return null;
            });

            // Scheduled on TaskScheduler.Current, as in the generic overload.
            task.Start();

            return task;
        }

        /// <summary>
        /// Gets the required instance.
        /// </summary>
        /// <typeparam name="T">
        /// The parameter must define a Guid and a target interface
        /// </typeparam>
        /// <param name="parameters">The constructor's parameters</param>
        /// <returns>
        /// As reference type Vision will return null in case no binding is found.
        /// Thread-safe
        /// </returns>
        public static T GetInstance<T>(params object[] parameters) where T : class {
            // The parameters reach GetReference on every call, including when the reference was
            // bound earlier. A single null argument binds as a null array, not as an array holding
            // one null.
            var interfaceType = typeof(T).ToString();
            // Get the GUID by the custom attribute
            var guidAttribute = typeof(T).GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
            if (guidAttribute == null) {
                Trace.TraceError("There is no Guid attached to the contract {0}", typeof(T));
                return default(T);
            }

            var interfaceId = Guid.Parse(guidAttribute.Value);
            var isSingleton = typeof(T).GetCustomAttribute(typeof(SingletonAttribute), false) is SingletonAttribute;

            DependencyReference item;
            lock (injectionHash) {
                // Lookup and Bind run under one lock, so no other thread records this id in
                // between. Bind's return value is not used. The test below checks item, which is
                // non-null once Bind has recorded a reference, whether or not a singleton was
                // created.
                if (!injectionHash.TryGetValue(interfaceId, out item)) {
                    Bind(interfaceId, isSingleton, out item);
                }
            }

            // item is null when the id is unknown or the assembly or class could not be found.
            if (item != null) {
                return (T)item.GetReference<T>(parameters);
            }

            Trace.TraceError("Failed to create an instance for the contract {0}", interfaceType);

            return default(T);
        }

        /// <summary>
        /// Gets a lazy instance by the <see cref="Lazy{T}"/> type.
        /// </summary>
        /// <typeparam name="T">Target interface</typeparam>
        /// <param name="parameters">The class constructor's parameters</param>
        /// <returns>Lazy container</returns>
        public static Lazy<T> GetInstanceLazy<T>(params object[] parameters) where T : class {
            // Only the type name is evaluated now. The parameters array is captured by reference,
            // so changes to its elements before the first Value reach the constructor.
            var interfaceType = typeof(T).ToString();

            return new Lazy<T>(() => {
                var guidAttribute = typeof(T).GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
                if (guidAttribute == null) {
                    Trace.TraceError("There is no Guid attached to the contract {0}", typeof(T));
                    return default(T);
                }

                var interfaceId = Guid.Parse(guidAttribute.Value);
                var isSingleton = typeof(T).GetCustomAttribute(typeof(SingletonAttribute), false) is SingletonAttribute;

                // Construction with the parameters runs while injectionHash is held.
                lock (injectionHash) {
                    DependencyReference item;
                    if (injectionHash.TryGetValue(interfaceId, out item)) {
                        return (T)item.GetReference<T>(parameters);
                    }
                    if (Bind(interfaceId, isSingleton, out item)) {
                        return (T)item.GetReference<T>(parameters);
                    }
                }

                Trace.TraceError("Failed to create an instance for the contract {0}", interfaceType);

                return default(T);
            });
        }

        /// <summary>
        /// The task starts at once and reads the parameters array on its own thread. Changing the
        /// array's elements after this call races with construction.
        /// </summary>
        public static Task<T> GetInstanceFuture<T>(params object[] parameters)
            where T : class {
            var interfaceType = typeof(T).ToString();

            var task = new Task<T>(() => {
                var guidAttribute = typeof(T).GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
                if (guidAttribute == null) {
                    Trace.TraceError("There is no Guid attached to the contract {0}", typeof(T));
                    return default(T);
                }

                var interfaceId = Guid.Parse(guidAttribute.Value);
                var isSingleton = typeof(T).GetCustomAttribute(typeof(SingletonAttribute), false) is SingletonAttribute;

                // Lookup, Bind and construction run with injectionHash held, as in the other
                // future overloads.
                lock (injectionHash) {
                    DependencyReference item;
                    if (injectionHash.TryGetValue(interfaceId, out item)) {
                        return (T)item.GetReference<T>(parameters);
                    }
                    if (Bind(interfaceId, isSingleton, out item)) {
                        return (T)item.GetReference<T>(parameters);
                    }
                }

                Trace.TraceError("Failed to create an instance for the contract {0}", interfaceType);

                return default(T);
            });

            task.Start();

            return task;
        }

        /// <summary>
        /// Determines whether the class is known as a 'abstract class' (configuration is available)
        /// </summary>
        /// <typeparam name="T">Target interface (actually a class)</typeparam>
        /// <returns><c>true</c> in case this 'class' is defined in the configuration file, otherwise <c>false</c></returns>
        public static bool IsKnown<T>() {
            // Consults bindingConfiguration only. It returns true even when the assembly or class
            // cannot be loaded, and true for any id set by ChangeDynamicBinding. An id present
            // only in visionCache gives false, which also means it cannot be resolved.
            var guidAttribute = typeof(T).GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
            if (guidAttribute == null) {
                Trace.TraceError("There is no Guid attached to the contract {0}", typeof(T));
                return false;
            }

            var interfaceId = Guid.Parse(guidAttribute.Value);
            lock (bindingConfiguration) {
                return bindingConfiguration.TryGetValue(interfaceId, out var definition) && definition != null;
            }
        }

        /// <summary>
        /// Determines whether the target class has a defined instance attached.
        /// </summary>
        /// <typeparam name="T"><c>true</c> in case this 'class' has an instance attached (implemented type).</typeparam>
        /// <returns>A <c>bool</c> result</returns>
        public static bool IsLinked<T>() {
            // Consults injectionHash only. It becomes true once Bind has recorded the id,
            // including when the singleton creation then failed, and becomes false again after
            // ChangeDynamicBinding.
            var guidAttribute = typeof(T).GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
            if (guidAttribute == null) {
                Trace.TraceError("There is no Guid attached to the contract {0}", typeof(T));
                return false;
            }

            var interfaceId = Guid.Parse(guidAttribute.Value);
            lock (injectionHash) {
                return injectionHash.ContainsKey(interfaceId);
            }
        }

        /// <summary>
        /// Changes the class mapping from code and overrules the injection factory's configuration file.
        /// </summary>
        /// <typeparam name="T">The target interface type to bind to</typeparam>
        /// <param name="implClassname">The new class to load with (full qualified, shortname is not supported)</param>
        /// <param name="assemblyName">The class's required assembly</param>
        /// <returns></returns>
        public static bool ChangeDynamicBinding<T>(string implClassname, string assemblyName) {
            // Get the GUID by the custom attribute
            var guidAttribute = typeof(T).GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
            // A contract without a Guid cannot be rebound; nothing is changed and false is
            // returned.
            if (guidAttribute == null) {
                Trace.TraceError("There is no Guid attached to the contract {0}", typeof(T));
                return false;
            }
            var interfaceId = Guid.Parse(guidAttribute.Value);
            // Dropping the recorded reference makes the next request run Bind again with the new
            // definition. Instances handed out earlier, and any singleton held by the old
            // reference, are untouched. IsLinked reads the attribute again rather than reusing
            // interfaceId.
            if (IsLinked<T>()) {
                // Remove the prebuilt linkage
                lock (injectionHash) {
                    injectionHash.Remove(interfaceId);
                }
            }

            // Overwrites the entry or adds a new one. The file name does not pass through
            // IsVision. It must contain a dot, because Bind cuts the qualifier at the last one.
            // When the id is in visionCache, Bind still uses the built-in type and ignores
            // implClassname and assemblyName.
            lock (bindingConfiguration) {
                bindingConfiguration[interfaceId] = new BindingDefinition(implClassname, assemblyName);
            }

            if (traceSwitch.Enabled) {
                Trace.TraceInformation("Dependency Injection changed dynamic binding from {0}", typeof(T));
            }
            // True only means the definition was stored. Whether the class or assembly exists is
            // checked later, on the next resolution.
            return true;
        }

        /// <summary>
        /// Resolves interfaceId to a DependencyReference and records it in injectionHash. It
        /// returns false for empty configuration, an unconfigured id, an assembly that cannot be
        /// found or loaded, a class missing from it, or a failed singleton creation. In the first
        /// four cases item is null; in the last it is the reference already recorded.
        /// </summary>
        static bool Bind(Guid interfaceId, bool isSingleton, out DependencyReference item) {
            item = null;

            BindingDefinition bindingDefinition;
            lock (bindingConfiguration) {
                // Empty configuration means the embedded resource was missing or listed nothing.
                // Every id then fails, built-in ones included.
                if (bindingConfiguration.Count == 0) {
                    Trace.TraceError("Dependency Injections configuration not loaded or configured dynamic");
                    return false;
                }
                // The definition is read under the lock; assembly loading below runs without it.
                if (!bindingConfiguration.TryGetValue(interfaceId, out bindingDefinition)) {
                    Trace.TraceError("Dependency Injection has an unspecified contract with id " + interfaceId);
                    return false;
                }
            }

            DependencyReference binding;

            // Built-in entries skip assembly loading entirely; the configured definition only has
            // to exist.
            if (!visionCache.ContainsKey(interfaceId)) {
                Assembly assembly;

                if (!loadedAssemblies.TryGetValue(bindingDefinition.Assembly, out assembly)) {
                    // Strips the extension at the last dot before qualifying, e.g.
                    // "Sample.Business.dll" gives "Sample.Business". If the name has no dot,
                    // including the empty name stored for a missing assembly attribute,
                    // LastIndexOf returns -1. Substring then throws ArgumentOutOfRangeException,
                    // which is outside the try below and leaves Bind.
                    var assemblyFullQualifier =
                        bindingDefinition
                            .Assembly
                            .Substring(0, bindingDefinition.Assembly.LastIndexOf(".", StringComparison.OrdinalIgnoreCase))
                            .FormatFullQualifiedName();

                    // Exact FullName match against assemblies already in the AppDomain. An
                    // assembly loaded earlier by any path is reused rather than loaded again from
                    // the application directory.
                    assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(_asm => _asm.FullName == assemblyFullQualifier);

                    if (assembly != null) {
                        loadedAssemblies[bindingDefinition.Assembly] = assembly;
                    }
                    else {
                        try {
                            // The path is a plain concatenation with no separator inserted. The
                            // directory value must end with one for the file inside it to be
                            // named.
                            assembly = Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + bindingDefinition.Assembly);

                            // An assembly reporting an empty FullName is used for this bind but
                            // not cached, so the next bind loads it again.
                            if (!String.IsNullOrEmpty(assembly.FullName)) {
                                // The loaded assembly's FullName must begin with the expected
                                // qualifier, compared case-insensitively. The mismatch is thrown
                                // here and caught below, so it is traced and Bind returns false
                                // like any load failure.
                                if (assembly.FullName.IndexOf(assemblyFullQualifier, StringComparison.OrdinalIgnoreCase) != 0) {
                                    throw new VersionNotFoundException(assemblyFullQualifier);
                                }
                                loadedAssemblies[bindingDefinition.Assembly] = assembly;

                                if (traceSwitch.Enabled) {
                                    Trace.TraceInformation("Dependency Injection loaded {0}", assembly.FullName);
                                }
                            }
                        }
                        catch (Exception ex) {
                            // Any load failure, the prefix mismatch above included, ends here with
                            // only the exception message traced.
                            Trace.TraceError("Dependency Injections required assembly {0} cannot be loaded because {1}", bindingDefinition.Assembly, ex.Message);
                            return false;
                        }
                    }
                }

                // Implementation must be the namespace-qualified class name. Assembly.GetType
                // returns null for a short or unknown name rather than throwing, and that null is
                // reported here.
                var type = assembly.GetType(bindingDefinition.Implementation);
                if (type == null) {
                    Trace.TraceError("Dependency Injection cannot find implementation class {0} in assembly {1}",
                                      bindingDefinition.Implementation, assembly.FullName);
                    return false;
                }

                // A fresh DependencyReference is created for each bind of a configured id, so
                // nothing from a reference replaced by ChangeDynamicBinding carries over.
                binding = new DependencyReference(type);
            }
            else {
                // Built-in ids hand back the same DependencyReference object on every bind, so
                // whatever it holds survives ChangeDynamicBinding.
                binding = visionCache[interfaceId];
            }

            // item is set before the singleton is created, so callers receive the reference even
            // when Bind returns false below.
            item = binding;

            // Recorded before BindSingleton. If singleton creation fails the entry stays, IsLinked
            // reports true, and later requests take the cached path.
            lock (injectionHash) {
                injectionHash[interfaceId] = binding;
            }

            // Only contracts marked with SingletonAttribute create their instance here, at bind
            // time.
            if (isSingleton && !binding.BindSingleton()) {
                Trace.TraceError("Failed to create an instance for the contract with id {0}", interfaceId);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Manifest resource names carry the default namespace and folder as a prefix, so the
        /// configuration is found by substring and the first match wins. A second resource whose
        /// name also contains it would be ignored.
        /// </summary>
        static void LoadConfiguration() {
            var name = Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(n => n.Contains("DIFactoryConfig.xml"));

            var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
            // With no stream nothing is read and bindingConfiguration stays empty, so every later
            // Bind fails with the "not loaded" trace.
            if (resourceStream is not null) {
                // The root element must be ContractDefinition. With any other root, Element
                // returns null and ReadConfiguration throws NullReferenceException inside the type
                // initializer.
                var document = XDocument.Load(resourceStream);

                ReadConfiguration(document.Element("ContractDefinition"));
            }
        }

        /// <summary>
        /// Every child element of the root is one binding, whatever the element is called.
        /// Attributes are matched by local name: id, impl and assembly; any other attribute is
        /// skipped. A missing impl or assembly is stored as an empty string, which then fails in
        /// Bind.
        /// </summary>
        static void ReadConfiguration(XElement root) {
            foreach (var element in root.Elements()) {
                var impl = string.Empty;
                var assembly = string.Empty;
                Guid id = Guid.Empty;
                var attributes = element.Attributes();
                foreach (var attribute in attributes) {
                    switch (attribute.Name.LocalName) {
                        case "id":
                            // Guid.Parse throws FormatException on a malformed id, which fails
                            // type initialization.
                            id = Guid.Parse(attribute.Value);
                            lock (bindingConfiguration) {
                                // A repeated id in the file is fatal: this FormatException escapes
                                // the type initializer. Duplicates are checked only against
                                // entries already added, so the first occurrence is never
                                // reported.
                                if (bindingConfiguration.ContainsKey(id)) {
                                    throw new FormatException("Duplicate interface definition for id " + id);
                                }
                            }
                            break;

                        case "impl":
                            impl = attribute.Value;
                            break;

                        case "assembly":
                            assembly = attribute.Value;
                            break;
                    }
                }
                // An element without an id attribute is dropped without any trace.
                if (id != Guid.Empty) {
                    lock (bindingConfiguration) {
                        bindingConfiguration.Add(id, new BindingDefinition(impl, assembly));
                    }
                }
            }
        }

        /// <summary>
        /// Built-in id-to-type table. Each id must equal the Guid declared on its contract
        /// interface, and an entry takes effect only when the configuration lists the same id. Add
        /// throws ArgumentException on a repeated id, which fails the type initializer, so every
        /// new entry needs a unique id.
        /// </summary>
        static void InitPatches() {
            visionCache.Add(Guid.Parse("39FED507-353E-407C-8DE9-308A7A14E898"), new DependencyReference(typeof(Phx.Components.Business.StateSelection)));
            visionCache.Add(Guid.Parse("F956D7AF-A21E-4664-A672-9816F25DF649"), new DependencyReference(typeof(Phx.Components.Business.CopyDeployment)));
            visionCache.Add(Guid.Parse("B03DF7B7-AA59-4648-ABE1-81DDDBE8E7C8"), new DependencyReference(typeof(Phx.Components.Business.YarnCarrierDistributor)));
            visionCache.Add(Guid.Parse("6CAFE0AE-C507-4431-99A3-28D43A686A48"), new DependencyReference(typeof(Phx.Components.Business.SearchQueryParser)));
            visionCache.Add(Guid.Parse("9FDF8941-0690-4CFD-9F55-75ED5A528CC1"), new DependencyReference(typeof(Phx.Components.Business.SearchQueryBuilder)));
            visionCache.Add(Guid.Parse("88FB2444-B430-4546-A421-9075E7F256F2"), new DependencyReference(typeof(Phx.Components.Business.PendingFormUpdater)));
            visionCache.Add(Guid.Parse("E3B8E00B-2820-4F82-9B8C-C6A7F6B656EF"), new DependencyReference(typeof(Phx.Components.Business.ReplaceStart)));
            visionCache.Add(Guid.Parse("610F1FB3-FF9D-4034-A608-0BE95708ADBA"), new DependencyReference(typeof(Phx.Components.Business.ShapeLineParameter)));
            visionCache.Add(Guid.Parse("759BADD0-42D3-40DE-991C-9187CEC4D900"), new DependencyReference(typeof(Phx.Components.Business.LineObject)));
            visionCache.Add(Guid.Parse("9BB99FA2-78FA-48B3-9148-3C29BEC55B27"), new DependencyReference(typeof(Phx.Components.Business.GroupedLineObjects)));
            visionCache.Add(Guid.Parse("E43C28F6-B75F-487E-B5FB-3B5DE5B9C496"), new DependencyReference(typeof(Phx.Components.Business.Technic1x1)));
            visionCache.Add(Guid.Parse("F87F8C00-B0E5-4172-8BE3-4AD2A6471415"), new DependencyReference(typeof(Phx.Components.Business.BurnInShape)));
            visionCache.Add(Guid.Parse("9F1880DF-5D5C-4BFE-9283-69900425AFED"), new DependencyReference(typeof(Phx.Components.Business.SintralFunctions)));
            visionCache.Add(Guid.Parse("9DD42146-B6AF-4250-A3DA-B88FC65B894D"), new DependencyReference(typeof(Phx.Components.Business.ShapeToPattern)));
            visionCache.Add(Guid.Parse("D5AD6B10-D684-4DCA-9D14-ED3FFEE881FB"), new DependencyReference(typeof(Phx.Components.Business.ShapeToRasterform)));
            visionCache.Add(Guid.Parse("D11400F3-9A2A-4443-9595-493E89A8814B"), new DependencyReference(typeof(Phx.Components.Business.UpdateRasterformBorderData)));
            visionCache.Add(Guid.Parse("38425414-8EC6-4196-9B2A-D23221DA5827"), new DependencyReference(typeof(Phx.Components.Business.RowRangeGrouper)));
            visionCache.Add(Guid.Parse("D2EC8896-6FD0-4F73-8616-BF64616DE1D0"), new DependencyReference(typeof(Phx.Components.Business.RowRangeGrouperCache)));
            visionCache.Add(Guid.Parse("02A949B8-4132-452B-BBDF-EF487F3C23D7"), new DependencyReference(typeof(Phx.Components.Business.ShapeToForm)));
            visionCache.Add(Guid.Parse("1EAB66DA-7A0A-49FD-BCB7-E1D2AE6ECFFC"), new DependencyReference(typeof(Phx.Components.Business.KeEditorCloseApply)));
            visionCache.Add(Guid.Parse("615858F0-28A0-4B9D-B737-9AC46C9B5F0D"), new DependencyReference(typeof(Phx.Components.Business.ColorAssignment)));
            visionCache.Add(Guid.Parse("74168E15-269F-419B-BC7E-C6F06A99C090"), new DependencyReference(typeof(Phx.Components.Business.SearchAndReplace)));
            visionCache.Add(Guid.Parse("2CF0DCA1-76CA-40F7-A4EF-19704D5137D4"), new DependencyReference(typeof(Phx.Components.Business.StatisticsTool)));
            visionCache.Add(Guid.Parse("05974593-8E1A-46EA-92F9-5653336DB95F"), new DependencyReference(typeof(Phx.Components.Business.ResizeStateFromShape)));
            visionCache.Add(Guid.Parse("C87F69DA-84AD-4757-8413-678BDA322E7D"), new DependencyReference(typeof(Phx.Components.Business.CreateDesignJacquard)));
            visionCache.Add(Guid.Parse("9E9E80BE-28BC-4EAB-867D-C9DFFD1A7F5D"), new DependencyReference(typeof(Phx.Components.Business.Update)));
            visionCache.Add(Guid.Parse("CC0589E3-0118-46F0-A12B-A42C51149351"), new DependencyReference(typeof(Phx.Components.Business.NewsFeed)));
            visionCache.Add(Guid.Parse("20234B7B-18E1-4E0D-9B8D-7076A16E635A"), new DependencyReference(typeof(Phx.Components.Business.JacquardBorderDesign)));
            visionCache.Add(Guid.Parse("1195F253-B265-451E-8A7E-1E4A9351586E"), new DependencyReference(typeof(Phx.Components.Business.JacquardTransitionDesign)));
            visionCache.Add(Guid.Parse("1EF8F58F-401B-4E14-9850-92FAB41BD224"), new DependencyReference(typeof(Phx.Components.Business.ImageToPatternElement)));
            visionCache.Add(Guid.Parse("3F1CCCF7-B3F0-488A-9DDD-8DBE001BE2CF"), new DependencyReference(typeof(Phx.Components.Business.UsedFlagChecker)));
            visionCache.Add(Guid.Parse("E9170FC6-7B83-475A-A2DD-281F670C6D50"), new DependencyReference(typeof(Phx.Components.Business.ShapingGrading)));
            visionCache.Add(Guid.Parse("CDE60209-470D-4F7B-82EB-D1944E54F7EB"), new DependencyReference(typeof(Phx.Components.Business.ShapingLineShape)));
            visionCache.Add(Guid.Parse("D2BC15E2-B319-49D7-950E-1C64F4C410B8"), new DependencyReference(typeof(Phx.Components.Business.SnsAccess)));
            visionCache.Add(Guid.Parse("709FA814-EB2F-437F-8FF2-843485DB27FF"), new DependencyReference(typeof(Phx.Components.Business.FtpMachineAccess)));
            visionCache.Add(Guid.Parse("96FD21CD-5FA8-40D7-994F-24EFDD46ADDC"), new DependencyReference(typeof(Phx.Components.Business.PatternElementRepetition)));
            visionCache.Add(Guid.Parse("7C583267-07B8-4E28-878A-99A4092EC624"), new DependencyReference(typeof(Phx.Components.Business.PatternElementTransformation)));
            visionCache.Add(Guid.Parse("855D09A3-89C2-4A19-8DA1-3872705E9B79"), new DependencyReference(typeof(Phx.Components.Business.KeOutOfDateVerify)));
            visionCache.Add(Guid.Parse("159EADF3-1F06-4DCC-95C0-3C821E264943"), new DependencyReference(typeof(Phx.Components.Business.MachineDataDependencies)));
            visionCache.Add(Guid.Parse("5AB7188D-9007-45E1-84F5-23D9DF751A80"), new DependencyReference(typeof(Phx.Components.Business.PlatingBorderDesign)));
            visionCache.Add(Guid.Parse("A1AF5497-BA2B-460A-8FE8-72CADBBD2459"), new DependencyReference(typeof(Phx.Components.Business.DetermineDesignSymbols)));
            visionCache.Add(Guid.Parse("3085B6B5-1CE8-426E-8285-0857E787FB7D"), new DependencyReference(typeof(Phx.Components.Business.ConvertGradingToLineShape)));
            visionCache.Add(Guid.Parse("6B50B75D-6C12-4E31-86AD-83C6181BDE4E"), new DependencyReference(typeof(Phx.Components.Business.UpdatePendingFormService)));
            visionCache.Add(Guid.Parse("A8CA5EC7-83D4-4E96-B74B-47CF5B3E598A"), new DependencyReference(typeof(Phx.Components.Business.UpdateExpandedStateService)));
            visionCache.Add(Guid.Parse("AD7A4960-3255-407D-A8AF-7D8A6789C824"), new DependencyReference(typeof(Phx.Components.Business.OrderManagement)));
            visionCache.Add(Guid.Parse("785E2412-AFEA-43E6-8F4A-E2D1F6A43891"), new DependencyReference(typeof(Phx.Components.Business.Independency)));
            visionCache.Add(Guid.Parse("992B208C-4B01-41F2-AAB8-7730A67078EF"), new DependencyReference(typeof(Phx.Components.Business.YcViewBusiness)));
            visionCache.Add(Guid.Parse("1FDF7489-50D8-418B-A19A-F2604B74B728"), new DependencyReference(typeof(Phx.Components.Business.UpdateRecolorSlimStateService)));
            visionCache.Add(Guid.Parse("47452EF2-CC6C-4065-976C-C2A4B6B6890B"), new DependencyReference(typeof(Phx.Components.Business.CalculateMultiSteppings)));
            visionCache.Add(Guid.Parse("A0D9C8F8-BE18-4D45-8F03-8DA812970413"), new DependencyReference(typeof(Phx.Components.Business.BurnInShapeEmulator)));
            visionCache.Add(Guid.Parse("AF8DD2D5-4676-473A-9326-7530E37E56A5"), new DependencyReference(typeof(Phx.Components.Business.PhxDataObject)));
            visionCache.Add(Guid.Parse("E47244E4-439D-4F4E-A701-13D08C2C6577"), new DependencyReference(typeof(Phx.Components.Business.FileGroupDescriptor)));
            visionCache.Add(Guid.Parse("677B7714-DE77-4E2B-BBB1-BFA3B43831D7"), new DependencyReference(typeof(Phx.Components.Business.PatternProjectGroupDescriptor)));
            visionCache.Add(Guid.Parse("6633E8B7-074E-47FF-B8F1-0F70446A505B"), new DependencyReference(typeof(Phx.Components.Business.CASegments)));
            visionCache.Add(Guid.Parse("730D6F8B-895A-407C-B42C-37094A90AF3D"), new DependencyReference(typeof(Phx.Components.Business.Drawing.DrawingAttributesValidator)));
            visionCache.Add(Guid.Parse("2D731E6F-7B78-48B5-9617-C0CB8EF47CF6"), new DependencyReference(typeof(Phx.Components.Business.MinimizeKnittingElement)));
            visionCache.Add(Guid.Parse("85BD3E35-CE3B-46AE-B972-815C577E0DD2"), new DependencyReference(typeof(Phx.Components.Business.KeTiles)));
            visionCache.Add(Guid.Parse("B8F9FD6C-170B-4DA7-8A2E-2762DAD77600"), new DependencyReference(typeof(Phx.Components.Business.DrawingJacquardApply)));
            visionCache.Add(Guid.Parse("F6DE90CA-4875-4AE0-8042-B6E1149F3761"), new DependencyReference(typeof(Phx.Components.Business.ExportDxf)));
            visionCache.Add(Guid.Parse("F5148A91-FCDF-45EF-A1EB-51AD0BF38D7B"), new DependencyReference(typeof(Phx.Components.Business.McJacquard)));
            visionCache.Add(Guid.Parse("37A57758-D453-43CE-ADC8-917B4EA35F71"), new DependencyReference(typeof(Phx.Components.Business.ImageToPattern)));
            visionCache.Add(Guid.Parse("1A81633D-3BD3-4EAB-9066-FD9CDAE9C7BF"), new DependencyReference(typeof(Phx.Components.Business.MASegments)));
            visionCache.Add(Guid.Parse("86566E25-2CEC-4BAC-A68F-629085AABEE6"), new DependencyReference(typeof(Phx.Components.Business.CalculateYarnConsumption)));
            visionCache.Add(Guid.Parse("1B383936-E2C2-4275-8CD4-CAB1A8E04612"), new DependencyReference(typeof(Phx.Components.Business.LicenseManager)));
            visionCache.Add(Guid.Parse("8CB220D4-94AC-4E31-9238-30683769B47A"), new DependencyReference(typeof(Phx.Components.Business.CreateYcReport)));
            visionCache.Add(Guid.Parse("613D8853-E123-4742-9852-9EBA2F8E776B"), new DependencyReference(typeof(Phx.Components.Business.FeatureCheck)));
            visionCache.Add(Guid.Parse("C3DF3C28-7F63-4675-BC09-F71561608687"), new DependencyReference(typeof(Phx.Components.Business.RepeatSegments)));
            visionCache.Add(Guid.Parse("C5CC21D2-7C54-4EAD-8256-BAE88B1BEF89"), new DependencyReference(typeof(Phx.Components.Business.CAMirroring)));
            visionCache.Add(Guid.Parse("7EEA4976-DDCE-492A-A7B5-5EE30CF08395"), new DependencyReference(typeof(Phx.Components.Business.CreateShapeFromPattern)));
            visionCache.Add(Guid.Parse("B335176C-54AA-4A01-86F4-4F08FAABB0FE"), new DependencyReference(typeof(Phx.Components.Business.CreateShapeFromPatternParameter)));
            visionCache.Add(Guid.Parse("8136A7C6-C84C-4F8B-9975-5A7B9CA200F6"), new DependencyReference(typeof(Phx.Components.Business.DesignPatternChecks)));
            visionCache.Add(Guid.Parse("685310BF-6AFD-4828-89F0-7034C016307C"), new DependencyReference(typeof(Phx.Components.Business.AssignColorArrangements)));
            visionCache.Add(Guid.Parse("03541E4A-5171-44FC-838A-B3D048CE2AFB"), new DependencyReference(typeof(Phx.Components.Business.PatternConverter)));
            visionCache.Add(Guid.Parse("F2B4EF1A-BCD6-4EA7-982B-0CD02BD2EBA2"), new DependencyReference(typeof(Phx.Components.Business.ShuffleColorCombination)));
            visionCache.Add(Guid.Parse("A7DCE839-DF8A-4596-AEEF-9281F437A142"), new DependencyReference(typeof(Phx.Components.Business.PatternScaling)));
            visionCache.Add(Guid.Parse("76E222C4-F235-4214-95F4-A134AD03491A"), new DependencyReference(typeof(Phx.Components.Business.CardiganInStart)));
            visionCache.Add(Guid.Parse("AD56BAE3-861D-45BE-B720-E1BE90F25D49"), new DependencyReference(typeof(Phx.Components.Business.FadeOutJacquard)));
            visionCache.Add(Guid.Parse("09DD491B-ABED-4C99-AF46-290ED79054D5"), new DependencyReference(typeof(Phx.Components.Business.U3MExport)));
            visionCache.Add(Guid.Parse("774333A5-3A3C-4135-AD07-E842F8624DED"), new DependencyReference(typeof(Phx.Components.Business.SetShapePartData)));
            visionCache.Add(Guid.Parse("A03B59DC-DA13-484E-B432-541BE1C720C4"), new DependencyReference(typeof(Phx.Components.Business.Fournisseur)));
            visionCache.Add(Guid.Parse("19BFC1D5-8F8F-4A88-BD36-E7B4594FCA8C"), new DependencyReference(typeof(Phx.Components.Business.StateLayerMerger)));
            visionCache.Add(Guid.Parse("AB6762D2-4BE8-4B08-BC6B-6C4F8907A999"), new DependencyReference(typeof(Phx.Components.Business.MergedStateLayerCache)));
            visionCache.Add(Guid.Parse("095281F7-C51A-4499-A8DB-765CB57692F8"), new DependencyReference(typeof(Phx.Components.Business.PatternShop)));
            visionCache.Add(Guid.Parse("45F5F8F9-683E-4068-8B58-5924A9334C3E"), new DependencyReference(typeof(Phx.Components.Business.ColorPalette)));
            visionCache.Add(Guid.Parse("D98F6DBD-11AB-4E43-9E60-105288D12FDC"), new DependencyReference(typeof(Phx.Components.Business.FinishingStateBusiness)));
            visionCache.Add(Guid.Parse("9C2A86EB-7ACF-4CA7-9474-A2CBD2271E41"), new DependencyReference(typeof(Phx.Components.Business.BackupAndRestore)));
            visionCache.Add(Guid.Parse("1D71FC64-ABD3-434C-B00C-1E051B60B45A"), new DependencyReference(typeof(Phx.Components.Business.RasterFormFadeout)));
            visionCache.Add(Guid.Parse("8E83A635-DB5A-46C5-AB5E-0D526214C255"), new DependencyReference(typeof(Phx.Components.Business.MeasuringWheelYlc)));
            visionCache.Add(Guid.Parse("6180EFFB-9D46-4DE0-B2A1-FF4044AEB23F"), new DependencyReference(typeof(Phx.Components.Business.UpdateRasterFormPreviewService)));
            visionCache.Add(Guid.Parse("A51C7B20-1AEA-44C2-9B3A-B6E2B70FF807"), new DependencyReference(typeof(Phx.Components.Business.UpdateColorArrangements)));
            visionCache.Add(Guid.Parse("E94BB560-CF7B-47BB-ACD0-5FC008E8BE6F"), new DependencyReference(typeof(Phx.Components.Business.KwFoldSleeve)));
            visionCache.Add(Guid.Parse("A8E3B6F4-2733-40AF-9262-4A82E5D93D4D"), new DependencyReference(typeof(Phx.Components.Business.KwUnFoldJag)));
            visionCache.Add(Guid.Parse("EDB7CC66-C2BA-41AB-84B1-96841A3C47A1"), new DependencyReference(typeof(Phx.Components.Business.UserTemplates)));
            visionCache.Add(Guid.Parse("2BE923A2-90AF-4DEC-AF98-937F6916AA6C"), new DependencyReference(typeof(Phx.Components.Business.Diamond)));
            visionCache.Add(Guid.Parse("11DDA819-0A68-41C8-A4A7-408AAD7E1667"), new DependencyReference(typeof(Phx.Components.Business.ExportNp)));
            visionCache.Add(Guid.Parse("4D9F1EC4-9CE6-4EA8-ACCF-37310C46C516"), new DependencyReference(typeof(Phx.Components.Business.MultiplySwitchableCycles)));
            visionCache.Add(Guid.Parse("FEC6743A-EF55-4CBA-895D-2C4E845E1CA8"), new DependencyReference(typeof(Phx.Components.Business.SystemDirectionBasedCarriageDirection)));
            visionCache.Add(Guid.Parse("607871AD-5DFE-4CF2-B10A-0E1EB338063E"), new DependencyReference(typeof(Phx.Components.Business.PartialExpanderService)));
            visionCache.Add(Guid.Parse("6B4322CE-7FE7-4FC8-A633-4B088F0F4B64"), new DependencyReference(typeof(Phx.Components.Business.CreateRasterFormFromPattern)));
            visionCache.Add(Guid.Parse("AE369391-9DDB-4E94-9E1A-59A39C62C0F1"), new DependencyReference(typeof(Phx.Components.Business.SinglePatternMirroring)));
            visionCache.Add(Guid.Parse("9D51B223-DC0E-4310-8B82-32EC71531C1A"), new DependencyReference(typeof(Phx.Components.Business.KnitLan.KnitLan)));
            visionCache.Add(Guid.Parse("7F4A0991-BF0F-4841-9B17-4E0C68189EEE"), new DependencyReference(typeof(Phx.Components.Business.Drawing.Drawing2Wrapper)));
            visionCache.Add(Guid.Parse("5906A18A-E96F-4A12-A5C1-4037F950A518"), new DependencyReference(typeof(Phx.Components.Business.GlobalStatus)));
            visionCache.Add(Guid.Parse("32B16320-AC75-42FC-B5CE-D8F4FE635114"), new DependencyReference(typeof(Phx.Components.Business.Helpers.ClipboardPasteToGlobalStatus)));
            visionCache.Add(Guid.Parse("693CB258-D28B-4A9C-A117-59514F65B294"), new DependencyReference(typeof(Phx.Components.Business.SelectionService.SelectionService)));
            visionCache.Add(Guid.Parse("F9379A04-39F5-4308-9AA0-55077CF9F70A"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeDelete)));
            visionCache.Add(Guid.Parse("4F9D4418-287F-4334-B628-F8425B38A40B"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeDefault)));
            visionCache.Add(Guid.Parse("AAE1AF8C-E673-4611-A552-286B513F48CA"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeCdOptions)));
            visionCache.Add(Guid.Parse("48E53A95-E8F4-40E5-93EA-EAE0DC14FE1E"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeKnittingElement)));
            visionCache.Add(Guid.Parse("AED862CD-7988-4550-96FA-D9A094C3AEC1"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeColorArrangeElement)));
            visionCache.Add(Guid.Parse("ACF685F4-470D-4AFC-8ED0-E5D63E960F3D"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeModuleArrangementElement)));
            visionCache.Add(Guid.Parse("66367941-AE1C-430B-820A-34A05A091591"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributePatternElement)));
            visionCache.Add(Guid.Parse("0E17357E-965C-4137-9980-286B39B06D0E"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeFormNeedleData)));
            visionCache.Add(Guid.Parse("05BA3E90-F3D7-44B8-85DE-729F7E09C6FE"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeJacquard)));
            visionCache.Add(Guid.Parse("4C6431A5-201A-4AC5-A95F-D855E357A016"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeCdTransparent)));
            visionCache.Add(Guid.Parse("E120CA64-F777-4ABD-8DA4-76E80F8F5FD2"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeNdTransparency)));
            visionCache.Add(Guid.Parse("5A9A625A-2B67-425D-A9D9-AEB8BEB29774"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeInsertMode)));
            visionCache.Add(Guid.Parse("EDF38F4D-F697-4085-AF7B-BFDD6A4DDB7B"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DictionaryDrawingAttributes)));
            visionCache.Add(Guid.Parse("988BFA21-7CC0-41FB-903C-1D62625387A3"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeSystemModificationNeedleData)));
            visionCache.Add(Guid.Parse("8EF7A910-C38E-401E-8190-D72051669EF4"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributePatternElementRepetition)));
            visionCache.Add(Guid.Parse("B294D57E-1119-4E1D-AC3A-87A313D99821"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeKnittingElementRepetition)));
            visionCache.Add(Guid.Parse("C660A192-689D-463C-92AE-6A7F03D27F71"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeInsideOutsideForm)));
            visionCache.Add(Guid.Parse("C84EF9F9-2286-42F9-9A44-28022F86F310"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DrawingAttributeNeedleActions)));
            visionCache.Add(Guid.Parse("47A60F6F-B452-48EC-93CC-91C13D46240F"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.DictionaryTableDrawingAttributes)));
            visionCache.Add(Guid.Parse("694BC6EB-4B8D-4CE1-8D16-FBF4EDFD0794"), new DependencyReference(typeof(Phx.Components.Business.DrawingAttribute.ReplaceColorItem)));
            visionCache.Add(Guid.Parse("49A0D9A4-A874-4B87-9129-627E9DF92303"), new DependencyReference(typeof(Phx.Components.Business.OutputMessageService)));
            visionCache.Add(Guid.Parse("DD75E935-1407-412C-8D7D-BB57BFA6C2FA"), new DependencyReference(typeof(Phx.Components.Business.Importers.M1Import.ImportSPF)));
            visionCache.Add(Guid.Parse("78A6A5EB-1912-43D8-9662-01D19FFEF88B"), new DependencyReference(typeof(Phx.Components.Business.Importers.M1Import.ImportMDV)));
            visionCache.Add(Guid.Parse("64C82432-87EA-4245-B522-9B4B8516BE1B"), new DependencyReference(typeof(Phx.Components.Business.ImageImport)));
            visionCache.Add(Guid.Parse("B8994C93-4459-48C5-8738-C1FD3D3B8B13"), new DependencyReference(typeof(Phx.Components.Business.Importers.ImportSetup)));
            visionCache.Add(Guid.Parse("BA6B04EF-93AF-4FBE-B761-C24BA57F39BD"), new DependencyReference(typeof(Phx.Components.Business.Importers.SintralCheckImport)));
            visionCache.Add(Guid.Parse("58B4D61C-E043-4675-92BC-5F715018D7F1"), new DependencyReference(typeof(Phx.Components.Business.Importers.McJacImportExport)));
            visionCache.Add(Guid.Parse("043054D3-A9B6-4206-8291-102F8ACC2E8E"), new DependencyReference(typeof(Phx.Components.Business.Importers.ImportSHP)));
            visionCache.Add(Guid.Parse("AF937CA1-FE12-4934-8DD6-B4734808D816"), new DependencyReference(typeof(Phx.Components.Business.Importers.ImportDxf)));
            visionCache.Add(Guid.Parse("6904C8F4-6E33-468B-8F3B-F2346E013CCA"), new DependencyReference(typeof(Phx.Components.Business.Importers.CreateSingleShapeFromImage)));
            visionCache.Add(Guid.Parse("1431D1F8-FE79-4964-86D0-2F5DD8584872"), new DependencyReference(typeof(Phx.Components.Business.Importers.JacImportExport)));
            visionCache.Add(Guid.Parse("CDA96070-D6FD-46F8-8AD3-2429DD4DCADF"), new DependencyReference(typeof(Phx.Components.Business.BusinessCache)));
            visionCache.Add(Guid.Parse("4B8EFA6E-73F7-44E0-991D-226DFCE5724E"), new DependencyReference(typeof(Phx.Components.UI.HelpSystem)));
            visionCache.Add(Guid.Parse("CEDF6583-F674-45A3-BCF2-4C4D80B2CC27"), new DependencyReference(typeof(Phx.Components.UI.ApplicationService.ApplicationService)));
            visionCache.Add(Guid.Parse("28D49819-91DB-4D1B-AD45-652FA0C4E0B9"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Pattern.PatternCollection)));
            visionCache.Add(Guid.Parse("58C8AD16-D6D5-4BF2-BED7-02A51F97EA65"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Config.ConfigurationData)));
            visionCache.Add(Guid.Parse("32AFA3F5-D269-4E64-B14F-036219D54F84"), new DependencyReference(typeof(Phx.Components.Data.PatternData.CombAndClampData)));
            visionCache.Add(Guid.Parse("A19D94BC-9E34-43EE-B3CB-86ED97FBAC56"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Machine.MachineData)));
            visionCache.Add(Guid.Parse("E84CD744-1F2F-42D4-85D1-B29CC5C074BC"), new DependencyReference(typeof(Phx.Components.Data.PatternData.StorageSchema)));
            visionCache.Add(Guid.Parse("9991156A-C21B-4B7B-83A1-50932B0D784F"), new DependencyReference(typeof(Phx.Components.Data.PatternData.PrintData.CustomerLayout)));
            visionCache.Add(Guid.Parse("12541A40-453E-4DF0-A9AD-78A2B137FE5C"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ColorsAndSettingsForRasterViewsData)));
            visionCache.Add(Guid.Parse("9AD7A434-5C57-4BD9-9F08-04896FDA5A17"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Pattern.PatternCollectionDesign)));
            visionCache.Add(Guid.Parse("85866B08-B803-41D2-B927-753CE9998B3B"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Pattern.PatternCollectionKw)));
            visionCache.Add(Guid.Parse("9E839956-A943-4E7F-8269-114E6A3A3C5A"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Shape.ShapeCollection)));
            visionCache.Add(Guid.Parse("3540EF02-C8FE-4889-9C16-B3CEFF28D7CD"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Shape.ShapeCollectionKw)));
            visionCache.Add(Guid.Parse("86C9F94D-B0FE-47CC-8199-018E172BB33B"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Shape.ShapeCollectionGrading)));
            visionCache.Add(Guid.Parse("F75A7D36-3588-48C3-8C24-04B85AE39E77"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Shape.ShapeCollectionRasterForms)));
            visionCache.Add(Guid.Parse("61A1E4C8-0B98-4F02-8222-EC72638CC506"), new DependencyReference(typeof(Phx.Components.Data.Vectors.KnitVectorCache2)));
            visionCache.Add(Guid.Parse("698B9FB9-A7B7-4F3B-AEF9-F01C793410D0"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.DefaultDummyControlData)));
            visionCache.Add(Guid.Parse("8E282E8F-0C1E-40BE-B839-0755D3824EB5"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataJacquardNumber)));
            visionCache.Add(Guid.Parse("880F8CB2-A6AF-4E56-852E-C144939E1D2A"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataStroke)));
            visionCache.Add(Guid.Parse("D6AAC3D5-5778-4A24-BE02-5C94ECEBF9B2"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataStrokeNumber)));
            visionCache.Add(Guid.Parse("8B7CD972-A965-4238-911F-9D0E3A7FA2DA"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataCarriageDirection)));
            visionCache.Add(Guid.Parse("0AFCD796-5DCB-40C8-BF5C-CCAA1F1609B8"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataKnittingSystem)));
            visionCache.Add(Guid.Parse("D8D67AD9-7D6A-4AAD-87BB-DB4C3CD8E833"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataTakeDownMain)));
            visionCache.Add(Guid.Parse("FDC5B145-3468-48AD-AA1D-BA4F7D605FF6"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataTakeDownMainOpen)));
            visionCache.Add(Guid.Parse("76049666-4765-4B27-9792-6BF68DD9F659"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataTakeDownAuxiliary)));
            visionCache.Add(Guid.Parse("A2238AC4-A5BE-418B-8638-D2BDA7E72710"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataTakeDownFabricSensor)));
            visionCache.Add(Guid.Parse("3030F69A-5991-4E6F-8B28-B4CBCFB3A94C"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataComb)));
            visionCache.Add(Guid.Parse("11BD4B1A-E732-4969-8287-A9E9FD8799B3"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataCollectionChamberMonitoring)));
            visionCache.Add(Guid.Parse("5735B6CE-F5A6-4F4A-90DE-0ECC6D576552"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataCarriageSpeed)));
            visionCache.Add(Guid.Parse("4866955C-C4B5-483D-A6AB-497E5B9D77EF"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataMachineSlow)));
            visionCache.Add(Guid.Parse("730CE99A-D668-439E-BE1B-B6EF47DD7987"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataMachineStop)));
            visionCache.Add(Guid.Parse("D84D99BE-8110-46F6-8FD0-6D8553EDA88E"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataSintralPrint)));
            visionCache.Add(Guid.Parse("5F51AEB9-E256-4F91-A7DA-FECCA6BF3F75"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataSintralFunction)));
            visionCache.Add(Guid.Parse("08B7E988-A6B5-4C7B-AF10-F8527CECB29D"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataTransferSurrounding)));
            visionCache.Add(Guid.Parse("26A1B0E3-C018-4CBB-82EC-F7A640AD7B31"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataTransferMultiSystem)));
            visionCache.Add(Guid.Parse("A316AD08-D607-4D7F-85AC-81098E9EF10E"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataTransferCastingOffCombine)));
            visionCache.Add(Guid.Parse("A2C2729A-4035-467D-9314-A3C9116C39AA"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataTransferSeparateKw)));
            visionCache.Add(Guid.Parse("81D21E41-CCAF-4ACB-BC97-BC0B1478FA68"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataLockRearrangeRow)));
            visionCache.Add(Guid.Parse("B9A49300-9B84-448E-BF53-8A878029457D"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataPresserFootW)));
            visionCache.Add(Guid.Parse("C491030E-6AF0-4191-8AA5-00061FFEB59F"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataPresserFootE)));
            visionCache.Add(Guid.Parse("E54CBADF-A4DE-4141-8C17-4E0E172D8634"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataPresserFootS)));
            visionCache.Add(Guid.Parse("1EB4CC1E-ACAD-4FDC-B9BB-665973C93377"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataPresserFootCorrection)));
            visionCache.Add(Guid.Parse("0F8574CC-A726-4144-BC3E-910D01DBBD3D"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataHoldDownFront)));
            visionCache.Add(Guid.Parse("BFDEFC25-62F4-4376-A764-3B3CAACF4092"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataHoldDownRear)));
            visionCache.Add(Guid.Parse("F5BE8DBA-F256-47CD-A5C5-2E4D66AFE4B5"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataStitchLengthFront)));
            visionCache.Add(Guid.Parse("6106F9FC-FB8F-4000-9ACF-72DF3C272292"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataStitchLengthRear)));
            visionCache.Add(Guid.Parse("69AA7619-4922-47E4-9487-513F1722C69D"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataStitchLengthSecondFront)));
            visionCache.Add(Guid.Parse("84B0BD59-EB39-4A27-86BB-31E7D92D03C8"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataStitchLengthSecondRear)));
            visionCache.Add(Guid.Parse("FBD7A0B7-3B1F-48E6-9300-EA413D6A8BF7"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataReclaimingFront)));
            visionCache.Add(Guid.Parse("E237C067-0EAB-4DF8-B829-B6E9C07B80E2"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataReclaimingRear)));
            visionCache.Add(Guid.Parse("B60ED63F-764C-4385-9B67-EA39FF034C29"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataYdi)));
            visionCache.Add(Guid.Parse("4E951802-DFC2-4814-B7CC-1064A38C0C54"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataCycles)));
            visionCache.Add(Guid.Parse("A167985C-BC72-4B3F-B23E-540F14A1A65F"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataColumnCycles)));
            visionCache.Add(Guid.Parse("D49AA4E1-B175-43CF-A75E-8C8373D6B5AB"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataRowRangeMarks)));
            visionCache.Add(Guid.Parse("C61AAFB1-D0DB-4B82-B1D0-ABDDD092A081"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataMa)));
            visionCache.Add(Guid.Parse("4B335CA0-F14E-4621-84F1-292945746823"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataCA)));
            visionCache.Add(Guid.Parse("63326B1A-6FBE-4B23-9C07-BBF178FDE5D5"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataRackingCorrection)));
            visionCache.Add(Guid.Parse("E6DD8F4C-DFE6-48FD-9F38-13F6B2CE22B7"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataRackingRearType)));
            visionCache.Add(Guid.Parse("F8F0989E-15F1-4024-88D7-B17C7B921A41"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataRackingRearValue)));
            visionCache.Add(Guid.Parse("AA9F8C91-C4B2-4052-B73C-56C1C68B6C0E"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataRackingAdditionalFrontValue)));
            visionCache.Add(Guid.Parse("47527E4A-2768-4E0B-99C7-2E6F86CE106D"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataRackingAdditionalRearValue)));
            visionCache.Add(Guid.Parse("CFC08DE1-95F7-4787-A6DA-61E848B245CD"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataYcs)));
            visionCache.Add(Guid.Parse("25B19246-71C0-4C16-8F9E-3496DFC01B2C"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataKwLayer)));
            visionCache.Add(Guid.Parse("02AFBEA8-80C0-4680-99AD-320240B0D7AF"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataColumnKwLayer)));
            visionCache.Add(Guid.Parse("2533C680-B8ED-4288-812A-59FA16F66865"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataIntarsiaBinding)));
            visionCache.Add(Guid.Parse("8DE363F3-27AC-49EB-8B2E-76A78093C4B7"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataKnittingInRacking)));
            visionCache.Add(Guid.Parse("169A0941-A62D-4339-8054-B1015D89968C"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataKnittingOut)));
            visionCache.Add(Guid.Parse("25DEDE5D-9C75-4C96-9A5F-1084962D8792"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataKwNarrowingSequence)));
            visionCache.Add(Guid.Parse("42CEF0F4-D45D-4590-87E7-6B70D18F62C9"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataKwStructureTransferSequence)));
            visionCache.Add(Guid.Parse("9E9BAE23-0181-47D3-9B17-636A7D1D6B89"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataYpi)));
            visionCache.Add(Guid.Parse("9EB6A368-E849-4443-8672-ECDF1C92E1A2"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataYci)));
            visionCache.Add(Guid.Parse("5DC46F6E-B71D-4A97-9D6D-2C6DDB542F83"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataYcli)));
            visionCache.Add(Guid.Parse("D4BF6162-AEC0-4EE9-8688-A693B1CC1727"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataYcPreset)));
            visionCache.Add(Guid.Parse("E6D5C625-8016-4272-BF12-C291A4758A26"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataSintralRowNo)));
            visionCache.Add(Guid.Parse("D0911735-FFD8-492F-ADCD-0A3DB397CAE6"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataCheckAreaYcOffset)));
            visionCache.Add(Guid.Parse("3E21E868-78C3-4D4D-86A3-DF0F0D77F170"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataSystemFunction)));
            visionCache.Add(Guid.Parse("6A0CE4B2-6F00-4B77-9214-48302148CF05"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataLockBorderFixation)));
            visionCache.Add(Guid.Parse("E98E6A57-1467-4778-8037-D07A5AF5779A"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataCollectionClamp)));
            visionCache.Add(Guid.Parse("2959DA22-88DD-4174-B8F1-0048C5FFA39A"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataWarpCamElementFront)));
            visionCache.Add(Guid.Parse("F4DDB458-EB8D-4363-A50D-C9E615083AA6"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataWarpCamElementRear)));
            visionCache.Add(Guid.Parse("EE807E16-9FDD-41C8-A685-EEFCC862357F"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataYlc)));
            visionCache.Add(Guid.Parse("59CA0A9F-D85A-4668-B6DE-1FAC9AFD7724"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataSeparateKnitAndTransfer)));
            visionCache.Add(Guid.Parse("77CEC052-E993-4482-8962-6F1C55DB6C46"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataFournisseur)));
            visionCache.Add(Guid.Parse("C0E25EE9-0A77-416D-8592-FFFE2D3E84E8"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ControlDataNeedleBedDistance)));
            visionCache.Add(Guid.Parse("0CF61E62-1A89-42E6-BF9B-6EC63281B7EE"), new DependencyReference(typeof(Phx.Components.Data.PatternData.KnittingElements.ModuleData)));
            visionCache.Add(Guid.Parse("A484FEB4-A031-493B-A731-4249F5427579"), new DependencyReference(typeof(Phx.Components.Data.PatternData.KnittingElements.ModuleRegionHost)));
            visionCache.Add(Guid.Parse("847CFB65-0D8D-468C-B716-A3E593641EDF"), new DependencyReference(typeof(Phx.Components.Data.PatternData.KnittingElements.ColorArrangementData)));
            visionCache.Add(Guid.Parse("C1067EC8-0034-4809-AC8C-80ACD3673F81"), new DependencyReference(typeof(Phx.Components.Data.PatternData.KnittingElements.ModuleArrangementData)));
            visionCache.Add(Guid.Parse("BCADF701-35B0-4F61-8BB0-096A53019BA1"), new DependencyReference(typeof(Phx.Components.Data.PatternData.KnittingElements.PatternElementData)));
            visionCache.Add(Guid.Parse("889D54E1-44E3-44E6-8475-F7122FC896F7"), new DependencyReference(typeof(Phx.Components.Data.PatternData.KnittingElements.MCJacquard.McJacquardPatternElementData)));
            visionCache.Add(Guid.Parse("377CBFE1-0AD5-4178-B3A7-D92266875564"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Grading.GradingPropertiesData)));
            visionCache.Add(Guid.Parse("08956885-2B71-4BAD-A8ED-EBECEA945642"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Tables.GoreDataRef)));
            visionCache.Add(Guid.Parse("D6BEFB6F-1DD6-4745-B00B-ED90255BE8A6"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Tables.TableRefYc)));
            visionCache.Add(Guid.Parse("4F3CB597-7C66-4053-B2C3-687FD0373217"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Yarn.Elements.YarnTypeData)));
            visionCache.Add(Guid.Parse("663FE281-6D74-46BF-9170-751CD2FE9A09"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Yarn.Elements.YarnCarrierData)));
            visionCache.Add(Guid.Parse("D1A7C2F0-9D77-4A46-8874-D145F8857E32"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Yarn.Elements.YarnPlatingData)));
            visionCache.Add(Guid.Parse("48FD0A69-AEDD-4C8D-8E34-944835B18613"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Yarn.Elements.YarnTextureData)));
            visionCache.Add(Guid.Parse("C66971FB-4FD0-43E3-BF88-3C98797161DE"), new DependencyReference(typeof(Phx.Components.Data.InterprocessData)));
            visionCache.Add(Guid.Parse("41DAAE9F-CA85-4B2B-8CA7-2929B31D7ADE"), new DependencyReference(typeof(Phx.Components.Data.TemplateManager)));
            visionCache.Add(Guid.Parse("451AF22C-744A-4445-81A6-E3640632D335"), new DependencyReference(typeof(Phx.Components.Business.Localizing.Localizer)));
            visionCache.Add(Guid.Parse("ACB39336-B0EB-4BD6-B441-4753194429E2"), new DependencyReference(typeof(Phx.Components.Business.Localizing.Delocalizer)));
            visionCache.Add(Guid.Parse("27CA80F3-2BFF-4A7F-A2EB-8E63C5426B0D"), new DependencyReference(typeof(Phx.Components.Data.KEIdentifier)));
            visionCache.Add(Guid.Parse("B634D572-B61F-4B21-A8F9-B531844E942D"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ModuleIdentify)));
            visionCache.Add(Guid.Parse("A4A730B5-3C1B-47E4-B223-C674F941633F"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.ProtectionFlagHandler)));
            visionCache.Add(Guid.Parse("8CF9E734-2EE0-4578-8940-1440BEE9E4E6"), new DependencyReference(typeof(Phx.Components.Data.SelectionBoundingRect)));
            visionCache.Add(Guid.Parse("413C4825-6ABE-401F-864D-E900BC48E028"), new DependencyReference(typeof(Phx.Components.Data.UpdateColorParameterTable)));
            visionCache.Add(Guid.Parse("0127500B-D6C6-4259-A666-08744F7D74D6"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.DefaultControlDataOfState)));
            visionCache.Add(Guid.Parse("067E8B47-11AD-425B-981A-4E3A474A791E"), new DependencyReference(typeof(Phx.Components.Data.TransactionManager)));
            visionCache.Add(Guid.Parse("9D73FEC8-82DE-4D47-9876-024C2B80411C"), new DependencyReference(typeof(Phx.Components.Data.Repository.FileRepository)));
            visionCache.Add(Guid.Parse("87356DBA-0F32-47B4-8227-8361E9B20F89"), new DependencyReference(typeof(Phx.Components.Data.Repository.NetRepository)));
            visionCache.Add(Guid.Parse("576F03E0-505B-419A-9E41-B293916AD599"), new DependencyReference(typeof(Phx.Components.Data.Repository.ShareRepository)));
            visionCache.Add(Guid.Parse("21A6461F-ABD6-4E76-837D-4091B2A188D1"), new DependencyReference(typeof(Phx.Components.Data.RepositoryProvider)));
            visionCache.Add(Guid.Parse("C9DE95C5-F660-4F3C-BBF5-C0B7A9C0B675"), new DependencyReference(typeof(Phx.Components.Data.MachineReport.MachineReport)));
            visionCache.Add(Guid.Parse("AAF386C5-43B4-4173-9D3F-4B99C39A304E"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Start.StartData)));
            visionCache.Add(Guid.Parse("B6E7E406-E955-434C-9E6E-B83CECEE2A6A"), new DependencyReference(typeof(Phx.Components.Data.PatternData.Start.KwStartTypeData)));
            visionCache.Add(Guid.Parse("038721E8-C64E-49E4-91C7-D5EFFA36D5E1"), new DependencyReference(typeof(Phx.Components.Data.PatternData.EvidenceMessageData)));
            visionCache.Add(Guid.Parse("C3831135-DCC5-4DF7-8683-E0A8FB4D9197"), new DependencyReference(typeof(Phx.Components.Data.PatternData.State.StateCommentTransfer)));
            visionCache.Add(Guid.Parse("49B85D31-D723-4585-B513-22952CEC3E2D"), new DependencyReference(typeof(Phx.Components.Data.JacquardSystemWorkflows)));
            // These five ids differ only in their last hex digit; each is still a distinct key and
            // must stay so.
            visionCache.Add(Guid.Parse("52706FAA-6C6D-4B17-8E98-61CCE645EED2"), new DependencyReference(typeof(Phx.Components.Data.Filters.KnittingElementStateFilter)));
            visionCache.Add(Guid.Parse("52706FAA-6C6D-4B17-8E98-61CCE645EED3"), new DependencyReference(typeof(Phx.Components.Data.Filters.ColorArrangementStateFilter)));
            visionCache.Add(Guid.Parse("52706FAA-6C6D-4B17-8E98-61CCE645EED4"), new DependencyReference(typeof(Phx.Components.Data.Filters.DesignStateFilter)));
            visionCache.Add(Guid.Parse("52706FAA-6C6D-4B17-8E98-61CCE645EED5"), new DependencyReference(typeof(Phx.Components.Data.Filters.StartElementStateFilter)));
            visionCache.Add(Guid.Parse("52706FAA-6C6D-4B17-8E98-61CCE645EED6"), new DependencyReference(typeof(Phx.Components.Data.Filters.ModuleArrangementStateFilter)));
            visionCache.Add(Guid.Parse("D6FCC225-05D7-4B68-A991-207CB39563BF"), new DependencyReference(typeof(Phx.Components.Technic.TechnicalProcessing)));
            visionCache.Add(Guid.Parse("8D897CB8-D458-49FF-A38A-7ACF5AC1AF8F"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitExpandCa)));
            visionCache.Add(Guid.Parse("A7F5EBBF-7D41-4B9F-8144-269A5ACB5C63"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitExpandKa)));
            visionCache.Add(Guid.Parse("D302FE03-E3C1-4A7B-A08C-64B671D3ECD3"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitExpandJacquard)));
            visionCache.Add(Guid.Parse("8441CDE4-93ED-4370-8704-788C5FBA31AB"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitExpandNeedleActions)));
            visionCache.Add(Guid.Parse("84930B59-E165-4E5A-9304-B1F05678E961"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitCombineYarnCarriers)));
            visionCache.Add(Guid.Parse("10048798-D76D-4F65-A3AE-61FCA7C65CA1"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitInitTechnic)));
            visionCache.Add(Guid.Parse("3AC998B9-7450-47C9-A312-69C8ACE1D23A"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitPatternCheck)));
            visionCache.Add(Guid.Parse("3F893992-EAB2-4945-B319-702F9DA8A51B"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitCarriageDirection)));
            visionCache.Add(Guid.Parse("71364CB4-E424-4292-ACCE-4AC5F70EB1FD"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitStrokeNumberCalculation)));
            visionCache.Add(Guid.Parse("FED95AB4-C063-4684-B1C0-CBEF613CBA18"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitOverrunCalculator)));
            visionCache.Add(Guid.Parse("972C5113-2098-4089-ADB2-0287C856AF9B"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitCombThread)));
            visionCache.Add(Guid.Parse("CF2E248F-3656-4C22-AD96-59BD4BB7EC1A"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitProtectionRows)));
            visionCache.Add(Guid.Parse("990C0BDE-796F-4BE4-9FD5-1C4B9029D642"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitKnitInBeforeStart)));
            visionCache.Add(Guid.Parse("15E82A98-782D-482C-98E6-195C82A85540"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitMultiSystemTransfer)));
            visionCache.Add(Guid.Parse("B8665E8B-0340-48AE-B698-29446A6E98A3"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitClamp)));
            visionCache.Add(Guid.Parse("A8D742DD-FFCC-44D5-99F8-BA8B9DBC1EE3"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitAutomaticTransferCalculation)));
            visionCache.Add(Guid.Parse("EB098579-36D2-428A-B956-AE02B7B69E3D"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitStrokeGeneration)));
            visionCache.Add(Guid.Parse("F1FE6333-75C4-4BA5-A128-0943D85259D6"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitInsertYarnCarrier)));
            visionCache.Add(Guid.Parse("11591029-567D-491F-90EB-F97A22BA0E04"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitEvaluateKeData)));
            visionCache.Add(Guid.Parse("EF1F2E93-8894-465F-8871-B7F07BEC73C9"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitCollisionPrevention)));
            visionCache.Add(Guid.Parse("AC220975-AADB-40F5-A694-B9B5F9A8C887"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitTakeDown)));
            visionCache.Add(Guid.Parse("93D79F24-9361-474C-A39A-8CFF2CD20C65"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitSurroundingTransfer)));
            visionCache.Add(Guid.Parse("EE4BD6ED-7FD7-406E-BA3F-0D23794277DD"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitEvaluateYcType)));
            visionCache.Add(Guid.Parse("8AC7548F-A1BF-4FA6-814B-88999AD2DA0C"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitOptimizeYd)));
            visionCache.Add(Guid.Parse("5126DB43-58FC-4DB8-B5F1-767B96F30D6E"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitCombineCastOffAndTransfer)));
            visionCache.Add(Guid.Parse("4375A71D-9534-4894-AE98-579B66D02CD7"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitCollisionCheck)));
            visionCache.Add(Guid.Parse("194206E7-0260-4D4E-9C5D-2916580A3756"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitIntarsiaBorder)));
            visionCache.Add(Guid.Parse("95E54ADB-64D3-4AAC-BBB4-343A56267F84"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitBindingOff)));
            visionCache.Add(Guid.Parse("9657AF97-0204-4DFC-8A1F-2C4F69E5B8FA"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitKnitToOppositeSide)));
            visionCache.Add(Guid.Parse("BBBA0E65-8865-4DA1-B2A8-EB166C14DC6A"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitYGHome)));
            visionCache.Add(Guid.Parse("A7ED8516-15CB-412D-8608-5544CD4014B8"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitEqualizeStrokeValues)));
            visionCache.Add(Guid.Parse("29D9F889-1984-4235-99D9-38612415C5BC"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitRemoveOptionalTransfer)));
            visionCache.Add(Guid.Parse("A6F85D90-18B6-447E-91F1-DBE4D44B74DC"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitRemoveTransferCastoffLoopSinking)));
            visionCache.Add(Guid.Parse("924F04EF-0468-4A56-9194-94331647053D"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitCheckYarnCarrierTrackAssignment)));
            visionCache.Add(Guid.Parse("7304BD12-5B96-4E7D-8289-CB7DCB8BDB85"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitBurnInShape)));
            visionCache.Add(Guid.Parse("974F166E-E2C0-40AE-BAC5-0067E1C89063"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitConnectionPoints)));
            visionCache.Add(Guid.Parse("1A081C73-1783-4307-94DC-C4897145DFEE"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitTuckToFloatJacquard)));
            visionCache.Add(Guid.Parse("9805DD72-960D-48B0-ADD8-C618AC1D6823"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitInsertJacquardTransition)));
            visionCache.Add(Guid.Parse("90823CAB-BF2C-4291-9EC7-F7282D7B9F21"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitKnitInOut)));
            visionCache.Add(Guid.Parse("436E0E1D-B1AD-4043-A6DD-AB8E373A2D24"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitSortRows)));
            visionCache.Add(Guid.Parse("E0260D2B-43ED-4FA1-B847-0EFEEDDF8476"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitInitParameterTables)));
            visionCache.Add(Guid.Parse("EC3AC466-B1D2-43C7-A2A7-612B8E64C4BF"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitStrokePreProcess)));
            visionCache.Add(Guid.Parse("1894CBBF-6F41-427C-8193-C509FB4B1E55"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitSortAdditionalTransfer)));
            visionCache.Add(Guid.Parse("C52CF048-C66C-442A-A5DE-6C2670891E9D"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitBorderFixation)));
            visionCache.Add(Guid.Parse("95AEC0FF-2D7C-4177-BE23-CC73B905639A"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitAdjustStitchLengths)));
            visionCache.Add(Guid.Parse("F46538C6-9DCE-4FF8-A6E1-88EB6661F694"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitHandleWeftYarn)));
            visionCache.Add(Guid.Parse("10EB7D9E-FCDD-4143-A5E4-43321280ED57"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitEvaluatePlatingColors)));
            visionCache.Add(Guid.Parse("90834E1E-3840-4FA2-A6D7-710DECCA7824"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitWeftYarnFixation)));
            visionCache.Add(Guid.Parse("707FA910-EE5E-40F0-92FB-E877BDB9CE93"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitReorganizeTransferRows)));
            visionCache.Add(Guid.Parse("F4D362F3-A86B-408A-BDA6-60D49DF6A4DE"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitMoveSymbols)));
            visionCache.Add(Guid.Parse("0E1F12F6-79CA-4963-8E5C-3C3361511756"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitSortRowsCpsDesign)));
            visionCache.Add(Guid.Parse("CBE34FC2-2744-4549-AB26-3AD0F22FD664"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitAnalyzeSinFunctions)));
            visionCache.Add(Guid.Parse("2B0E767F-3B57-4185-BA32-AAE536151D5F"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitCombineTransferRows)));
            visionCache.Add(Guid.Parse("EB60363C-68D9-43E2-BB1C-C89311F379A6"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitBorderTracking)));
            visionCache.Add(Guid.Parse("052EFF31-7B71-4BFB-8229-A22370301150"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitKwAutomaticWideningCorrection)));
            visionCache.Add(Guid.Parse("110DE190-5D92-4389-97FC-8501247B9135"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitBorderImprovement)));
            visionCache.Add(Guid.Parse("026F164C-F440-42B3-8B44-4F53EF8C5ACC"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitWarpSupport)));
            visionCache.Add(Guid.Parse("0A644CCA-3AA7-4E3D-973B-E0D9888270A3"), new DependencyReference(typeof(Phx.Components.Technic.AllRegionRecolor)));
            visionCache.Add(Guid.Parse("5D77EF13-31CB-4C6F-B901-88BB5FA01287"), new DependencyReference(typeof(Phx.Components.Technic.CheckConnectionModule)));
            visionCache.Add(Guid.Parse("5AC2D57C-A41F-41C9-9610-477F732DDC2D"), new DependencyReference(typeof(Phx.Components.Technic.CheckYarnCarrierTrackAssignment)));
            visionCache.Add(Guid.Parse("A1E951C8-A2A2-4E6B-A88F-662D8BDCB7C9"), new DependencyReference(typeof(Phx.Components.Technic.MarkKnitInAndKnitOut)));
            visionCache.Add(Guid.Parse("C6E6AB54-E7A4-4F42-8E3D-5CCE09E0D376"), new DependencyReference(typeof(Phx.Components.Technic.ApplyTechnicPreset)));
            visionCache.Add(Guid.Parse("77337D64-9408-43FD-8D94-B1E5A89F518A"), new DependencyReference(typeof(Phx.Components.Technic.KnittingElementInsert)));
            visionCache.Add(Guid.Parse("3C6D20C0-1131-4EA8-80CC-FA5143392C0F"), new DependencyReference(typeof(Phx.Components.Technic.KEIPositions)));
            visionCache.Add(Guid.Parse("FC8B577B-FF53-46D3-9573-C12F53CAB30A"), new DependencyReference(typeof(Phx.Components.Technic.KEIStruct)));
            visionCache.Add(Guid.Parse("639AF344-EE6D-4C53-90E9-A21A4ECD3856"), new DependencyReference(typeof(Phx.Components.Technic.KEInsert)));
            visionCache.Add(Guid.Parse("B69534EC-5BA1-4F99-89AD-CD7F40387FAC"), new DependencyReference(typeof(Phx.Components.Technic.KENeedleDataUsed)));
            visionCache.Add(Guid.Parse("99E6119A-617A-4312-9C71-A5C78FFFFE62"), new DependencyReference(typeof(Phx.Components.Technic.CAFromSelection)));
            visionCache.Add(Guid.Parse("A426A336-384F-4044-9678-BA4A09C5EF70"), new DependencyReference(typeof(Phx.Components.Technic.KAFromSelection)));
            visionCache.Add(Guid.Parse("6E3B105A-D909-482A-BC29-1C80CD25C853"), new DependencyReference(typeof(Phx.Components.Technic.KACreateUtil)));
            visionCache.Add(Guid.Parse("F4563429-9DA5-4A8A-853A-BB9D15706943"), new DependencyReference(typeof(Phx.Components.Technic.KADetermineFormModul)));
            visionCache.Add(Guid.Parse("13EB13F0-24C3-4B0D-B9BE-91055B1CD4E6"), new DependencyReference(typeof(Phx.Components.Technic.KeFromSelection)));
            visionCache.Add(Guid.Parse("9DCC9165-0708-4C19-8A7C-1A6083B14CEF"), new DependencyReference(typeof(Phx.Components.Technic.RowColDataCache)));
            visionCache.Add(Guid.Parse("789D30F6-73C1-4BC5-8BB6-BBAE56B2D6C8"), new DependencyReference(typeof(Phx.Components.Technic.SearchSettings)));
            visionCache.Add(Guid.Parse("FCB72C0D-3A08-44BC-8EDB-96E6C39AADDB"), new DependencyReference(typeof(Phx.Components.Technic.Presettings)));
            visionCache.Add(Guid.Parse("F2DF725E-9D9C-4136-B392-6465D50B5AA5"), new DependencyReference(typeof(Phx.Components.Technic.ShapeBorder)));
            visionCache.Add(Guid.Parse("99ECBAF7-F848-45C1-9CE7-10430A4249CE"), new DependencyReference(typeof(Phx.Components.Technic.KASearchData)));
            visionCache.Add(Guid.Parse("C3E3ABDE-18A0-4236-8013-10ADEC5A9DF3"), new DependencyReference(typeof(Phx.Components.Technic.CreateSintral)));
            visionCache.Add(Guid.Parse("8F0614F1-A513-4F1C-B106-25414A5679E8"), new DependencyReference(typeof(Phx.Components.Technic.SintralExtract)));
            visionCache.Add(Guid.Parse("35D19B12-A3E7-4CDB-8175-6AF4B296B6F7"), new DependencyReference(typeof(Phx.Components.Technic.CheckPreConditions)));
            visionCache.Add(Guid.Parse("F0C81779-1C42-4F54-98B7-4AB91F4C80DE"), new DependencyReference(typeof(Phx.Components.Technic.KECheck)));
            visionCache.Add(Guid.Parse("C452485E-C13F-4C10-A541-49A998B879C8"), new DependencyReference(typeof(Phx.Components.Technic.CACheck)));
            visionCache.Add(Guid.Parse("A5A1DCBA-80C6-4AB9-B4D2-301CDFF73DC0"), new DependencyReference(typeof(Phx.Components.Technic.MACheck)));
            visionCache.Add(Guid.Parse("77C0B5C6-FEE9-4B5A-B650-8729AE8956F7"), new DependencyReference(typeof(Phx.Components.Technic.PECheck)));
            visionCache.Add(Guid.Parse("EA474D2E-5126-4620-9AA3-3FDA32B4EAAD"), new DependencyReference(typeof(Phx.Components.Technic.NeedleAllocationCalculator)));
            visionCache.Add(Guid.Parse("BC0376ED-4513-442D-9C02-7E20AD764DB4"), new DependencyReference(typeof(Phx.Components.Technic.PEMirroring)));
            visionCache.Add(Guid.Parse("11BBB178-2639-4000-9D1E-3CC0499E25A8"), new DependencyReference(typeof(Phx.Components.Technic.KEMirroring)));
            visionCache.Add(Guid.Parse("F47F74B8-D04D-4F93-9C8C-EB858CA9B896"), new DependencyReference(typeof(Phx.Components.Technic.KEReplace)));
            visionCache.Add(Guid.Parse("78642D8A-3A8F-44A4-96C4-B6AE4656C31D"), new DependencyReference(typeof(Phx.Components.Technic.YarnCarrierCommonFunctions)));
            visionCache.Add(Guid.Parse("D68A7D89-5B31-4891-8AC6-AB14FA372226"), new DependencyReference(typeof(Phx.Components.Technic.FairIsleDoubling)));
            visionCache.Add(Guid.Parse("5085788F-F7A8-4E29-A23E-E803C0EB5678"), new DependencyReference(typeof(Phx.Components.Technic.SequenceManager)));
            visionCache.Add(Guid.Parse("EAEE463F-CDFD-4316-AB39-99569CF2EF54"), new DependencyReference(typeof(Phx.Components.Technic.KEMatching)));
            visionCache.Add(Guid.Parse("18735539-7283-4E2A-972A-E6BB596EC30A"), new DependencyReference(typeof(Phx.Components.Technic.SortRowsCommonFunctions)));
            visionCache.Add(Guid.Parse("9210C667-5640-4357-8FE3-7DED78354FCB"), new DependencyReference(typeof(Phx.Components.Technic.StateAlignment)));
            visionCache.Add(Guid.Parse("D2655D10-F497-42ED-B711-879994E9FFF9"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitSharedMethods)));
            visionCache.Add(Guid.Parse("FE9C4563-7FDD-48B6-AEB4-15B32021DC27"), new DependencyReference(typeof(Phx.Components.Technic.ProcessUnitSharedData)));
            visionCache.Add(Guid.Parse("7C5F6C83-9D5D-4D9B-8AF2-51020384CFD8"), new DependencyReference(typeof(Phx.Components.Technic.CollectedRowData)));
            visionCache.Add(Guid.Parse("49DCD5D7-B6C9-412D-97E1-2F30BDFADBE6"), new DependencyReference(typeof(Phx.Components.Business.KwShapeToRasterform)));
            visionCache.Add(Guid.Parse("5B25DD1D-C7F9-4139-B8E8-7F333372A448"), new DependencyReference(typeof(Phx.Components.Business.KwFormPieceManager)));
            visionCache.Add(Guid.Parse("98287DD7-6172-46A1-94B2-218BF4AF3D4F"), new DependencyReference(typeof(Phx.Components.Business.KwFormPiecePatternHanding)));
            visionCache.Add(Guid.Parse("90CEE621-487B-4456-9455-72897C53BDE0"), new DependencyReference(typeof(Phx.Components.Business.KwShapePositioningToPattern)));
            visionCache.Add(Guid.Parse("EF1DE1C9-F2CE-42DB-83C5-D7C08883B376"), new DependencyReference(typeof(Phx.Components.Business.KwStartDataAnalysis)));
            visionCache.Add(Guid.Parse("192DDD2D-9F1F-4D11-9E73-4826CC0FF43A"), new DependencyReference(typeof(Phx.Components.Business.KwStart)));
        }

        /// <summary>
        /// Decides from substrings of the file name which configured assemblies are served by the
        /// combined assembly. &amp;&amp; binds tighter than ||, so ".Native." counts only together
        /// with "LibraryWrapper". Matching is ordinal and case-sensitive, and the dots are part of
        /// each pattern. Examples: "X.Business.Y.dll" gives true, "Business.dll" false,
        /// "X.Native.Z.dll" false, "X.Native.LibraryWrapper.dll" true. A null name throws
        /// NullReferenceException; ReadConfiguration never stores null.
        /// </summary>
        internal static bool IsVision(string assemblyFilename) {
            if (assemblyFilename.Contains(".Technic.")
                || assemblyFilename.Contains(".Business.")
                || assemblyFilename.Contains(".Data.")
                || assemblyFilename.Contains(".Native.") && assemblyFilename.Contains("LibraryWrapper")) {
                return true;
            }
            // ".UI." alone is not enough. Only names also containing HelpSystem,
            // ApplicationService or Scripting qualify; for example, "X.UI.Scripting.dll" gives
            // true and "X.UI.Editor.dll" false.
            if (assemblyFilename.Contains(".UI.")) {
                if (assemblyFilename.Contains("HelpSystem") || assemblyFilename.Contains("ApplicationService") || assemblyFilename.Contains("Scripting")) {
                    return true;
                }
            }

            return false;
        }
    }
}
