using UnityEngine;

/// <summary>
/// Full-screen black cover for scene changes. BeginDark fades it in and keeps it for the given
/// seconds, after which it fades out by itself and closes; a long time such as 999 keeps it until
/// BeginLight. Only one cover exists at a time; a second BeginDark restarts its time.
/// </summary>
public class DlgDarking : MonoBehaviour
{
    public static DlgDarking cs = null;

    public UISprite sprBlack;

    /// <summary>
    /// Seconds for a full fade in or out.
    /// </summary>
    const float fadeTime = 0.3f;

    float darkTime = 0;
    bool bClosing = false;

    void Awake()
    {
        cs = this;
    }

    void Start()
    {
        sprBlack.transform.localScale = DlgUtil.bgScale;
    }

    void OnDestroy()
    {
        if (cs == this)
        {
            cs = null;
        }
    }

    void Update()
    {
        if (darkTime > 0)
        {
            darkTime -= Time.deltaTime;
            sprBlack.alpha = Mathf.Min(1f, sprBlack.alpha + Time.deltaTime / fadeTime);
        }
        else
        {
            sprBlack.alpha = Mathf.Max(0f, sprBlack.alpha - Time.deltaTime / fadeTime);
            if (sprBlack.alpha <= 0f)
            {
                // Destroy takes effect at the end of the frame; a BeginDark later in this frame
                // makes a new cover instead of reviving this one.
                bClosing = true;
                Destroy(gameObject);
            }
        }
    }

    public static void BeginDark(float seconds)
    {
        if (cs == null || cs.bClosing)
        {
            GameObject go = DlgUtil.ShowDlg("Dlg/DlgDarking", false);
            go.GetComponent<DlgDarking>().sprBlack.alpha = 0f;
        }
        cs.darkTime = seconds;
    }

    /// <summary>
    /// Starts the fade out at once; nothing happens when no cover is shown.
    /// </summary>
    public static void BeginLight()
    {
        if (cs != null)
        {
            cs.darkTime = 0;
        }
    }
}
