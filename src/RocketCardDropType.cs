/// <summary>
/// Fixed set of three drop kinds, each pairing a card count (5, 3 or 1) with a display name. The
/// private constructor keeps these three instances the only ones, so they can be compared by
/// reference.
/// </summary>
public sealed class RocketCardDropType {
    public static readonly RocketCardDropType PACK = new RocketCardDropType(5, "Pack");
    public static readonly RocketCardDropType REGULAR = new RocketCardDropType(3, "Regular");
    public static readonly RocketCardDropType INDIVIDUAL = new RocketCardDropType(1, "Individual");

    private RocketCardDropType(int value, string name) {
        Name = name;
        Value = value;
    }

    /// <summary>
    /// Name of the RocketCardDropType, not its value
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Value of the RocketCardDropType, which corresponds to the number of cards
    /// </summary>
    public int Value { get; private set; }

    public static RocketCardDropType FromInt(int value) {
        if (value == PACK.Value) {
            return PACK;
        }
        if (value == REGULAR.Value) {
            return REGULAR;
        }
        return INDIVIDUAL;
    }

    /// <summary>
    /// A name containing "RocketCard" loses its first ten characters, the length of that prefix, so
    /// "RocketCardPack" maps to PACK. Any unmatched name falls back to INDIVIDUAL, as any unmatched
    /// number does in FromInt.
    /// </summary>
    public static RocketCardDropType FromString(string value) {
        if (value.Contains("RocketCard")) {
            value = value.Substring(10);
        }

        if (value == PACK.Name) {
            return PACK;
        }
        if (value == REGULAR.Name) {
            return REGULAR;
        }
        return INDIVIDUAL;
    }

    public override string ToString() {
        return Name;
    }
}
