using System;

namespace RallyTripmeter.Models
{
    /// <summary>
    /// Start is true when a hold begins and false when it ends; Increment tells up from down.
    /// </summary>
    public class IncrementOdometerArgs : EventArgs
    {
        public bool Start { get; set; }

        public bool Increment { get; set; }
    }
}
