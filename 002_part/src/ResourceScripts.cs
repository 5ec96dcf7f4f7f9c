/// <summary>
/// Opens an embedded resource through StreamDecryptor.ajm and runs it as a script on one shared
/// ScriptLoader; GetScriptHost makes that loader on its first call and runs the script once, and
/// later calls only wrap the loader in a new BindingRegistry.
/// </summary>
internal static class ResourceScripts
{
    private static ScriptLoader scriptLoader;

    /// <summary>
    /// Cached per thread, so each thread builds its own stream on first use.
    /// </summary>
    [global::System.ThreadStatic]
    private static global::System.IO.Stream resourceStream;

    // Placeholder; the real decryption key is supplied separately.
    private static readonly byte[] ResourceKey = new byte[128];

    public static string GetResourceName()
    {
        return ds.aqd(132738864);
    }

    public static global::System.IO.Stream GetResourceStream()
    {
        if (resourceStream == null)
        {
            resourceStream = StreamDecryptor.ajm(typeof(ResourceScripts).Assembly.GetManifestResourceStream("c746dce8b2e04c81e2e69f23000dc7a3"), ResourceKey, GetResourceName());
        }

        return resourceStream;
    }

    internal static void ExecuteScript(BindingRegistry registry)
    {
        GetScriptHost().bsx(GetResourceStream(), "E4*-`Yd(L>", [registry]);
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public static BindingRegistry GetScriptHost()
    {
        bool created = default;
        if (scriptLoader == null)
        {
            scriptLoader = new ScriptLoader();
            created = true;
        }

        BindingRegistry registry = new BindingRegistry(scriptLoader);
        if (created)
        {
            // The nested GetScriptHost call finds scriptLoader already set, so the script is not
            // run again; the type lock is reentrant for the same thread.
            ExecuteScript(registry);
        }

        return registry;
    }
}
