/*
 * No-op IPersistence: saving only logs and then runs the callback, and loading hands back a new
 * default User synchronously.
 */
using System;
using Engine;

public class PlaceholderPersistence : IPersistence
{
	public PlaceholderPersistence()
	{
	}
	
	// User management methods
	public void SaveUser(Engine.User user, Action onComplete)
	{
        UnityEngine.Debug.Log("Placeholder SaveUser called!");
        if (onComplete != null)
			onComplete();
	}
    public void LoadUser(Action<Engine.User> onComplete)
    {
        Engine.User user = new Engine.User();
        UnityEngine.Debug.Log("Placeholder LoadUser called!");
        // The callback runs before the completion log, so that log comes after anything the
        // callback does.
        onComplete(user);
        UnityEngine.Debug.Log("Placeholder LoadUser completed!");
    }
}
