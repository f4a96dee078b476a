/// <summary>
/// A lobby card's tint for one machine, as red, green, blue and alpha values.
/// </summary>
public class LobbyCardColor
{
	public string MachineName { get; set; }
	public float RedPercent { get; set; }
	public float GreenPercent { get; set; }
	public float BluePercent { get; set; }
	public float AlphaPercent { get; set; }
}
