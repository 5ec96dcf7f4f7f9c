/*
 * An immutable value–priority pair. Outside this assembly it can only be read, because the
 * constructor is internal; default instances hold default values.
 */
using System;

namespace Phx.Components.UI.Views.GA_Processor {
   [Serializable]
   [System.Runtime.InteropServices.ComVisible(false)]
   public struct PriorityQueueItem<TValue, TPriority> {
      private TValue value;
      public TValue Value {
          get {
              return this.value;
          }
      }
      private TPriority priority;
      public TPriority Priority {
          get {
              return this.priority;
          }
      }

      internal PriorityQueueItem(TValue val, TPriority pri) {
         value = val;
         priority = pri;
      }
   }
}
