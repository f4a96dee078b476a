public class SpinMission : Mission
{
}
