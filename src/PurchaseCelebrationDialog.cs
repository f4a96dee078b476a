using UnityEngine;

public class PurchaseCelebrationDialog : MonoBehaviour
{
}
