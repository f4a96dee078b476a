/*
 * Records which cell of a larger super symbol one SimpleSymbol shows. Size, X and Y are copied
 * from the buff, while XOffset and YOffset give the cell within the Size-by-Size grid.
 * SimpleSymbol uses Size and the offsets to clip and position the shared art.
 */
using Engine;

public class SuperSymbolComponent : SimpleSymbolComponent
{
    public SuperSymbolComponent(SuperSymbolVisualBuff buff, int xOffset, int yOffset)
    {
        Size = buff.Size;
        X = buff.X;
        Y = buff.Y;
        XOffset = xOffset;
        YOffset = yOffset;
    }

    public int Size { get; protected set; }
    public int X { get; protected set; }
    public int Y { get; protected set; }
    public int XOffset { get; protected set; }
    public int YOffset { get; protected set; }
}
