using System.Collections.Generic;

namespace Engine
{
    // What the features of a machine and of its secondary machines share, by name, while the player stays;
    // cleared when play returns to the primary machine.
    public class CrossFeatureStateContainer : Dictionary<string, object>
    {
        /// <summary>
        /// Drops every entry; the container itself stays for reuse.
        /// </summary>
        public void Reset()
        {
            Clear();
        }
    }
}
