/// <summary>
/// Gift details carried as plain strings: an id, title, message and data.
/// </summary>
public class OpenGraphGift
{
	public string ObjectId { get; set; }
	public string Title { get; set; }
	public string Message { get; set; }
	public string Data { get; set; }
}
