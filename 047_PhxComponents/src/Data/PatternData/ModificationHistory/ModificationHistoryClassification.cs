/*
 * Gives each modification history entry one change type. The explicit values 0 to 4 fix each
 * member's number regardless of declaration order.
 */
namespace Phx.Components.Data.PatternData.ModificationHistory {
    public enum ModificationHistoryClassification {
        Imported = 0,
        Changed = 1,
        Created = 2,
        IdChanged = 3,
        CreatedByDuplicate = 4
    }
}
