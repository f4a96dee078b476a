public class StageData
{
}
