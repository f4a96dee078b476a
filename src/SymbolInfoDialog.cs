/*
 * Dialog that fills in a symbol's sprite, name and payout lines, skipping any field that is
 * unassigned.
 */
using System.Linq;
using Engine;

// A symbol's art and what it pays: one line per count, the most first.
public class SymbolInfoDialog : DialogView
{
	public tk2dSprite SymbolImage;
	public tk2dTextMesh SymbolName;
	public tk2dTextMesh PayoutText;

	public void Init(Symbol symbol, tk2dSpriteCollectionData artset, SlotConfig config)
	{
		if (SymbolImage != null)
		{
			// Uses the symbol's name as the sprite name when the symbol has no ArtAsset.
			SymbolImage.SetSprite(artset, string.IsNullOrEmpty(symbol.ArtAsset) ? symbol.Name : symbol.ArtAsset);
		}
		if (SymbolName != null)
		{
			SymbolName.text = symbol.Name;
			SymbolName.Commit();
		}
		if (PayoutText != null)
		{
			// Payouts are matched by symbol name; non-credit rewards show the amount followed by
			// the reward type, and a symbol with no payouts leaves the text empty.
			PayoutText.text = string.Join("\n", config.Payouts
				.Where(p => p.Symbol != null && p.Symbol.Name == symbol.Name)
				.OrderByDescending(p => p.Count)
				.Select(p => p.Count + " - " + (p.IsCredits ? Util.CreditFormat(p.Amount) : p.Amount + " " + p.RewardType)));
			PayoutText.Commit();
		}
	}
}
