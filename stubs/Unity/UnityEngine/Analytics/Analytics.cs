// Stand-in for UnityEngine.Analytics: the namespace that PreLobbyLogic and PersistedLogicManager import; they call nothing in it.
namespace UnityEngine.Analytics
{
	public static class Analytics
	{
	}
}
