using UnityEngine;

public class TournamentDetailsCard : MonoBehaviour
{
}
