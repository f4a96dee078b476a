/*
 * One reel's rows as flags; in a payline, true on its row.
 */
using System.Collections.Generic;

namespace Engine
{
    public class ReelMask : List<bool>
    {
    }
}
