public class SimpleSuperAnticipation : SimpleHypeEffect
{
}
