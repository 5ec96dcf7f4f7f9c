/*
 * Gives the translation code one lazily created resource manager over the
 * "Phx.Translation.Pool._phx" resources, of the decoding kind, so every text fetched through it
 * has '@'-prefixed values decoded.
 */
using System.ComponentModel;
using System.Diagnostics;
using Phx;

namespace Phx.Translation.Pool;

[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal class PhxResX
{
    private static DecodeResourceManager? resourceMan;

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            // Created on first access and reused afterwards; the property is typed as
            // ResourceManager but hands back the decoding subclass.
            if (resourceMan == null)
            {
                resourceMan = new DecodeResourceManager("Phx.Translation.Pool._phx", typeof(PhxResX).Assembly);
            }

            return resourceMan;
        }
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture { get; set; }
}
