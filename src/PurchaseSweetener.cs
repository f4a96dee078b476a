/*
 * A base component whose virtual Init does nothing here, and does not even invoke
 * onCompleteAction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseSweetener : MonoBehaviour
{
	public virtual void Init(Dictionary<string, object> data, Action onCompleteAction, bool showStartupAnimation = false)
	{
	}
}
