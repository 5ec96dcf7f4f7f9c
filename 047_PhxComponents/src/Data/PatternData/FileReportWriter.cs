namespace Phx.Components.Data.PatternData
{
    using System;
    using Phx.Components.Infrastructure;
    using JetBrains.Annotations;

    /// <summary>
    /// FileReport.Writer class
    /// </summary>
    internal static class FileReportWriter
    {
        #region API
        /// <summary>
        /// Adds error to FileLogging with errorTag value
        /// </summary>
        /// <param name="item">name of item ("DataSet", "NumCard" etc...), where is an error.</param>
        /// <param name="tag">errorCode number</param>
        /// <param name="type">ErrorType</param>
        /// <param name="isFatal">set to true if error is fatal</param>
        public static void AddError([NotNull] string item, [NotNull]string tag, FileReport.ErrorType type, bool isFatal = false)
        {
            // Every writer locks the shared logging collection, so loaders on several threads can
            // report into it.
            lock (FileReport.logging)
            {
                FileReport.logging.Add(new FileReport.ErrorItem { Item = item, Tag = tag, TypeOfError = type, IsFatal = isFatal });
            }
        }



        /// <summary>
        /// Adds error to FileLogging with errorTag value
        /// </summary>
        /// <param name="item">name of item ("DataSet", "NumCard" etc...), where is an error.</param>
        /// <param name="tag">errorCode number</param>
        /// <param name="type">ErrorType</param>
        /// <param name="isFatal">set to true if error is fatal</param>
        public static void AddError([NotNull] string item, [NotNull]Enum tag, FileReport.ErrorType type, bool isFatal = false)
        {
            lock (FileReport.logging)
            {
                // The enum tag is stored by its name, the same as the string overloads.
                FileReport.logging.Add(new FileReport.ErrorItem { Item = item, Tag = tag.ToString(), TypeOfError = type, IsFatal = isFatal });
            }
        }



        /// <summary>
        /// Adds error to FileLogging with errorTag value
        /// </summary>
        /// <param name="item">name of item ("DataSet", "NumCard" etc...), where is an error.</param>
        /// <param name="tag">errorCode number</param>
        /// <param name="type">ErrorType</param>
        /// <param name="text">Text explaining error</param>
        /// <param name="isFatal">set to true if error is fatal</param>
        public static void AddError([NotNull] string item, [NotNull]string tag, FileReport.ErrorType type, string text, bool isFatal = false)
        {
            lock (FileReport.logging)
            {
                FileReport.logging.Add(new FileReport.ErrorItem { Item = item, Tag = tag, TypeOfError = type, Text = text, IsFatal = isFatal });
            }
        }



        /// <summary>
        /// Adds error to FileLogging with errorTag value
        /// </summary>
        /// <param name="item">name of item ("DataSet", "NumCard" etc...), where is an error.</param>
        /// <param name="tag">errorCode number</param>
        /// <param name="type">ErrorType</param>
        /// <param name="text">Text explaining error</param>
        /// <param name="isFatal">set to true if error is fatal</param>
        public static void AddError([NotNull] string item, [NotNull]Enum tag, FileReport.ErrorType type, string text, bool isFatal = false)
        {
            lock (FileReport.logging)
            {
                FileReport.logging.Add(new FileReport.ErrorItem { Item = item, Tag = tag.ToString(), TypeOfError = type, Text = text, IsFatal = isFatal });
            }
        }



        /// <summary>
        /// Adds warning to FileLogging with errorTag value
        /// </summary>
        /// <param name="item">name of item ("DataSet", "NumCard" etc...), where is an error.</param>
        /// <param name="tag">errorCode number</param>
        /// <param name="type">ErrorType</param>
        public static void AddWarning([NotNull] string item, [NotNull]string tag, FileReport.WarningType type)
        {
            lock (FileReport.logging)
            {
                FileReport.logging.Add(new FileReport.WarningItem { Item = item, Tag = tag, TypeOfWarning = type });
            }
        }



        /// <summary>
        /// Adds warning to FileLogging with errorTag value
        /// </summary>
        /// <param name="item">name of item ("DataSet", "NumCard" etc...), where is an error.</param>
        /// <param name="tag">errorCode number</param>
        /// <param name="type">ErrorType</param>
        public static void AddWarning([NotNull] string item, [NotNull] Enum tag, FileReport.WarningType type)
        {
            lock (FileReport.logging)
            {
                FileReport.logging.Add(new FileReport.WarningItem { Item = item, Tag = tag.ToString(), TypeOfWarning = type });
            }
        }

        // The XML loaders pass an attribute's XName as the tag; it is stored by its name, as the string overloads store theirs.
        public static void AddError([NotNull] string item, [NotNull] System.Xml.Linq.XName tag, FileReport.ErrorType type, bool isFatal = false) => AddError(item, tag.ToString(), type, isFatal);

        public static void AddError([NotNull] string item, [NotNull] System.Xml.Linq.XName tag, FileReport.ErrorType type, string text, bool isFatal = false) => AddError(item, tag.ToString(), type, text, isFatal);

        public static void AddWarning([NotNull] string item, [NotNull] System.Xml.Linq.XName tag, FileReport.WarningType type) => AddWarning(item, tag.ToString(), type);

        public static string CurrentLoadingWorkingDirForGKS2_3 { get; set; }
        #endregion
    }
}
