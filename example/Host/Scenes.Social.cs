// The social part of the start: the lobby's Facebook object (connect, gift and inbox buttons, gift badge), the Facebook
// login prompt (its login and close buttons) and gift dialog with their friend and gift cells, and in the persisted elements the admin page's
// controller with its button (its pages draw with OnGUI once a click opens them; the boot part adds the bundle tracker its misc page reads).
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static partial void RegisterSocial()
	{
		Resource("DialogPrefabs/FacebookLoginPrompt", go =>
		{
			go.GetComponent<FBLoginPrompt>().LoginButton = Button(go, "LoginButton");
			Child(go, "LoginCloseButton", typeof(tk2dUIItem), typeof(SocialButton));
		}, typeof(FBLoginPrompt));
		Resource("DialogPrefabs/FacebookGiftDialog", GiftDialog, typeof(FBGiftDialog));
		// Removing before adding leaves exactly one handler, however often this runs. Removing a
		// handler that isn't attached does nothing.
		SceneManager.sceneLoaded -= AddSocial;
		SceneManager.sceneLoaded += AddSocial;
	}

	static void AddSocial(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
	{
		if (Lobbies.Contains(scene.name))
		{
			GameObject facebook = Root("FacebookLobby", typeof(FacebookLobbyLogic));
			FillAll(facebook);
			// Taken out of s_Roots so that Upgrade's reference scan and the machine builders' root
			// lookups skip it.
			s_Roots.Remove(facebook);
			facebook.SetActive(true);
		}
		// The admin controller is added only in the PersistedElements scene, and only when a
		// manager is found.
		PersistedLogicManager manager = scene.name == "PersistedElements" ? Object.FindObjectOfType<PersistedLogicManager>() : null;
		if (manager != null)
		{
			Child(manager.gameObject, "Admin", typeof(tk2dUIItem), typeof(AdminController)).GetComponent<AdminController>().UI = manager.UI;
			// The UI's own text dialog waits hidden, as the game shows its dialogs from prefabs.
			manager.UI.GenericTextDialog.gameObject.SetActive(false);
		}
	}

	// The gift dialog: the friends page (a cell per friend, the send-to-checked button) and the inbox (a cell per gift),
	// each cell with the button that the editor's prefab wires to it, and the dialog's close button.
	static void GiftDialog(GameObject go)
	{
		FBGiftDialog dialog = go.GetComponent<FBGiftDialog>();
		dialog.Mfs = Part<MFSDialog>(go, "Mfs");
		dialog.Mfs.CellPrefab = Prefab("FriendCell", cell =>
		{
			FBFriendCell c = cell.GetComponent<FBFriendCell>();
			c.Image = Picture(cell);
			c.Name = Text(cell, "Name");
			c.ButtonText = Text(Child(cell, "SendGift", typeof(tk2dUIItem), typeof(SocialButton)), "ButtonText");
			c.Checkbox = Child(cell, "Checkbox", typeof(tk2dUIToggleButton), typeof(SocialButton)).GetComponent<tk2dUIToggleButton>();
		}, typeof(FBFriendCell)).GetComponent<FBFriendCell>();
		dialog.Inbox = Part<FBGiftInbox>(go, "Inbox");
		dialog.Inbox.CellPrefab = Prefab("GiftCell", cell =>
		{
			FBGiftCell c = cell.GetComponent<FBGiftCell>();
			c.Image = Picture(cell);
			c.Name = Text(cell, "Name");
			c.Reward = Text(cell, "Reward");
			Child(cell, "Accept", typeof(tk2dUIItem), typeof(SocialButton));
		}, typeof(FBGiftCell)).GetComponent<FBGiftCell>();
		Child(go, "GiftCloseButton", typeof(tk2dUIItem), typeof(SocialButton));
	}

	// A profile picture: a sprite whose quad (four corners) takes the downloaded texture.
	static tk2dSprite Picture(GameObject cell)
	{
		tk2dSprite image = Part<tk2dSprite>(cell, "Image");
		// A new mesh for each picture, so writing its vertices and UVs leaves other sprites
		// untouched.
		image.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[4], uv = new Vector2[4] };
		return image;
	}
}

// A button of the gift dialog, wired as the prefab's tk2d send-message does: on a friend cell it sends the gift (its
// checkbox only toggles), else it closes the dialog. A cell's buttons are named after the friend or gift that it shows
// ("SendGift_<id>", "Check_<id>", "Accept_<request id>"), so that `click` finds them.
public class SocialButton : MonoBehaviour
{
	void Start()
	{
		FBFriendCell friend = GetComponentInParent<FBFriendCell>();
		// Toggle buttons get no click handler. Their checkbox only toggles.
		if (GetComponent<tk2dUIToggleButton>() != null)
		{
			return;
		}
		if (friend != null)
		{
			GetComponent<tk2dUIItem>().OnClick += friend.SendGift;
		}
		else if (GetComponentInParent<FBGiftCell>() == null)
		{
			// A button outside both kinds of cell closes the nearest DialogView. A gift cell's
			// Accept button gets no handler here.
			GetComponent<tk2dUIItem>().OnClick += GetComponentInParent<DialogView>().Close;
		}
	}

	void LateUpdate()
	{
		FBFriendCell friend = GetComponentInParent<FBFriendCell>();
		FBGiftCell gift = GetComponentInParent<FBGiftCell>();
		// Renamed every frame because the cell's user or request may be set after Start. A friend
		// cell without a user keeps its current name.
		if (friend != null && friend.User != null)
		{
			name = (GetComponent<tk2dUIToggleButton>() != null ? "Check_" : "SendGift_") + friend.User.Id;
		}
		else if (gift != null)
		{
			// A gift without a request takes a fixed suffix instead of an id.
			name = "Accept_" + (gift.Request != null ? gift.Request.Id : "Rocket");
		}
	}
}
