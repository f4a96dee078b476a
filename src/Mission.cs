public class Mission
{
}
