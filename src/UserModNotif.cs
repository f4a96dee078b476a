public class UserModNotif : DialogView
{
	public tk2dTextMesh Text;
	public bool CloseOnReload;
}
