public class BugsnagConfig
{
}
