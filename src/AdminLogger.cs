public class AdminLogger
{
}
