using UnityEngine;

public class TournamentMoreInfoWindow : MonoBehaviour
{
}
