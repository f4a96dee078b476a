public class MissionData
{
}
