/*
 * Loads a pattern's records from a TypedReader in two passes over the same fixed sequence of
 * twenty-two record kinds. InitArrays reads one size per kind, allocates each array through the
 * element type's CreateArray and checks a closing marker. ReadArrays then walks the arrays in that
 * same order: it reads each section's count, lets elements read themselves, and checks a separator
 * marker after each section. Each element read receives the ImportArrays instance, so the arrays
 * it holds are shared across all those reads. InitArrays must run first, because ReadArrays
 * enumerates the fields it assigns.
 */
using Phx.Components.Data.PatternData.Pattern;

using Phx.Components.Infrastructure.SequentialIO;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Holds one array per record kind. The field order matches the order in which InitArrays and
    /// ReadArrays visit the arrays, which is also the order of the sections in the stream.
    /// </summary>
    class ImportArrays
    {
        /// <summary>
        /// Each array stays null until InitArrays assigns it. Its length is the size read from the
        /// stream for that kind, anywhere from 0 up to System.Array.MaxLength.
        /// </summary>
        internal FormSpan[] formSpans;
        internal FormSpanRow[] formSpanRows;
        internal LinkedYarnSegmentSpanRow[] linkedYarnSegmentRows;
        internal LinkedYarnSegmentSpan[] LinkedYarnSegmentSpans;
        internal PartSeparation[] partSeparations;
        internal PartSeparationRow[] PartSeparationRows;
        internal YarnSegmentSpan[] yarnSegmentSpans;
        internal YarnSegmentSpanRow[] yarnSegmentSpanRows;
        internal SpansOfOrder[] spansOfOrders;
        internal SpansOfSinglePattern[] spansOfSinglePatterns;
        internal ColorEntry[] colorEntrys;
        internal LinkedYarnSegmentSpan.PerColorData[] perColorData;
        internal ColorFactory[] colorFactorys;
        internal SpanLink[] spanLinks;
        internal LinkedYarnSegmentSpan.ConnectionModuleParameters[] connectionModuleParameters;
        internal LinkedYarnSegmentSpan.YarnAreaCalculationParameters[] yarnAreaCalculationParameters;
        internal LinkedYarnSegmentSpan.DisplayParameters[] displayParameters;
        internal LinkedYarnSegmentSpan.DesignNotChangedSinceLastRecolor[] designNotChangedSinceLastRecolor;
        internal ConnectionModuleInstance[] connectionModuleInstance;
        internal ConnectionModuleData[] connectionModuleData;
        internal ConnectionModuleData.ConnectionData[] connectionData;
        internal KnitOut[] knitOut;
 

        /// <summary>
        /// Reads a size as a 64-bit value and rejects anything negative or above
        /// System.Array.MaxLength with InvalidDataException, so a corrupt header fails here rather
        /// than at allocation. Because Array.MaxLength fits in an int, the final cast cannot
        /// overflow: a stored 12 returns 12, while -1 or 3000000000 throws.
        /// </summary>
        private static int ReadArraySize(TypedReader r)
        {
            long size = r.ReadLong();
            if (size < 0 || size > System.Array.MaxLength)
            {
                throw new System.IO.InvalidDataException("Invalid array size " + size + " in pattern data.");
            }
            return (int)size;
        }

        /// <summary>
        /// Reads the size header, which holds twenty-two sizes in field order, and turns each size
        /// into an array through the element type's CreateArray. The reader is left just past the
        /// closing marker, at the first section's count that ReadArrays reads.
        /// </summary>
        internal void InitArrays(
        TypedReader r
        )
        {
            // The sizes are positional. Reordering these lines would attach each size to the wrong
            // kind and misalign every later read.
            formSpans = FormSpan.CreateArray(ReadArraySize(r));
            formSpanRows = FormSpanRow.CreateArray(ReadArraySize(r));
            linkedYarnSegmentRows = LinkedYarnSegmentSpanRow.CreateArray(ReadArraySize(r));
            LinkedYarnSegmentSpans = LinkedYarnSegmentSpan.CreateArray(ReadArraySize(r));
            partSeparations = PartSeparation.CreateArray(ReadArraySize(r));
            PartSeparationRows = PartSeparationRow.CreateArray(ReadArraySize(r));
            yarnSegmentSpans = YarnSegmentSpan.CreateArray(ReadArraySize(r));
            yarnSegmentSpanRows = YarnSegmentSpanRow.CreateArray(ReadArraySize(r));
            spansOfOrders = SpansOfOrder.CreateArray(ReadArraySize(r));
            spansOfSinglePatterns = SpansOfSinglePattern.CreateArray(ReadArraySize(r));
            colorEntrys = ColorEntry.CreateArray(ReadArraySize(r));
            perColorData = LinkedYarnSegmentSpan.PerColorData.CreateArray(ReadArraySize(r));
            colorFactorys = ColorFactory.CreateArray(ReadArraySize(r));
            spanLinks = SpanLink.CreateArray(ReadArraySize(r));
            connectionModuleParameters = LinkedYarnSegmentSpan.ConnectionModuleParameters.CreateArray(ReadArraySize(r));
            yarnAreaCalculationParameters = LinkedYarnSegmentSpan.YarnAreaCalculationParameters.CreateArray(ReadArraySize(r));
            displayParameters = LinkedYarnSegmentSpan.DisplayParameters.CreateArray(ReadArraySize(r));
            designNotChangedSinceLastRecolor = LinkedYarnSegmentSpan.DesignNotChangedSinceLastRecolor.CreateArray(ReadArraySize(r));
            connectionModuleInstance = ConnectionModuleInstance.CreateArray(ReadArraySize(r));
            connectionModuleData = ConnectionModuleData.CreateArray(ReadArraySize(r));
            connectionData = ConnectionModuleData.ConnectionData.CreateArray(ReadArraySize(r));
            knitOut = KnitOut.CreateArray(ReadArraySize(r));
            // Checks the marker that ends the size header. A header holding a different number of
            // sizes would put other data at this position.
            r.ChkMagicValue(0x53434210);
        }

        /// <summary>
        /// Fills the allocated arrays section by section, in the same order as InitArrays. Each
        /// section is a count, then the element data, then a separator marker; the loop lengths
        /// come from the sizes InitArrays read. Calling this before InitArrays makes the first
        /// foreach throw NullReferenceException, because formSpans is still null.
        /// </summary>
        internal void ReadArrays(
        TypedReader r
        )
        {
            // Stays null throughout this method and is only passed on to SpansOfOrder.Read.
            IOrderData orders = null;

            r.ReadCount();
            foreach (FormSpan element in formSpans)
            {
                element.Read(r, this);
            }

            // The same separator value closes every section. Matching it shows the preceding reads
            // ended at a section boundary, but it does not identify which section that was.
            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (FormSpanRow element in formSpanRows)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (LinkedYarnSegmentSpanRow element in linkedYarnSegmentRows)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (LinkedYarnSegmentSpan element in LinkedYarnSegmentSpans)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (PartSeparation element in partSeparations)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (PartSeparationRow element in PartSeparationRows)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (YarnSegmentSpan element in yarnSegmentSpans)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (YarnSegmentSpanRow element in yarnSegmentSpanRows)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (SpansOfOrder element in spansOfOrders)
            {
                // Unlike the other sections, this Read also takes the orders argument.
                element.Read(r, this, orders);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (SpansOfSinglePattern element in spansOfSinglePatterns)
            {
                // element.Read(r, this); (declared nowhere; no code shows the stream layout of a single pattern's spans)
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (ColorEntry element in colorEntrys)
            {
                // element.Read(r, this); (declared nowhere; no code shows the stream layout of a colour entry)
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (LinkedYarnSegmentSpan.PerColorData element in perColorData)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (ColorFactory element in colorFactorys)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (SpanLink element in spanLinks)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (LinkedYarnSegmentSpan.ConnectionModuleParameters element in connectionModuleParameters)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (LinkedYarnSegmentSpan.YarnAreaCalculationParameters element in yarnAreaCalculationParameters)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (LinkedYarnSegmentSpan.DisplayParameters element in displayParameters)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (LinkedYarnSegmentSpan.DesignNotChangedSinceLastRecolor element in designNotChangedSinceLastRecolor)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (ConnectionModuleInstance element in connectionModuleInstance)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (ConnectionModuleData element in connectionModuleData)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (ConnectionModuleData.ConnectionData element in connectionData)
            {
                element.Read(r, this);
            }

            r.ChkMagicValue(0x76543210);
            r.ReadCount();
            foreach (KnitOut element in knitOut)
            {
                element.Read(r, this);
            }

            // The final separator closes the last section, the knit-out records, and the reader is
            // left just past it.
            r.ChkMagicValue(0x76543210);
        }
    } 
}
