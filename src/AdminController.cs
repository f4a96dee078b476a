public class AdminController
{
}
