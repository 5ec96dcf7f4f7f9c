/*
 * Pairs a collection clamp instruction with a row offset of 0 to 65535, which is 0 when it is left
 * out or null.
 */
namespace Phx.Components.Data.PatternData.State;

public struct CollectionClampItem
    {
        public CollectionClampItem(CollectionClampInstruction instruction)
        {
            this.Instruction = instruction;
            this.InstructionOffsetRows = 0;
        }
        public CollectionClampItem(CollectionClampInstruction instruction, ushort instructionOffsetRows)
        {
            this.Instruction = instruction;
            this.InstructionOffsetRows = instructionOffsetRows;
        }
        /// <summary>
        /// A null offset is stored as 0, the same result as the one-argument constructor gives.
        /// </summary>
        public CollectionClampItem(CollectionClampInstruction instruction, ushort? instructionOffsetRows)
        {
            this.Instruction = instruction;
            this.InstructionOffsetRows = instructionOffsetRows ?? 0;
        }
        public CollectionClampInstruction Instruction;
        public ushort InstructionOffsetRows;
}
