using UnityEngine;

public class PurchaseMessageDialog : MonoBehaviour
{
}
