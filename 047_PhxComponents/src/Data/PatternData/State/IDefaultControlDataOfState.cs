using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using YElement = System.Xml.Linq.YElement;
using YDocument = System.Xml.Linq.YDocument;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// The Guid pins the COM identity of the interface, so it must not change.
/// </summary>
[Guid("0127500B-D6C6-4259-A666-08744F7D74D6")]
public interface IDefaultControlDataOfState : IDataContract
{
    /// <summary>
    /// This copies the control data defaults from the source into this instance.
    /// </summary>
    void InitFrom(IDefaultControlDataOfState source);

    /// <summary>
    /// The type argument must match the kind requested.
    /// </summary>
    T Get< T >(ControlDataKind cdKind) where T : IControlDataBase;

    /// <summary>
    /// This is the untyped form of the generic Get.
    /// </summary>
    IControlDataBase Get(ControlDataKind cdKind);

    /// <summary>
    /// The value is stored under its own control data kind.
    /// </summary>
    void Set([NotNull] IControlDataBaseRw value);

    /// <summary>
    /// This becomes true once defaults have been loaded, so check it before calling Get.
    /// </summary>
    bool IsInitialized { get; }

    /// <summary>
    /// Call this before Get when it is not certain that the kind is present.
    /// </summary>
    bool ContainsKind(ControlDataKind cdKind);
    
    /// <summary>
    /// wird NOTWENDIG beim ControlStateChanger! Das SourceFile HAT INS TEMPLATE (!) REINZUVERFIEDELN!!!
    /// </summary>
    void CheckValidReferences();
    
    /// <summary>
    /// Speichert die ControlData-Information für ein SD-Template:
    /// Es werden keine Referenzen auf CdKeys gespeichert, sondern direkt der CD-Kind-Datensatz.
    /// </summary>
    /// <param name="schema">StorageSchema</param>
    /// <param name="targetNode">XML-Knoten</param>
    /// <exception cref="ArgumentNullException">Ist ein erforderlicher Übergabeparameter <c>null</c>.</exception>
    /// <exception cref="ArgumentException">Können für die Datenart die entsprechenden Daten nicht abgespeichert werden.</exception>
    /// <exception cref="PatternBaseException">Kann die Datenart nicht ermittelt werden.</exception>
    [CanBeNull]
    YElement SaveForTemplate([NotNull] IStorageSchema schema, [NotNull] YElement targetNode);
}
