using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Technic;

/// <summary>
/// This interface is used for handling Sequences.
/// It provides methods fur building SequencePatterns, 
/// </summary>
[Guid("5085788F-F7A8-4E29-A23E-E803C0EB5678")]
public interface ISequenceManager
{
    /// <summary>
    /// Build sequeces based on an order.
    /// </summary>
    void InitFromOrder(IOrderData orderForSequence);

    /// <summary>
    /// Description in Sequence Header.
    /// </summary>
    string Description
    {
        get;
        set;
    }

    /// <summary>
    /// Adds a sequence element to a sequenvce.
    /// </summary>
    void AddSequenceElement(string sintralFilename, string jacquardFilename, string setupFilename, int pieceCounter = 1);

    /// <summary>
    /// Import a sequence available as setup and a corresponding jacquard file
    /// </summary>
    void AddMasterSetupSequenceElement(string setupFilename, string jacquardFilename);

    /// <summary>
    /// Save the sequence as SequencePattern2 objects
    /// </summary>
    void SaveSequenceAsSetup2(string filename);

    /// <summary>
    /// Export the entire sequence
    /// </summary>
    /// <param name="orderOfSequence">Optional data to determine writable properties/sub nodes. If null <see cref="IOrderData.LinkedOrder"/> try to localize first and then <see cref="ISequenceManager"/></param>
    /// <param name="targetFolder">reference of target path</param>
    bool ExportSequence([NotNull] IOrderData orderOfSequence, ref string targetFolder);

    /// <summary>
    /// Export the entire sequence
    /// </summary>
    /// <param name="targetFolder">reference of target path</param>
    bool ExportSequence(ref string targetFolder);
}
