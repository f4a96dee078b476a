/*
 * Saves and loads a user, each finishing through a callback; the save callback is optional.
 */
using System;

public interface IPersistence
{
	void SaveUser(Engine.User user, Action onComplete = null);
	void LoadUser(Action<Engine.User> onComplete);
}
