public class BreakChainsMission : Mission
{
}
