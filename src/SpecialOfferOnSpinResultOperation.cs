public class SpecialOfferOnSpinResultOperation : MachineViewOperation
{
}
