// Replacement for the app framework's ApplicationManager: the MonoBehaviour Unity's scene holds. On Start it enters
// the first status (m_Status, a status class name, set by whoever creates it); on quit it raises s_OnApplicationQuit.
using UnityEngine;

public delegate void ApplicationVoidCallback();

public class ApplicationManager : MonoBehaviour
{
    public static ApplicationVoidCallback s_OnApplicationQuit;

    public string m_Status;

    static ApplicationManager()
    {
        Engine.Resetting += () => s_OnApplicationQuit = null;
    }

    void Start()
    {
        ApplicationStatusManager.EnterStatus(m_Status);
    }

    void OnApplicationQuit()
    {
        if (s_OnApplicationQuit != null) s_OnApplicationQuit();
    }
}
