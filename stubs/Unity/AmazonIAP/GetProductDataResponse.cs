// Stand-in for Amazon IAP: the answer to a product data request.
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
	public class GetProductDataResponse
	{
		public string Status { get; set; }

		public Dictionary<string, ProductData> ProductDataMap { get; set; }
	}
}
