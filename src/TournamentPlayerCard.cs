using UnityEngine;

public class TournamentPlayerCard : MonoBehaviour
{
}
