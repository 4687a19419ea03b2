/*
 * One numbered lottery button. SetLotteryNum stores its number and callback and writes the label
 * with the [f00000] NGUI color prefix. Taps pass the number back, and the owner toggles the
 * selection mark through SetSelState.
 */
using UnityEngine;

public class DlgLotteryItem : MonoBehaviour
{
    public UILabel labNum;
    public GameObject goSel;

    int myNum;

    PokeMon.DelegateIntParam myCallback;
    // Use this for initialization
    void Start()
    {
        // The mark starts hidden, and only SetSelState shows it afterwards.
        goSel.gameObject.SetActive(false);
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
    }

    void OnTap()
    {
        myCallback(myNum);
    }

    public void SetLotteryNum(int num, PokeMon.DelegateIntParam callback)
    {
        myCallback = callback;
        myNum = num;
        labNum.text = "[f00000]" + num.ToString();
    }

    public void SetSelState(bool bSel)
    {
        goSel.SetActive(bSel);
    }
}
