using UnityEngine;

public class TournamentPlayerPick : MonoBehaviour
{
}
