/// <summary>
/// Holds the Amplitude key and its sandbox key; it derives from no base class.
/// </summary>
public class AmplitudeConfig
{
    public string Key { get; private set; }
    public string SandboxKey { get; private set; }

    public AmplitudeConfig(string key, string sandboxKey)
    {
        Key = key;
        SandboxKey = sandboxKey;
    }
}
