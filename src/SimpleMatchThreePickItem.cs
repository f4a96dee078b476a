public class SimpleMatchThreePickItem : tk2dUIItem
{
}
