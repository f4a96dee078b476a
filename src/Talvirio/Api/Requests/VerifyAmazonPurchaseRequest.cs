using System;
using System.Collections.Generic;

namespace Talvirio.Api.Requests
{
	// The server answers a verified purchase with an empty 2xx and refuses any other with an ErrorResponse.
	public class VerifyAmazonPurchaseRequest : ITalvirioRequest
	{
		public static readonly Dictionary<int, Type> Responses = new Dictionary<int, Type>();

		public string ProductId { get; set; }
		public string UserId { get; set; }
		public string ReceiptId { get; set; }
		public decimal Price { get; set; }
		public string MarqueePlayerId { get; set; }
	}
}
