using UnityEngine;

public class LeadersPlayerCard : MonoBehaviour
{
}
