public class AdManager
{
}
