/*
 * A lazily created singleton that keeps the config from the latest ParsePurchaseSweetener call and
 * hands it to each sweetener's Init. Before any config is given, or after a null one, it passes an
 * empty dictionary.
 */
using System;
using System.Collections.Generic;

public class PurchaseSweetenerManager
{
	private static PurchaseSweetenerManager instance;

	public static PurchaseSweetenerManager Instance
	{
		get { return instance ?? (instance = new PurchaseSweetenerManager()); }
	}

	private Dictionary<string, object> m_config;

	public void ParsePurchaseSweetener(Dictionary<string, object> config)
	{
		m_config = config;
	}

	public void SetupPurchaseSweetener(PurchaseSweetener sweetener, Action onComplete, bool showStartupAnimation = false)
	{
		sweetener.Init(m_config ?? new Dictionary<string, object>(), onComplete, showStartupAnimation);
	}
}
