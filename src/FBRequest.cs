/*
 * Holds one incoming app request built from a key-value dictionary: FromData copies the id,
 * message and data strings, passes the from entry to FBUser.FromData, and leaves the property for
 * any absent key null.
 */
using System.Collections.Generic;

public class FBRequest 
{
	public FBRequest()
	{
	}

	public string Id { get; set; }

	public FBUser From { get; set; }

	public string Message { get; set; }

	public string Data { get; set; }

	public static FBRequest FromData(Dictionary<string, object> data)
	{
		FBRequest request = new FBRequest();

		if (data.ContainsKey ("id")) 
		{
			request.Id = data ["id"] as string;
		}

		if (data.ContainsKey ("from")) 
		{
			request.From = FBUser.FromData(data ["from"] as Dictionary<string, object>);
		}

		if (data.ContainsKey ("message")) 
		{
			request.Message = data ["message"] as string;
		}

		if (data.ContainsKey ("data")) 
		{
			request.Data = data ["data"] as string;
		}

		return request;
	}
}
