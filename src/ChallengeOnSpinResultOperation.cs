public class ChallengeOnSpinResultOperation : MachineViewOperation
{
}
