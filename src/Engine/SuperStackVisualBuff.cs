namespace Engine
{
    // The symbol that a reel's SuperStack symbols show.
    public class SuperStackVisualBuff : Buff
    {
        public int ReelIndex { get; set; }
        public Symbol StackedSymbol { get; set; }
    }
}
