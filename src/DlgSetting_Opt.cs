/*
 * Exposes title, option and description labels and left and right buttons for the inspector;
 * Start, Update and SetOpt have empty bodies.
 */
using UnityEngine;

public class DlgSetting_Opt : MonoBehaviour
{
    public UILabel labTitle;
    public UILabel labOpt;
    public UIButton btnLeft;
    public UIButton btnRight;
    public UILabel labDesc;

    void Start()
    {
    }

    void Update()
    {

    }

    public void SetOpt(int optId)
    {

    }
}
