/// <summary>
/// Empty type with only a public parameterless constructor and no state.
/// </summary>
public class PaymentConfig
{
    public PaymentConfig()
    {
    }
}
