public class ChainsDisplayMechanic : DisplayMechanic
{
}
