/*
 * A component whose only state is the public Open flag.
 */
using UnityEngine;

public class TournamentMoreInfoWindow : MonoBehaviour
{
	public bool Open;
}
