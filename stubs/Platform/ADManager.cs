// Stand-in for the ad SDK bridge: answers through EventManager on later frames, notes which ads are shown, logs analytics.
using System.Collections.Generic;
using FairyGUI;
using SuperFramework;
using UnityEngine;

public class ADManager
{
    // How long a video "plays" before it reports success.
    public const float VIDEO_SECONDS = 1f;

    static ADManager instance;
    public static ADManager Instance { get { return instance ?? (instance = new ADManager()); } }

    readonly HashSet<string> open = new HashSet<string>();
    // Banners, interstitials and native ads on screen, and videos while they play.
    public IReadOnlyCollection<string> openAds { get { return open; } }

    // Video slots end in "_mfzs", except "skin".
    public static bool IsVideo(string name)
    {
        return name.EndsWith("_mfzs") || name == "skin";
    }

    public void IsAdReady(string name)
    {
        Timers.inst.CallLater(p => EventManager.GetInstance.DispatchEvent(name + "_ready_success"), null);
    }

    public void OpenAd(string name)
    {
        if (!open.Add(name))
        {
            return;
        }
        Debug.Log("[ad] open " + name);
        if (IsVideo(name))
        {
            Timers.inst.Add(VIDEO_SECONDS, 1, p =>
            {
                open.Remove(name);
                Debug.Log("[ad] video played " + name);
                EventManager.GetInstance.DispatchEvent(name + "_video_success");
            }, null);
        }
    }

    public void CloseAd(string name)
    {
        if (open.Remove(name))
        {
            Debug.Log("[ad] close " + name);
        }
    }

    public void NativeADAdapter(string name, int width, int height, int x, int y, int rootWidth, int rootHeight)
    {
        open.Add(name);
        Debug.Log($"[ad] native {name} {width}x{height} at {x},{y} in {rootWidth}x{rootHeight}");
    }

    public void TJCustomEvent(string eventId)
    {
        Debug.Log("[tj] " + eventId);
    }

    public void TJCustomEvent(string eventId, string label)
    {
        Debug.Log("[tj] " + eventId + " " + label);
    }
}
