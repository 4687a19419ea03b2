/*
 * Battle participant owner read from JSON: the base entity data, the owner type from "tp", and a
 * RoleLihuiData when the "lihui" key is present.
 */
using System;
using LitJson;
using UnityEngine;

namespace PokeMon
{
    public class FighterOwner : Entity
    {
        public FighterType fighterType;

        public ItemMgr itemMgr = new ItemMgr();
        public RoleLihuiData lihui;

        public FighterOwner()
        {

        }

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            fighterType = (FighterType)((int)jData["tp"]);
            // Without that key, lihui is left untouched, so it stays null on a new owner.
            if (jData.Keys.Contains("lihui"))
            {
                lihui = new RoleLihuiData();
                lihui.FromJsonData(jData["lihui"]);
            }
        }
    }
}
