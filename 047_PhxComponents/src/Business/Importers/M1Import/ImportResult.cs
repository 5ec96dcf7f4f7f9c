/*
 * Carries the outcome of an import: a result kind plus at most one payload, which is a pattern
 * collection, a shape collection, knitting element modules or an exception. Each constructor sets
 * ResultKind and at most one payload property, leaving the others null, so callers must check
 * ResultKind before reading a property. All properties are get-only, so a result cannot change
 * after construction.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.Importers.M1Import
{
    public sealed class ImportResult
    {
        /// <summary>
        /// Only the kind is set here, and every payload property and Exception stay null.
        /// </summary>
        public ImportResult(ImportResultKind resultKind)
        {
            this.ResultKind = resultKind;
        }
        public ImportResult(ImportResultKind resultKind, IPatternCollection data)
        {
            this.ResultKind = resultKind;
            this.PatternCollection = data;
        }
        public ImportResult(ImportResultKind resultKind, IShapeCollection data)
        {
            this.ResultKind = resultKind;
            this.ShapeData = data;
        }
        /// <summary>
        /// The caller picks the kind that goes with the exception, unlike the one-argument
        /// exception constructor, which always sets ExceptionThrown.
        /// </summary>
        public ImportResult(ImportResultKind resultKind, Exception exception)
        {
            this.ResultKind = resultKind;
            this.Exception = exception;
        }
        public ImportResult(ImportResultKind resultKind, IEnumerable<IModuleData> data)
        {
            this.ResultKind = resultKind;
            this.KnittingElementData = data;
        }
        public ImportResult(Exception exception)
        {
            this.ResultKind = ImportResultKind.ExceptionThrown;
            this.Exception = exception;
        }
        public IEnumerable<IModuleData> KnittingElementData { get; }
        public IPatternCollection PatternCollection { get; }
        public IShapeCollection ShapeData { get; }
        public ImportResultKind ResultKind { get; }
        public Exception Exception { get; }
    }
}
