public class VIPEducationDialog : DialogView
{
}
