/*
 * A mask over the window, one ReelMask per reel; Payline.RowOnReel takes the true row in each.
 */
using System.Collections.Generic;

namespace Engine
{
    public class MachineMask : List<ReelMask>
    {
    }
}
