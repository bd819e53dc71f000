// Stand-in for the game's script library: the base class that the script host loads.
using System;

namespace RDR2
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event EventHandler Aborted;

        /// <summary>
        /// What the host does once a frame; the host example and the tests call it in its place.
        /// </summary>
        public void RaiseTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// What the host does when it unloads the script.
        /// </summary>
        public void RaiseAborted()
        {
            Aborted?.Invoke(this, EventArgs.Empty);
        }
    }
}
