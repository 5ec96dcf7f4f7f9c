namespace Phx.Components.Business {
    using Phx.Components.Data;
    using System.Collections.Generic;

    /// <summary>Hold the jacquard info that is needed for update hits</summary>
    public class JacquardColorUpdateInfo {
        /// <summary>Inicialize me when calling the datamethod UpdateHitsForJacquard</summary>
        public JacquardColorUpdateInfo() {
            // All four lists are created here and the properties are get-only, so callers fill
            // them in place and never see null; JacquardKey keeps its default until set.
            AddedColors = new List<Key16>();
            RemovedColors = new List<Key16>();
            KeptColors = new List<Key16>();
            DrawingColors = new List<Key16>();
        }
        /// <summary>Inicialize me when calling a business method for exchanging colors</summary>
        /// <param name="jacKey">Key of the relatet jacquard</param>
        public JacquardColorUpdateInfo(Key16 jacKey) {
            // Same lists as the parameterless constructor, so either way of building the object
            // leaves all four empty but non-null.
            AddedColors = new List<Key16>();
            RemovedColors = new List<Key16>();
            KeptColors = new List<Key16>();
            DrawingColors = new List<Key16>();
            // Set last, after the lists; the key is still settable later.
            JacquardKey = jacKey;
        }
        /// <summary>Key of the relatet jacquard</summary>
        public Key16 JacquardKey { get; set; }
        /// <summary>List of colors that should be added</summary>
        public List<Key16> AddedColors { get; }
        /// <summary>List of colors that should be removed (they must not ba a tecs color)</summary>
        public List<Key16> RemovedColors { get; }
        /// <summary>List of colors that should not be changed</summary>
        public List<Key16> KeptColors { get; }
        /// <summary>List of colors for which the drawing hits should be created</summary>
        public List<Key16> DrawingColors { get; }
    }
}
