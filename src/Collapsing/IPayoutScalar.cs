using System.Collections.Generic;
using Engine;

namespace Collapsing
{
	// What a collapse pays (credits in bets), given the symbols it matched, those matched before it in the play and the collapses before it.
	public interface IPayoutScalar
	{
		List<Resource> GetPayouts(List<string> matched, int matchedBefore, int collapsesBefore);
	}
}
