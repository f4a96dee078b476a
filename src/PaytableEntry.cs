public class PaytableEntry
{
}
