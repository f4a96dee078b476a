public class FreeMaxBetMission : Mission
{
}
