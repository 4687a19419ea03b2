/*
 * Base for every table row: an id that is the InfoMgr key unless GetKey is overridden, and name
 * and description lists indexed by language.
 */
using System;
using System.Collections.Generic;

namespace PokeMon
{
    public class StaticInfo
    {
        public int id;
        public List<string> name = new List<string>();
        public List<string> desc = new List<string>();

        public virtual int GetKey()
        {
            return this.id;
        }

        public virtual void Init()
        {
            if (this.name.Count > 0)
            {
                this.name[0] = this.name[0].Trim();
            }
        }

        /// <summary>
        /// An index past the list gives an empty string, and an empty entry falls back to index 0;
        /// e.g. names [a, ''] with index 1 give a.
        /// </summary>
        public string GetName(int langIdx)
        {
            if (langIdx >= this.name.Count)
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(this.name[langIdx]))
            {
                return this.name[0];
            }
            return this.name[langIdx];
        }

        public string GetName()
        {
            // Uses the global StrInfo.language index.
            return this.GetName(StrInfo.language);
        }

        public string GetDesc(int langIdx)
        {
            if (langIdx >= this.desc.Count)
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(this.desc[langIdx]))
            {
                return this.desc[0];
            }
            return this.desc[langIdx];
        }

        public string GetDesc()
        {
            return this.GetDesc(StrInfo.language);
        }
    }
}
