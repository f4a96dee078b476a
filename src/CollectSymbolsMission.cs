public class CollectSymbolsMission : Mission
{
}
