/*
 * Builds a fixed, in-memory catalog of twelve jacquard system workflows and answers lookups over
 * it. The constructor fills a dictionary keyed by each entry's Id once. After that, the class only
 * reads it: GetWorkflow returns one entry or null, and AllWorkflows copies every entry into a
 * fresh array. Each entry describes one repeating cycle as a list of rows. Each row pairs a
 * carriage direction with a color number and a carrier number, and two base lists split those
 * color and carrier pairs between the left and the right side.
 */
namespace Phx.Components.Data;

using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Workflows are found only by Id. Name is not unique across entries: "3-2Y" is used by 202, 403
/// and 604, and "2-2Y" by 301 and 601. A workflow therefore cannot be identified by its name alone.
/// </summary>
internal class JacquardSystemWorkflows : IJacquardSystemWorkflows
{
    /// <summary>
    /// Only the constructor fills this, through Dictionary.Add, which throws ArgumentException on a
    /// repeated key. Two entries sharing an Id would make construction fail rather than one
    /// silently replacing the other.
    /// </summary>
    private readonly Dictionary<ushort, JacquardSystemWorkflow> workflows = new();

    /// <summary>
    /// Builds the whole catalog eagerly, so every instance holds its own freshly created workflow
    /// objects and no lookup can see a half-filled dictionary.
    /// </summary>
    public JacquardSystemWorkflows()
    {
        Init();
    }

    /// <summary>
    /// Creates a new array on each read by casting every stored entry to the interface. Replacing
    /// elements of the returned array does not change the catalog. No sorting is applied, so the
    /// order is whatever the dictionary enumerates.
    /// </summary>
    public IJacquardSystemWorkflow[] AllWorkflows => workflows.Values.Cast<IJacquardSystemWorkflow>().ToArray();

    /// <summary>
    /// Returns null for any Id not registered in Init, for example 203 or 0, so callers must check
    /// the result before using it.
    /// </summary>
    public IJacquardSystemWorkflow? GetWorkflow(ushort id)
    {
        // A single hash lookup; the found entry is returned through its interface type.
        if (this.workflows.TryGetValue(id, out var w))
            return w;
        return null;
    }

    /// <summary>
    /// Registers the twelve entries in ascending Id order. Checked entry by entry, the data keeps
    /// these rules. The hundreds digit of Id equals SystemCount. Workflow has exactly
    /// CycleHeightInKnitRows rows. The color number runs round robin 1, 2, ..., JacquardColors, 1,
    /// ... down the rows, so the height is always a multiple of JacquardColors. The carrier number
    /// stays within 1..YarnCarriersByColor. BasePositionsLeft and BasePositionsRight together list
    /// every color and carrier pair exactly once. IsAllYcAtOneSide is true exactly when one base
    /// list is empty.
    /// </summary>
    private void Init()
    {
        // Each pair's rows alternate direction, starting away from its base side. Here (1,1) is
        // based left and appears ToRight in the seventh row, then ToLeft in the tenth. Meanwhile
        // (1,2) is based right and appears ToLeft in the first row, then ToRight in the fourth.
        // Every pair appears an even number of times (twice here, six pairs in 12 rows), so each
        // pair's last move points back to its base side and the cycle can repeat. The same holds
        // for every entry below.
        var o_202 = new JacquardSystemWorkflow
        {
            // all even
            Id = 202,
            Name = "3-2Y",
            YarnCarriersByColor = 2,
            SystemCount = 2,
            JacquardColors = 3,
            IsAllYcAtOneSide = false,
            CycleHeightInKnitRows = 12,
            BasePositionsLeft = [(1, 1), (3, 1)],
            BasePositionsRight = [(1, 2), (2, 1), (2, 2), (3, 2)],
            Workflow =
            [
                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToRight, 3, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 1),

                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
                (CarriageDirectionForJacquardRow.ToRight, 3, 2),
            ]
        };
        // Keyed by the entry's own Id, so GetWorkflow(202) returns exactly this object and the key
        // can never disagree with Id.
        this.workflows.Add(o_202.Id, o_202);

        // Two colors with two carriers give 4 pairs, each appearing four times in the 16 rows.
        // Direction runs do not follow SystemCount here: three rows go ToLeft, three ToRight, then
        // two ToLeft, three ToRight, three ToLeft and two ToRight. The direction has to be read
        // per row.
        var o_301 = new JacquardSystemWorkflow
        {
            // odd, but prime isnt used so it is even
            Id = 301,
            Name = "2-2Y",
            YarnCarriersByColor = 2,
            SystemCount = 3,
            JacquardColors = 2,
            IsAllYcAtOneSide = false,
            CycleHeightInKnitRows = 16,
            BasePositionsLeft = [(2, 1)],
            BasePositionsRight = [(1, 1), (1, 2), (2, 2)],
            Workflow =
            [
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),

                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),

                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
            ]
        };
        // Adds this entry under Id 301, so it is the entry GetWorkflow(301) returns.
        this.workflows.Add(o_301.Id, o_301);

        // Four colors with two carriers give 8 pairs, each used exactly twice in 16 rows, once per
        // direction. The base lists split them three left and five right, so IsAllYcAtOneSide
        // stays false. The direction pattern matches the 301 entry row for row, while the pair
        // order differs.
        var o_304 = new JacquardSystemWorkflow
        {
            // odd, but prime isnt used so it is even
            Id = 304,
            Name = "4-2Y",
            YarnCarriersByColor = 2,
            SystemCount = 3,
            JacquardColors = 4,
            IsAllYcAtOneSide = false,
            CycleHeightInKnitRows = 16,
            BasePositionsLeft = [(1, 1), (2, 1), (4, 1)],
            BasePositionsRight = [(1, 2), (2, 2), (3, 1), (3, 2), (4, 2)],
            Workflow =
            [
                (CarriageDirectionForJacquardRow.ToLeft,  1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 1),
                (CarriageDirectionForJacquardRow.ToRight, 4, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 4, 1),

                (CarriageDirectionForJacquardRow.ToRight,  1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
                (CarriageDirectionForJacquardRow.ToRight, 3, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 4, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToRight, 3, 1),
                (CarriageDirectionForJacquardRow.ToRight, 4, 2),
            ]
        };
        // Adds this entry under Id 304, so it is the entry GetWorkflow(304) returns.
        this.workflows.Add(o_304.Id, o_304);

        // BasePositionsLeft is empty, so every pair starts on the right. The first four rows all
        // go ToLeft, and the last four bring each pair back ToRight, so each of the 4 pairs
        // appears once per direction in 8 rows.
        var o_401 = new JacquardSystemWorkflow
        {
            // even, only left
            Id = 401,
            Name = "2-2Y YG:R",
            YarnCarriersByColor = 2,
            SystemCount = 4,
            JacquardColors = 2,
            IsAllYcAtOneSide = true,
            CycleHeightInKnitRows = 8,
            BasePositionsLeft = [],
            BasePositionsRight = [(1, 1), (1, 2), (2, 1), (2, 2)],
            Workflow =
            [
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
            ]
        };
        // Adds this entry under Id 401, so it is the entry GetWorkflow(401) returns.
        this.workflows.Add(o_401.Id, o_401);

        // Uses the same four pairs as 401 but based on the left. Its first four rows are 401's
        // last four with each direction flipped, and its last four are 401's first four flipped.
        // The cycle therefore opens with four ToRight rows.
        var o_402 = new JacquardSystemWorkflow
        {
            // even, only right
            Id = 402,
            Name = "2-2Y YG:L",
            YarnCarriersByColor = 2,
            SystemCount = 4,
            JacquardColors = 2,
            IsAllYcAtOneSide = true,
            CycleHeightInKnitRows = 8,
            BasePositionsLeft = [(1, 1), (1, 2), (2, 1), (2, 2)],
            BasePositionsRight = [],
            Workflow =
            [
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
            ]
        };
        // Adds this entry under Id 402, so it is the entry GetWorkflow(402) returns.
        this.workflows.Add(o_402.Id, o_402);

        // Three colors over 24 rows gives each color 8 rows and each of the 6 pairs four
        // appearances. The only left-based pair, (2,1), first shows up ToRight in the eighth row.
        // Direction flips every four rows, matching SystemCount 4.
        var o_403 = new JacquardSystemWorkflow
        {
            // even, no base, only right
            Id = 403,
            Name = "3-2Y",
            YarnCarriersByColor = 2,
            SystemCount = 4,
            JacquardColors = 3,
            IsAllYcAtOneSide = false,
            CycleHeightInKnitRows = 24,
            BasePositionsLeft = [(2, 1)],
            BasePositionsRight = [(1, 1), (1, 2), (2, 2), (3,1), (3,2)],
            Workflow =
            [
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 3, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),

                (CarriageDirectionForJacquardRow.ToLeft, 3, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
                (CarriageDirectionForJacquardRow.ToRight, 3, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),

                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 3, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 3, 1),
            ]
        };
        // Adds this entry under Id 403, so it is the entry GetWorkflow(403) returns.
        this.workflows.Add(o_403.Id, o_403);

        // This is the longest cycle: 5 colors times 2 carriers gives 10 pairs, each appearing four
        // times, for 40 rows. Direction changes every four rows throughout, so rows 1-4 go ToLeft,
        // rows 5-8 ToRight, and so on up to rows 37-40 ToRight.
        var o_406 = new JacquardSystemWorkflow
        {
            // odd, only right
            Id = 406,
            Name = "5-2Y",
            YarnCarriersByColor = 2,
            SystemCount = 4,
            JacquardColors = 5,
            IsAllYcAtOneSide = false,
            CycleHeightInKnitRows = 40,
            BasePositionsLeft = [(1, 1), (3, 1), (5, 1)],
            BasePositionsRight = [(1, 2), (2, 1), (2, 2), (3, 2), (4, 1), (4, 2), (5, 2)],
            Workflow =
            [
                (CarriageDirectionForJacquardRow.ToLeft,  1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 4, 1),
                (CarriageDirectionForJacquardRow.ToRight, 5, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
                (CarriageDirectionForJacquardRow.ToRight, 3, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 4, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 5, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 3, 1),
                (CarriageDirectionForJacquardRow.ToRight, 4, 1),
                (CarriageDirectionForJacquardRow.ToRight, 5, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 4, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 5, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 3, 1),
                (CarriageDirectionForJacquardRow.ToRight, 4, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 5, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 1),
                (CarriageDirectionForJacquardRow.ToRight, 4, 1),
                (CarriageDirectionForJacquardRow.ToRight, 5, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 4, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 5, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 3, 2),
                (CarriageDirectionForJacquardRow.ToRight, 4, 2),
                (CarriageDirectionForJacquardRow.ToRight, 5, 2),
            ]
        };
        // Adds this entry under Id 406, so it is the entry GetWorkflow(406) returns.
        this.workflows.Add(o_406.Id, o_406);

        // Six colors over 24 rows give each of the 12 pairs exactly one ToLeft row and one ToRight
        // row. Direction flips every four rows, matching SystemCount 4. The base lists split the
        // pairs four left and eight right.
        var o_408 = new JacquardSystemWorkflow
        {
            // even, only right
            Id = 408,
            Name = "6-2Y",
            YarnCarriersByColor = 2,
            SystemCount = 4,
            JacquardColors = 6,
            IsAllYcAtOneSide = false,
            CycleHeightInKnitRows = 24,
            BasePositionsLeft = [(1,1), (2,1), (5,1), (6,1)],
            BasePositionsRight = [(1,2),(2,2),(3,1),(3,2),(4,1),(4,2),(5,2),(6,2)],
            Workflow = [
                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 4, 1),
                (CarriageDirectionForJacquardRow.ToRight, 5, 1),
                (CarriageDirectionForJacquardRow.ToRight, 6, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 4, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 5, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 6, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
                (CarriageDirectionForJacquardRow.ToRight, 3, 2),
                (CarriageDirectionForJacquardRow.ToRight, 4, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 5, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 6, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToRight, 3, 1),
                (CarriageDirectionForJacquardRow.ToRight, 4, 1),
                (CarriageDirectionForJacquardRow.ToRight, 5, 2),
                (CarriageDirectionForJacquardRow.ToRight, 6, 2),
            ]    
        };
        // Adds this entry under Id 408, so it is the entry GetWorkflow(408) returns.
        this.workflows.Add(o_408.Id, o_408);

        // Has the same pairs, base lists, cycle height and row sequence as 401. Only Id, Name and
        // SystemCount differ, so an edit to one of these two tables does not carry over to the
        // other.
        var o_601 = new JacquardSystemWorkflow
        {
            // even, only left
            Id = 601,
            Name = "2-2Y",
            YarnCarriersByColor = 2,
            SystemCount = 6,
            JacquardColors = 2,
            IsAllYcAtOneSide = true,
            CycleHeightInKnitRows = 8,
            BasePositionsLeft = [],
            BasePositionsRight = [(1, 1), (1, 2), (2, 1), (2, 2)],
            Workflow =
            [
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
            ]
        };
        // Adds this entry under Id 601, so it is the entry GetWorkflow(601) returns.
        this.workflows.Add(o_601.Id, o_601);

        // This is the only entry with three carriers per color, so the carrier number reaches 3
        // here, giving 6 pairs. Each pair goes ToLeft once in the first six rows and ToRight once
        // in the last six, in the same order. Each pair therefore returns exactly six rows after
        // leaving.
        var o_602 = new JacquardSystemWorkflow
        {
            // even, only left
            Id = 602,
            Name = "2-3Y",
            YarnCarriersByColor = 3,
            SystemCount = 6,
            JacquardColors = 2,
            IsAllYcAtOneSide = true,
            CycleHeightInKnitRows = 12,
            BasePositionsLeft = [],
            BasePositionsRight = [(1, 1), (1, 2), (1, 3), (2, 1), (2, 2), (2, 3)],
            Workflow =
            [
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 3),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 3),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 3),
                (CarriageDirectionForJacquardRow.ToRight, 2, 3),
            ]
        };
        // Adds this entry under Id 602, so it is the entry GetWorkflow(602) returns.
        this.workflows.Add(o_602.Id, o_602);

        // Like 602 but with three colors and two carriers. The six-row ToLeft block is repeated
        // ToRight in identical pair order, so (1,1) leaves in the first row and returns in the
        // seventh, and every other pair is likewise six rows apart.
        var o_604 = new JacquardSystemWorkflow
        {
            // even, only left
            Id = 604,
            Name = "3-2Y",
            YarnCarriersByColor = 2,
            SystemCount = 6,
            JacquardColors = 3,
            IsAllYcAtOneSide = true,
            CycleHeightInKnitRows = 12,
            BasePositionsLeft = [],
            BasePositionsRight = [(1, 1), (1, 2), (2, 1), (2, 2), (3, 1), (3, 2)],
            Workflow =
            [
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
                (CarriageDirectionForJacquardRow.ToRight, 3, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 3, 2),
            ]
        };
        // Adds this entry under Id 604, so it is the entry GetWorkflow(604) returns.
        this.workflows.Add(o_604.Id, o_604);

        // Direction runs are uneven here: six, six, four, six, six and four rows. The direction
        // therefore cannot be derived from SystemCount or a fixed run length and must be read from
        // each row. Each of the 8 pairs appears four times in the 32 rows.
        var o_606 = new JacquardSystemWorkflow
        {
            // even, no base
            Id = 606,
            Name = "4-2Y",
            YarnCarriersByColor = 2,
            SystemCount = 6,
            JacquardColors = 4,
            IsAllYcAtOneSide = false,
            CycleHeightInKnitRows = 32,
            BasePositionsLeft = [(3, 1), (4, 1)],
            BasePositionsRight = [(1, 1), (1, 2), (2, 1), (2, 2), (3, 2), (4, 2)],
            Workflow =
            [
                (CarriageDirectionForJacquardRow.ToLeft,  1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 4, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 3, 2),
                (CarriageDirectionForJacquardRow.ToRight, 4, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 3, 1),
                (CarriageDirectionForJacquardRow.ToRight, 4, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 4, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 2),
                (CarriageDirectionForJacquardRow.ToRight, 2, 2),
                (CarriageDirectionForJacquardRow.ToRight, 3, 1),
                (CarriageDirectionForJacquardRow.ToRight, 4, 1),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 4, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 1, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 2, 1),
                (CarriageDirectionForJacquardRow.ToLeft, 3, 2),
                (CarriageDirectionForJacquardRow.ToLeft, 4, 2),
                (CarriageDirectionForJacquardRow.ToRight, 1, 1),
                (CarriageDirectionForJacquardRow.ToRight, 2, 1),
                (CarriageDirectionForJacquardRow.ToRight, 3, 2),
                (CarriageDirectionForJacquardRow.ToRight, 4, 2)
            ]
        };
        // This is the last registration. After it the catalog holds twelve entries, and nothing in
        // this class adds, removes or replaces any of them.
        this.workflows.Add(o_606.Id, o_606);
    }
}
