/*
 * Shows the rocket-card button only when the feature is enabled, and opens the album on click.
 */
using UnityEngine;

public class RocketCardLobbyLogic : MonoBehaviour
{
    public tk2dUIItem RocketCardButton;

    private void Start()
    {
        if (RocketCardButton == null) return;

        RocketCardButton.gameObject.SetActive(RocketCardManager.Instance.IsFeatureEnabled());

        RocketCardButton.OnClick += () => RocketCardManager.Instance.ShowAlbum(null);
    }
}
