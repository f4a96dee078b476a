public class EmailRequestManager
{
}
