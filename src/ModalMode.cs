/// <summary>
/// The kinds of modal state; Off is the enum's default value.
/// </summary>
public enum ModalMode
{
	Off,
	Blocked,
	Dialog,
	UI,
	Machine
}
