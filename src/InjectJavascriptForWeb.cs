public class InjectJavascriptForWeb : IInitStep
{
}
