public class GooglePaymentConfig : PaymentConfig
{
}
