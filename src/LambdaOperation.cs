public class LambdaOperation : MachineOperation
{
}
