/*
 * Number-picking lottery dialog. Start builds a grid of maxNum numbered buttons, six per row, and
 * keeps them in items keyed by number. Taps toggle numbers in listNumbers up to selCnt picks, and
 * the random button replaces all picks. The one, ten and custom-count buttons go through Buy,
 * which requires exactly selCnt picks, builds the request and asks for confirmation; only a Yes
 * answer sends LotteryBuy. InitDlg can overwrite maxNum, selCnt and lotteryType from a
 * comma-separated param string.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using PokeMon;
using System;

public class DlgLottery : MonoBehaviour
{
    public UIButton btnBack;
    public UIButton btnOne;
    public UIButton btnTen;
    public UIButton btnMore;
    public UIButton btnRandom;      // 随机生成

    Dictionary<int, DlgLotteryItem> items = new Dictionary<int, DlgLotteryItem>();
    int lotteryType;

    /// <summary>
    /// Defaults are 30 numbers with 5 picks; lotteryType stays 0 unless InitDlg sets it.
    /// </summary>
    int maxNum = 30;
    int selCnt = 5;
    List<int> listNumbers = new List<int>();
    // Use this for initialization
    void Start()
    {
        GameObject itemPrefab = Resources.Load("Dlg/DlgLottery_item") as GameObject;
        for (int i = 1; i <= maxNum; i++)
        {
            GameObject itemGo = GameObject.Instantiate(itemPrefab, transform) as GameObject;
            itemGo.transform.localScale = Vector3.one;
            // The column is (i-1)%6 and the row is (i-1)/6, so number 8 lands in column 1, row 1,
            // at (-150, 200). Thirty numbers fill five rows.
            itemGo.transform.localPosition = new Vector3(-250 + ((i - 1) % 6) * 100, 300 - ((i - 1) / 6) * 100);
            DlgLotteryItem item = itemGo.GetComponent<DlgLotteryItem>();
            item.SetLotteryNum(i, new DelegateIntParam(this.OnTapNum));
            items.Add(i, item);
        }
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnOne.onClick.Add(new EventDelegate(OnBtnOne));
        btnTen.onClick.Add(new EventDelegate(OnBtnTen));
        btnMore.onClick.Add(new EventDelegate(OnBtnMore));
        btnRandom.onClick.Add(new EventDelegate(OnBtnRand));
    }

    void OnTapNum(int num)
    {
        // Tapping a picked number always unpicks it. A new number is taken only while fewer than
        // selCnt are picked; further taps are ignored.
        if (listNumbers.Contains(num))
        {
            // 已存在 需要取消
            listNumbers.Remove(num);
            items[num].SetSelState(false);
        }
        else if (listNumbers.Count < selCnt)
        {
            listNumbers.Add(num);
            items[num].SetSelState(true);
        }
        else
        {
            // 已满
        }
    }

    void OnBtnBack()
    {
        Destroy(this.gameObject);
    }

    void OnBtnOne()
    {
        Buy(1);
    }

    void OnBtnTen()
    {
        Buy(10);
    }

    void OnBtnMore()
    {
        // Picks are checked before the input box opens, so no count is asked for an incomplete
        // pick.
        if (listNumbers.Count != selCnt)
        {
            DlgMsg.Show(StrInfo.Format("请先选好{0}个数字", selCnt), 3f, null);
            return;
        }
        DlgInput.Show("请输入要买的注数", this.OnInputBack, null);
    }

    void OnInputBack(object param, string inputVal)
    {
        if (!string.IsNullOrEmpty(inputVal))
        {
            int cnt = 0;
            if (int.TryParse(inputVal, out cnt))
            {
                // Accepted counts are 1 to 99999. Non-numeric or out-of-range input shows an
                // error, while empty input does nothing.
                if (cnt > 0 && cnt <= 99999)
                {
                    Buy(cnt);
                    return;
                }
            }
            DlgMsg.Show("不合适的数字", 3f, null);
        }
    }

    /// <summary>
    /// 随机生成一个号码
    /// </summary>
    void OnBtnRand()
    {
        // Clears the highlights of the old picks before listNumbers is rebuilt.
        for (int i = 0; i < listNumbers.Count; i++)
        {
            items[listNumbers[i]].SetSelState(false);
        }
        listNumbers.Clear();
        for (int i = 1; i <= items.Count; i++)
        {
            // Each number from 1 to items.Count is inserted at a random index of the growing list,
            // which shuffles the order; the loop below then keeps only the first selCnt.
            listNumbers.Insert(MyRandom.Rand(0, listNumbers.Count), i);
        }
        while (listNumbers.Count > selCnt)
        {
            listNumbers.RemoveAt(selCnt);
        }
        for (int i = 0; i < listNumbers.Count; i++)
        {
            items[listNumbers[i]].SetSelState(true);
        }
    }

    /// <summary>
    /// 开始进行购买处理
    /// </summary>
    /// <param name="cnt"></param>
    void Buy(int cnt)
    {
        if (listNumbers.Count != selCnt)
        {
            DlgMsg.Show(StrInfo.Format("请先选好{0}个数字", selCnt), 3f, null);
            return;
        }
        // Sorting makes the code string ascending regardless of tap order: picks 17, 3, 25, 8, 11
        // become "3,8,11,17,25".
        listNumbers.Sort();
        string codeList = string.Empty;
        for (int i = 0; i < listNumbers.Count; i++)
        {
            codeList += string.Format("{0},", listNumbers[i]);
        }
        // Strips the trailing comma left by the loop above.
        codeList = codeList.Substring(0, codeList.Length - 1);
        JsonData json = new JsonData();
        json["code"] = codeList;
        json["cnt"] = cnt;
        json["ltp"] = lotteryType;
        json["MaxNum"] = maxNum;
        json["SelCnt"] = selCnt;
        // The request goes to the confirm dialog as its param and is read back in OnConfirmBuy.
        DlgConfirm.Show(StrInfo.Format("确定购买{0}注彩票？\n彩票号码是：{1}", cnt, codeList), this.OnConfirmBuy, json);
    }

    void OnConfirmBuy(object param, int resp)
    {
        if (resp == (int)EnumConfirmResponse.Yes)
        {
            JsonData json = param as JsonData;
            WorldProxy.instance.SendDataToServer("LotteryBuy", json);
        }
    }
    // Update is called once per frame
    void Update()
    {
    }

    void InitDlg(JsonData json)
    {
        if (json.Keys.Contains("param"))
        {
            // Empty fields are dropped before indexing, so "40,6" sets maxNum to 40 and selCnt to
            // 6 and leaves lotteryType as it was. Convert.ToInt32 throws on a non-numeric field.
            string[] fields = ((string)json["param"]).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length > 0)
            {
                maxNum = Convert.ToInt32(fields[0]);
            }
            if (fields.Length > 1)
            {
                selCnt = Convert.ToInt32(fields[1]);
            }
            if (fields.Length > 2)
            {
                lotteryType = Convert.ToInt32(fields[2]);
            }
        }
    }

    /// <summary>
    /// 显示彩票对话框
    /// </summary>
    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgLottery");
    }
}
