/*
 * Holds user options as static fields and stores them in Unity PlayerPrefs as integer flags, 1 for
 * on and 0 for off. Load reads them back, and Save writes them and flushes the store.
 */
using UnityEngine;

public class GameSetting
{
    public static float petAniFps = 50;
    /// <summary>
    /// 0.02 is 1/50, the frame time that matches petAniFps. The two are separate fields, so
    /// changing one leaves the other as it is.
    /// </summary>
    public static float petAniFrameSecond = 0.02f;
    public static bool snd = true;
    public static bool music = true;
    public static bool clickMove = true;
    public static bool keyMove = true;
    public static bool showOthers = false;
    public static bool enableDual = true;

    public static void Load()
    {
        // A missing key yields the default 1, so an option that was never saved loads as on. Any
        // stored value other than 1 loads as off.
        snd = (1 == PlayerPrefs.GetInt("snd", 1));
        music = (1 == PlayerPrefs.GetInt("music", 1));
        clickMove = (1 == PlayerPrefs.GetInt("clickmove", 1));
        keyMove = (1 == PlayerPrefs.GetInt("keymove", 1));
        showOthers = (1 == PlayerPrefs.GetInt("showothers", 1));
        enableDual = (1 == PlayerPrefs.GetInt("dual", 1));
    }

    public static void Save()
    {
        PlayerPrefs.SetInt("snd", snd ? 1 : 0);
        PlayerPrefs.SetInt("music", music ? 1 : 0);
        PlayerPrefs.SetInt("clickmove", clickMove ? 1 : 0);
        PlayerPrefs.SetInt("keymove", keyMove ? 1 : 0);
        PlayerPrefs.SetInt("showothers", showOthers ? 1 : 0);
        PlayerPrefs.SetInt("dual", enableDual ? 1 : 0);
        // Flushes the preference store to disk at once instead of waiting for the application to
        // quit.
        PlayerPrefs.Save();
    }
}
