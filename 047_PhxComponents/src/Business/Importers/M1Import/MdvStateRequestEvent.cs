using System;

namespace Phx.Components.Business.Importers.M1Import
{
    /// <summary>
    /// Ein Event zum Übergeben der MDV Status an die aufrufende Anwendung (z.B. PhxTeach)
    /// </summary>
    public sealed class MdvStateRequestEvent : EventArgs
    { 
        /// <summary>
        /// The array is stored as passed, so later changes by the caller show through AllStates.
        /// </summary>
        public MdvStateRequestEvent(string[] allStates)
        {
            AllStates = allStates;
        }

        /// <summary>
        /// Liste aller in der MDV gefundenen Status
        /// </summary>
        public string[] AllStates {get;private set;}

        /// <summary>
        /// Der in der aufrufenden Anwendung ausgewählte Status
        /// </summary>
        public string SelectedState { get; set; }
    }
}
