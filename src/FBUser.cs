/*
 * Builds a user, with nested friend users, from a key-value dictionary, and searches that user's
 * friends by name. FromData copies string fields, reads the mutual friend count from
 * context.mutual_friends.summary.total_count and the picture URL from picture.data.url, then fills
 * Friends through ParseFriends, which calls FromData again for each entry.
 */
using System;
using System.Collections.Generic;

public class FBUser 
{
	public FBUser()
	{
	}

	public string Id { get; set; }

	public string FirstName { get; set; }

	public string Name { get; set; }

	public string ImageUrl { get; set; }

	public string Gender { get; set; }

	public string AgeRange { get; set; }

	public string Email { get; set; }

	public List<FBUser> Friends { get; set; }

	public int MutualFriends { get; set; }

	/// <summary>
	/// Returns the Friends list itself when search is null or empty; otherwise it returns a new
	/// list of the friends whose name contains search, ignoring case.
	/// </summary>
	public List<FBUser> SearchFriends(string search)
	{
		if (string.IsNullOrEmpty (search))
		{
			return Friends;
		}
			
		List<FBUser> result = Friends.FindAll(f => f != null && !string.IsNullOrEmpty(f.Name) && f.Name.ToLower().Contains(search.ToLower()));
		// Ranks matches by edit distance to search only when there are 2 to 49 of them; 50 or more
		// matches keep their list order.
		if (result.Count > 1 && result.Count < 50)
		{
			result.Sort((s1, s2) => Util.CalcLevenshteinDistance(s1.Name, search) - Util.CalcLevenshteinDistance(s2.Name, search));
		}
		return result;
	}

	public static FBUser FromData(IDictionary<string, object> data)
	{
		FBUser user = new FBUser();

		if (data.ContainsKey("name"))
		{
			user.Name = data["name"] as string;
		}

		if (data.ContainsKey("first_name"))
		{
			user.FirstName = data["first_name"] as string;
		}

		if (data.ContainsKey("id"))
		{
			user.Id = data["id"] as string;
		}

		if (data.ContainsKey("gender"))
		{
			user.Gender = data["gender"] as string;
		}

		if (data.ContainsKey("age_range"))
		{
			user.AgeRange = data["age_range"] as string;
		}

		if (data.ContainsKey("email"))
		{
			user.Email = data["email"] as string;
		}

		// Stays 0 unless every level of the nested path is a dictionary and total_count is
		// present.
		user.MutualFriends = 0;
		if (data.ContainsKey("context"))
		{
			var contextObject = data["context"] as Dictionary<string, object>;
			if (contextObject != null && contextObject.ContainsKey("mutual_friends"))
			{
				var mutualObject = contextObject["mutual_friends"] as Dictionary<string, object>;
				if (mutualObject != null && mutualObject.ContainsKey("summary"))
				{
					var summaryObject = mutualObject["summary"] as Dictionary<string, object>;
					if (summaryObject != null && summaryObject.ContainsKey("total_count"))
					{
						user.MutualFriends = Convert.ToInt32(summaryObject["total_count"]);
					}
				}
			}
		}

		if (data.ContainsKey("picture"))
		{
			var pic = ((Dictionary<string, object>)data["picture"])["data"] as Dictionary<string, object>;
			if (pic != null && pic.ContainsKey("url"))
			{
				user.ImageUrl = pic["url"] as string;
			}
		}

		// Friends is never null here, and app friends come before invitable friends when both keys
		// are present.
		user.Friends = new List<FBUser>();
		if (data.ContainsKey("friends"))
		{
			user.Friends.AddRange(ParseFriends(data ["friends"] as Dictionary<string, object>));
		}

		if (data.ContainsKey("invitable_friends"))
		{
			user.Friends.AddRange(ParseFriends(data ["invitable_friends"] as Dictionary<string, object>));
		}

		return user;
	}

	/// <summary>
	/// Returns an empty list when the wrapper is null or has no data key, and skips null entries
	/// inside data.
	/// </summary>
	public static List<FBUser> ParseFriends(Dictionary<string, object> friendDataObject)
	{
		var result = new List<FBUser>();

		// Check for nulls
		if (friendDataObject == null) 
		{
			return result;
		}
	
		// Check for key
		if (!friendDataObject.ContainsKey("data"))
		{
			return result;
		}
			
		var friendList = friendDataObject ["data"] as List<object>;
		for (int i = 0; i < friendList.Count; i++)
		{
			var friend = (Dictionary<string, object>)friendList [i];
			if (friend != null)
			{
                result.Add(FBUser.FromData(friend));
			}
		}
		return result;
	}
}
