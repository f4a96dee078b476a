/*
 * Holds the list of open graph gifts, which starts empty.
 */
using System.Collections.Generic;

public class FacebookGiftConfig
{
	public List<OpenGraphGift> Gifts { get; set; } = new List<OpenGraphGift>();
}
