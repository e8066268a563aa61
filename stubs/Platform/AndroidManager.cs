// Stand-in for the phone bridge: a machine without the phone's handlers (no platform exit dialog, no vibrator); level events are logged.
using UnityEngine;

public static class AndroidManager
{
    // This bridge has no platform exit dialog, so the game shows its own prompt.
    public static bool IsSupportExit()
    {
        return false;
    }

    public static void OpenExitGame()
    {
        Debug.Log("[android] no platform exit dialog");
    }

    public static void ShockPhone()
    {
        Debug.Log("[android] vibrate");
    }

    public static void StartLevel(string name)
    {
        Debug.Log("[level] start " + name);
    }

    public static void FailLevel(string name, string s)
    {
        Debug.Log("[level] fail " + name + " " + s);
    }

    public static void FinishLevel(string name, string s)
    {
        Debug.Log("[level] finish " + name + " " + s);
    }

    public static void ApplicationExit()
    {
        Application.Quit();
    }
}
