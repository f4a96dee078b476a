/*
 * The spin window's symbols, indexed as window[reel][row].
 */
using System.Collections.Generic;

namespace Engine
{
    public class MachineSymbols : List<List<Symbol>>
    {
    }
}
