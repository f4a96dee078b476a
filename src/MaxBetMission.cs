public class MaxBetMission : Mission
{
}
