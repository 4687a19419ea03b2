/*
 * Single-instance dialog listing the role's cookies. Start shows owned entries against all
 * CookieInfo entries, and BuildList lays items on a six-column grid.
 */
using PokeMon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DlgCookies : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// A second instance destroys itself while cs still points at an open one; cs is cleared
		// only through the close button.
		if(cs != null)
		{
			Destroy(gameObject);
			return;
		}
		cs = this;
		btnClose.onClick.Add(new EventDelegate(OnBtnClose));
		labCnt.text = StrInfo.Format("{0}/{1}",
		                             WorldProxy.instance.mainRole.cookieMgr.table.Count,
		                             InfoMgr<CookieInfo>.table.Count);
		StartCoroutine(this.BuildList());
	}

	void OnBtnClose()
	{
		if (cs == this)
		{
			cs = null;
		}
		Destroy(gameObject);
	}

	private IEnumerator BuildList()
	{
		int idx = 0;
		foreach(RoleCookie rc in WorldProxy.instance.mainRole.cookieMgr.table.Values)
		{
			// Entries with id 0 or dt 0 are skipped and take no grid slot.
			if(rc.id == 0 || rc.dt == 0)
			{
				continue;
			}
			GameObject go = DlgCookiesItem.Create(listView.transform, rc.id, rc.dt);
			// Columns are 110 apart from x -275 and rows 120 apart from y 450; e.g. idx 7 is
			// column 1, row 1, at (-165, 330). One row of six is added per frame.
			go.transform.localPosition = new Vector3(-275+110*(idx%6), 450-120*(idx/6));
			idx++;
			if(idx % 6 == 0)
			{
				yield return null;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public UILabel labCnt;
	public UIButton btnClose;
	public UIScrollView listView;
	
	private static DlgCookies cs;
}
