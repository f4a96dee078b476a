public class VIPFirstTimeTrigger : Trigger
{
}
