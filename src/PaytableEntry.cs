/*
 * A plain record for one paytable entry, with every property freely settable.
 */
using Engine;

public class PaytableEntry
{
	public string Type { get; set; }
	public string Text { get; set; }
	public string Image { get; set; }
	public Symbol Symbol { get; set; }
	public string Experiment { get; set; }
	public int Variant { get; set; }
}
