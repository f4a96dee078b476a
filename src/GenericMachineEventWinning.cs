using Engine;

public class GenericMachineEventWinning : Winning
{
}
