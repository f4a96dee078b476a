public class SimpleSuperSpin : SimpleHypeEffect
{
}
