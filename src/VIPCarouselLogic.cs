using UnityEngine;

public class VIPCarouselLogic : CarouselLogic
{
    public override void Click()
    {
        // The user's current lobby is set to -1 before the LobbyLoader scene is loaded.
        UserManager.Instance.User.CurrentLobby = -1;
        Application.LoadLevel("LobbyLoader");
    }
}
