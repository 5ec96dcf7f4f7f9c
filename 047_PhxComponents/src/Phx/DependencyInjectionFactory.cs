/*
 * Resolves contract interfaces to implementation classes. Each contract carries a GuidAttribute
 * whose value keys a binding table of implementation class name and assembly file, filled during
 * type initialization from an embedded XML resource and later from code. The static constructor
 * fills visionCache with built-in references, loads the XML, then rewrites the assembly of
 * bindings that IsVision matches. Every GetInstance, GetInstanceLazy and GetInstanceFuture
 * overload reads the contract's Guid and SingletonAttribute, looks in injectionHash for a stored
 * DependencyReference and otherwise calls Bind, which finds or loads the assembly, resolves the
 * type and stores the reference. Shared dictionaries are guarded by locking the dictionary objects
 * themselves.
 */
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

    [ThreadSafe]
    public static partial class DependencyInjectionFactory {
        /// <summary>
        /// Holds the Guid and singleton flag read from a contract type's attributes, so
        /// GetInstance&lt;T&gt;() reflects on each type only once. Guid.Empty marks a contract
        /// without a GuidAttribute.
        /// </summary>
        class InterfaceAttributeCacheElement {
            internal readonly Guid InterfaceGuid;
            internal readonly bool IsSingleton;
            internal InterfaceAttributeCacheElement(Type type) {
                // Get the GUID by the custom attribute
                var guidAttribute = type.GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
                // Without a GuidAttribute the Guid is Guid.Empty, which GetInstance<T>() turns
                // into a null result; the singleton flag is still read below either way.
                if (guidAttribute == null) {
                    Trace.TraceError("There is no Guid attached to the contract {0}", type);
                    this.InterfaceGuid = Guid.Empty;
                    this.IsSingleton = false;
                } else {
                    // Guid.Parse throws FormatException when the attribute value is not a GUID
                    // string; the element is then never built or cached.
                    this.InterfaceGuid = Guid.Parse(guidAttribute.Value);
                }
                this.IsSingleton = type.GetCustomAttribute(typeof(SingletonAttribute), false) is SingletonAttribute;
            }
        }

        /// <summary>
        /// Contract Guid to implementation class name and assembly file name; written by
        /// ReadConfiguration and ChangeDynamicBinding, read by Bind and IsKnown.
        /// </summary>
        static readonly Dictionary<Guid, BindingDefinition> bindingConfiguration = new Dictionary<Guid, BindingDefinition>();
        /// <summary>
        /// Contract Guid to the DependencyReference stored by Bind; a hit here skips binding
        /// entirely, and ChangeDynamicBinding removes entries to force a rebind.
        /// </summary>
        static readonly Dictionary<Guid, DependencyReference> injectionHash = new Dictionary<Guid, DependencyReference>();
        /// <summary>
        /// Keyed by the assembly file name exactly as written in the binding, so bindings naming
        /// the same file share one loaded assembly.
        /// </summary>
        static readonly Dictionary<string, Assembly> loadedAssemblies = new Dictionary<string, Assembly>();
        /// <summary>
        /// Gates only the informational trace messages; errors are traced whatever its setting.
        /// </summary>
        static readonly BooleanSwitch traceSwitch = new BooleanSwitch("DependencyInjectionFactory", string.Empty);

        // The caching method is not mandatory, it increments the performance a bit by caching the actual
        // interfaces
        static readonly ConcurrentDictionary<Type, InterfaceAttributeCacheElement> cachedInterfaces =
          new ConcurrentDictionary<Type, InterfaceAttributeCacheElement>();

        /// <summary>
        /// Built-in references filled by InitPatches; for a Guid found here Bind uses the stored
        /// reference and does no assembly lookup.
        /// </summary>
        static readonly Dictionary<Guid, DependencyReference> visionCache = new Dictionary<Guid, DependencyReference>();

        /// <summary>
        /// The order matters: visionCache must be filled and the configuration loaded before the
        /// loop can rewrite assemblies. An exception here, such as a duplicate id or a bad GUID in
        /// the XML, fails type initialization, after which every use of the class throws
        /// TypeInitializationException.
        /// </summary>
        static DependencyInjectionFactory() {
            InitPatches();
            LoadConfiguration();

            foreach (var vision in bindingConfiguration) {
                var binding = vision.Value;
                // Every binding whose assembly file name passes IsVision is redirected to the one
                // fixed file name below, so all such contracts load from that file.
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
            // Only this overload uses the attribute cache; all others read the attributes again on
            // every call.
            var interfaceType = typeof(T);
            InterfaceAttributeCacheElement cachedItem;
            // Creating and adding the cache element inside one lock means concurrent first calls
            // for the same type agree on a single stored element.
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
            // A contract without a Guid yields null (the default of a class T) rather than an
            // exception.
            if (cachedItem.InterfaceGuid == Guid.Empty) {
                return default(T);
            }

            var interfaceId = cachedItem.InterfaceGuid;
            var isSingleton = cachedItem.IsSingleton;

            DependencyReference item;
            // Only the lookup is locked; GetReference runs outside the lock, so building the
            // instance does not block other contracts.
            lock (injectionHash) {
                injectionHash.TryGetValue(interfaceId, out item);
            }
            if (item != null) {
                return (T)item.GetReference<T>();
            }
            // On a miss Bind creates and stores the reference, so later calls hit injectionHash.
            // Two threads missing at the same time can both bind, and the later store replaces the
            // earlier one.
            if (Bind(interfaceId, isSingleton, out item)) {
                return (T)item.GetReference<T>();
            }

            // Reached when Bind returned false: no configuration, unknown id, load failure,
            // missing type or failed singleton creation, each already traced by Bind.
            return default(T);
        }

        /// <summary>
        /// Gets a lazy instance over Vision internal dependency management.
        /// </summary>
        /// <typeparam name="T">Target interface</typeparam>
        /// <returns>Lazy container with the <see cref="Lazy{T}"/> type</returns>
        public static Lazy<T> GetInstanceLazy<T>()
            where T : class {
            // Captured only for the trace message at the end of the factory.
            var interfaceType = typeof(T).ToString();

            // Nothing is resolved until Value is first read. The Func constructor of Lazy<T> uses
            // ExecutionAndPublication, so the factory runs at most once per Lazy and its result,
            // including null, is kept.
            return new Lazy<T>(() => {
                var guidAttribute = typeof(T).GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
                if (guidAttribute == null) {
                    Trace.TraceError("There is no Guid attached to the contract {0}", typeof(T));
                    return default(T);
                }

                var interfaceId = Guid.Parse(guidAttribute.Value);
                var isSingleton = typeof(T).GetCustomAttribute(typeof(SingletonAttribute), false) is SingletonAttribute;

                // Lookup, Bind and GetReference all run inside the injectionHash lock here; Bind
                // takes that lock again, which Monitor allows for the same thread.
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
        }

        /// <summary>
        /// Same resolution as GetInstanceLazy&lt;T&gt;, but started on the thread pool right away.
        /// A failed binding gives a task that completes with null; only an escaping exception, such
        /// as from Guid.Parse, faults the task.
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

            // A task built with its constructor is cold; without Start it would never run and
            // awaiting it would never finish.
            task.Start();

            return task;
        }

        /// <summary>
        /// Gets a required instance over the type of the target interface
        /// </summary>
        /// <param name="type">The target interface</param>
        /// <returns>Reference type could be null</returns>
        public static object GetInstance(Type type) {
            // Non-generic form for callers that have only a Type; it returns object from the
            // parameterless GetReference, with no cast.
            if (type == null) {
                throw new ArgumentException("Value cannot be null", "type");
            }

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
            // Same miss path as GetInstance<T>(): Bind stores the reference so the next call for
            // this contract hits injectionHash.
            if (Bind(interfaceId, isSingleton, out item)) {
                return item.GetReference();
            }

            return null;
        }

        /// <summary>
        /// The type is only inspected when Value is first read, so attribute errors surface there
        /// rather than at this call.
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
        /// Started at once on the default scheduler; the caller receives an already running task.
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
            // Constructor parameters force a new call to GetReference on every request, even when
            // the reference is already stored.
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
            // Lookup and Bind share one lock, so concurrent callers for the same contract bind
            // only once. The test below is on item rather than on Bind's result: item is set
            // whenever Bind got as far as storing the reference.
            lock (injectionHash) {
                if (!injectionHash.TryGetValue(interfaceId, out item)) {
                    Bind(interfaceId, isSingleton, out item);
                }
            }

            if (item != null) {
                // The parameters go to GetReference<T>, which decides how they reach the
                // implementation's constructor.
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
            var interfaceType = typeof(T).ToString();

            // Parameters are captured by the closure and used only when Value is first read; the
            // first result is kept for all later reads.
            return new Lazy<T>(() => {
                var guidAttribute = typeof(T).GetCustomAttribute(typeof(GuidAttribute), false) as GuidAttribute;
                if (guidAttribute == null) {
                    Trace.TraceError("There is no Guid attached to the contract {0}", typeof(T));
                    return default(T);
                }

                var interfaceId = Guid.Parse(guidAttribute.Value);
                var isSingleton = typeof(T).GetCustomAttribute(typeof(SingletonAttribute), false) is SingletonAttribute;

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
        /// Parameterised form of GetInstanceFuture&lt;T&gt;; the captured parameters are passed to
        /// GetReference&lt;T&gt; on the thread pool.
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
            // True only when the configuration holds a non-null definition for the contract's
            // Guid; it says nothing of whether the assembly or class can be loaded.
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
            // True once Bind has stored a reference for the Guid, including when singleton
            // creation failed after storing it.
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
            if (guidAttribute == null) {
                Trace.TraceError("There is no Guid attached to the contract {0}", typeof(T));
                return false;
            }
            var interfaceId = Guid.Parse(guidAttribute.Value);
            // Removing the stored reference makes the next request run Bind with the new
            // definition; instances already handed out stay as they are.
            if (IsLinked<T>()) {
                // Remove the prebuilt linkage
                lock (injectionHash) {
                    injectionHash.Remove(interfaceId);
                }
            }

            lock (bindingConfiguration) {
                // The indexer adds or replaces, so contracts absent from the XML can be bound here
                // too. For a Guid present in visionCache, Bind still returns the built-in
                // reference and this definition only satisfies its configuration check.
                bindingConfiguration[interfaceId] = new BindingDefinition(implClassname, assemblyName);
            }

            if (traceSwitch.Enabled) {
                Trace.TraceInformation("Dependency Injection changed dynamic binding from {0}", typeof(T));
            }
            return true;
        }

        /// <summary>
        /// Turns a configured binding into a DependencyReference, stores it in injectionHash and,
        /// for singletons, creates the instance. It returns false with a trace on each failure;
        /// item stays null unless the reference was stored.
        /// </summary>
        static bool Bind(Guid interfaceId, bool isSingleton, out DependencyReference item) {
            item = null;

            BindingDefinition bindingDefinition;
            lock (bindingConfiguration) {
                // An empty table is traced separately so a missing configuration is told apart
                // from an unknown contract id.
                if (bindingConfiguration.Count == 0) {
                    Trace.TraceError("Dependency Injections configuration not loaded or configured dynamic");
                    return false;
                }
                if (!bindingConfiguration.TryGetValue(interfaceId, out bindingDefinition)) {
                    Trace.TraceError("Dependency Injection has an unspecified contract with id " + interfaceId);
                    return false;
                }
            }

            DependencyReference binding;

            // visionCache is read without a lock; the file writes it only from InitPatches during
            // type initialization.
            if (!visionCache.ContainsKey(interfaceId)) {
                Assembly assembly;

                bool assemblyCached;
                lock (loadedAssemblies) {
                    assemblyCached = loadedAssemblies.TryGetValue(bindingDefinition.Assembly, out assembly);
                }

                if (!assemblyCached) {
                    // The text before the last dot is used, e.g. "Foo.Bar" for "Foo.Bar.dll", then
                    // passed through FormatFullQualifiedName. A file name with no dot gives
                    // LastIndexOf -1, and Substring throws ArgumentOutOfRangeException out of
                    // Bind.
                    var assemblyFullQualifier =
                        bindingDefinition
                            .Assembly
                            .Substring(0, bindingDefinition.Assembly.LastIndexOf(".", StringComparison.OrdinalIgnoreCase))
                            .FormatFullQualifiedName();

                    // An assembly already in the AppDomain whose FullName equals the qualifier
                    // exactly (case-sensitive) is reused instead of loading a second copy.
                    assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(_asm => _asm.FullName == assemblyFullQualifier);

                    if (assembly != null) {
                        lock (loadedAssemblies) {
                            loadedAssemblies[bindingDefinition.Assembly] = assembly;
                        }
                    }
                    else {
                        try {
                            // The file is looked for at ApplicationDirectory followed directly by
                            // the binding's file name, with no separator added.
                            assembly = Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + bindingDefinition.Assembly);

                            // An assembly with an empty FullName is neither checked nor cached,
                            // but is still searched for the type below.
                            if (!String.IsNullOrEmpty(assembly.FullName)) {
                                // The loaded FullName must begin with the expected qualifier,
                                // compared case-insensitively; otherwise the thrown
                                // VersionNotFoundException is caught below and Bind fails.
                                if (assembly.FullName.IndexOf(assemblyFullQualifier, StringComparison.OrdinalIgnoreCase) != 0) {
                                    throw new VersionNotFoundException(assemblyFullQualifier);
                                }
                                lock (loadedAssemblies) {
                                    loadedAssemblies[bindingDefinition.Assembly] = assembly;
                                }

                                if (traceSwitch.Enabled) {
                                    Trace.TraceInformation("Dependency Injection loaded {0}", assembly.FullName);
                                }
                            }
                        }
                        catch (Exception ex) {
                            // Load errors become a false result; nothing is cached, so the next
                            // request tries the load again.
                            Trace.TraceError("Dependency Injections required assembly {0} cannot be loaded because {1}", bindingDefinition.Assembly, ex.Message);
                            return false;
                        }
                    }
                }

                // Implementation must be the full type name; Assembly.GetType returns null rather
                // than throwing when no such type exists.
                var type = assembly.GetType(bindingDefinition.Implementation);
                if (type == null) {
                    Trace.TraceError("Dependency Injection cannot find implementation class {0} in assembly {1}",
                                      bindingDefinition.Implementation, assembly.FullName);
                    return false;
                }

                // A fresh reference for the resolved type; whether it creates instances is left to
                // DependencyReference and BindSingleton.
                binding = new DependencyReference(type);
            }
            else {
                binding = visionCache[interfaceId];
            }

            item = binding;

            // The reference is stored before singleton creation, so a failed BindSingleton still
            // leaves the contract linked and later lookups return from this entry.
            lock (injectionHash) {
                injectionHash[interfaceId] = binding;
            }

            // Only contracts marked with SingletonAttribute build their instance here; others are
            // created later by GetReference.
            if (isSingleton && !binding.BindSingleton()) {
                Trace.TraceError("Failed to create an instance for the contract with id {0}", interfaceId);
                return false;
            }

            return true;
        }

        static void LoadConfiguration() {
            // Takes the first manifest resource whose name contains the file name, which allows
            // for the namespace prefix that embedded resource names carry.
            var name = Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(n => n.Contains("DIFactoryConfig.xml"));

            var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
            // Without the resource the binding table stays empty, and every Bind then fails with
            // the "not loaded" trace.
            if (resourceStream is not null) {
                var document = XDocument.Load(resourceStream);

                // Bindings are read only from the children of the ContractDefinition root element.
                ReadConfiguration(document.Element("ContractDefinition"));
            }
        }

        /// <summary>
        /// Each child element is one contract described by its id, impl and assembly attributes;
        /// element names are not checked and other attributes are ignored. For example an element
        /// with id="&lt;guid&gt;", impl="N.C" and assembly="N.dll" adds one binding for that Guid.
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
                            // A malformed id throws FormatException from Guid.Parse; since this
                            // runs during type initialization, either exception aborts it.
                            id = Guid.Parse(attribute.Value);
                            lock (bindingConfiguration) {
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
                // Elements without an id are skipped. A missing impl or assembly is stored as an
                // empty string and only fails later, when Bind uses it.
                if (id != Guid.Empty) {
                    lock (bindingConfiguration) {
                        bindingConfiguration.Add(id, new BindingDefinition(impl, assembly));
                    }
                }
            }
        }

        /// <summary>
        /// Fills visionCache with built-in references. Dictionary.Add throws on a repeated key, so
        /// no Guid may be added both here and by InitCorePatches.
        /// </summary>
        static void InitPatches() {
            // The entries of the core's own classes; only the core builds them (DependencyInjectionFactory.Core.cs).
            InitCorePatches();
            // This contract resolves to KnitLan without any assembly lookup, yet Bind still
            // requires a bindingConfiguration entry for the same Guid before it consults
            // visionCache.
            visionCache.Add(Guid.Parse("9D51B223-DC0E-4310-8B82-32EC71531C1A"), new DependencyReference(typeof(Phx.Components.Business.KnitLan.KnitLan)));
        }

        /// <summary>
        /// The built-in entries of the core's classes. A program that builds this file without the
        /// core's part has only the entries that InitPatches names itself.
        /// </summary>
        static partial void InitCorePatches();

        /// <summary>
        /// Ordinal, case-sensitive substring tests. &amp;&amp; binds tighter than ||, so ".Native."
        /// counts only together with "LibraryWrapper", and ".UI." only with one of the three names
        /// below. For example "A.UI.Scripting.dll" gives true, "A.UI.Shell.dll" gives false.
        /// </summary>
        internal static bool IsVision(string assemblyFilename) {
            if (assemblyFilename.Contains(".Technic.")
                || assemblyFilename.Contains(".Business.")
                || assemblyFilename.Contains(".Data.")
                || assemblyFilename.Contains(".Native.") && assemblyFilename.Contains("LibraryWrapper")) {
                return true;
            }
            if (assemblyFilename.Contains(".UI.")) {
                if (assemblyFilename.Contains("HelpSystem") || assemblyFilename.Contains("ApplicationService") || assemblyFilename.Contains("Scripting")) {
                    return true;
                }
            }

            return false;
        }
    }
}
