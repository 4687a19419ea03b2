/*
 * Keeps the owner's per-species pet history: one record per species met, each holding sub-entries
 * for the forms caught. A species counts as met when it has a record, as got when that record has
 * at least one sub-entry, and as shiny-got when any sub-entry has shiny above 0. The count
 * properties cover all records, while the region methods walk a region's handbook and test each
 * listed species against table. MeetPet creates empty records, and UpdatePetHistory adds or amends
 * sub-entries and writes a record only when something changed.
 */
using LitJson;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PokeMon
{
    public class PetHistoryMgr : RoleObjDataMgr<Pet_History>
    {
        public int CountMeet
        {
            get
            {
                // Every record counts, including those made by MeetPet with no sub-entries.
                return this.table.Count;
            }
        }

        public int CountGet
        {
            get
            {
                int count = 0;
                foreach (Pet_History history in this.table.Values)
                {
                    if (history.listData.Count > 0)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public int CountGetShiny
        {
            get
            {
                int count = 0;
                foreach (Pet_History history in this.table.Values)
                {
                    foreach (PetHistorySub sub in history.listData)
                    {
                        if (sub.shiny > 0)
                        {
                            count++;
                            // The break makes each species count once, however many shiny forms it
                            // has.
                            break;
                        }
                    }
                }
                return count;
            }
        }

        public int CountMeetInRegion(RegionInfo region)
        {
            int count = 0;
            // Only species listed in region.handbook are tested; records for species outside it
            // are ignored.
            foreach (PetInfo info in region.handbook)
            {
                if (this.table.ContainsKey(info.id))
                {
                    count++;
                }
            }
            return count;
        }

        public int CountGetInRegion(RegionInfo region)
        {
            int count = 0;
            foreach (PetInfo info in region.handbook)
            {
                if (this.table.ContainsKey(info.id) && (this.table[info.id].listData.Count > 0))
                {
                    count++;
                }
            }
            return count;
        }

        public int CountGetShinyInRegion(RegionInfo region)
        {
            int count = 0;
            foreach (PetInfo info in region.handbook)
            {
                if (this.table.ContainsKey(info.id))
                {
                    foreach (PetHistorySub sub in this.table[info.id].listData)
                    {
                        if (sub.shiny > 0)
                        {
                            count++;
                            break;
                        }
                    }
                }
            }
            return count;
        }

        public int CountGetInRegionByAttr(RegionInfo region, int attrId)
        {
            int count = 0;
            foreach (PetInfo info in region.handbook)
            {
                // A species matches when either of its two attr_i slots equals attrId; a species
                // with attrId in both slots still counts once.
                if (((info.attr_i[0] == attrId) || (info.attr_i[1] == attrId)) && (this.table.ContainsKey(info.id) && (this.table[info.id].listData.Count > 0)))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Unlike CountGetInRegionByAttr, this needs only a record, but a shiny sub-entry means the
        /// record has sub-entries, so the result counts species got in shiny form.
        /// </summary>
        public int CountGetInReginByAttrAndShiny(RegionInfo region, int attrId)
        {
            int count = 0;
            foreach (PetInfo info in region.handbook)
            {
                if (((info.attr_i[0] == attrId) || (info.attr_i[1] == attrId)) && this.table.ContainsKey(info.id))
                {
                    using (List<PetHistorySub>.Enumerator enumerator = this.table[info.id].listData.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            if (enumerator.Current.shiny > 0)
                            {
                                count++;
                                break;
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Adds into the caller's dictionaries rather than clearing them, so repeated calls over
        /// several regions accumulate. For each got species, each attr_i slot above 0 gains one: a
        /// species with attrs 3 and 5 adds 1 to both keys, and one with 3 in both slots adds 2 to
        /// key 3. Shiny counts follow the same rule once per species.
        /// </summary>
        public void SumGetInRegionByAttr(RegionInfo region, ref Dictionary<int, int> attr2cnt, ref Dictionary<int, int> attr2shiny_cnt)
        {
            foreach (PetInfo info in region.handbook)
            {
                if (this.table.ContainsKey(info.id) && (this.table[info.id].listData.Count > 0))
                {
                    if (info.attr_i[0] > 0)
                    {
                        if (attr2cnt.ContainsKey(info.attr_i[0]))
                        {
                            attr2cnt[info.attr_i[0]]++;
                        }
                        else
                        {
                            attr2cnt.Add(info.attr_i[0], 1);
                        }
                    }
                    if (info.attr_i[1] > 0)
                    {
                        if (attr2cnt.ContainsKey(info.attr_i[1]))
                        {
                            attr2cnt[info.attr_i[1]]++;
                        }
                        else
                        {
                            attr2cnt.Add(info.attr_i[1], 1);
                        }
                    }
                    foreach (PetHistorySub sub in this.table[info.id].listData)
                    {
                        if (sub.shiny > 0)
                        {
                            if (info.attr_i[0] > 0)
                            {
                                if (attr2shiny_cnt.ContainsKey(info.attr_i[0]))
                                {
                                    attr2shiny_cnt[info.attr_i[0]]++;
                                }
                                else
                                {
                                    attr2shiny_cnt.Add(info.attr_i[0], 1);
                                }
                            }
                            if (info.attr_i[1] > 0)
                            {
                                if (attr2shiny_cnt.ContainsKey(info.attr_i[1]))
                                {
                                    attr2shiny_cnt[info.attr_i[1]]++;
                                }
                                else
                                {
                                    attr2shiny_cnt.Add(info.attr_i[1], 1);
                                }
                            }
                            // Stops after the first shiny sub-entry so a species' attributes are
                            // added to attr2shiny_cnt once.
                            break;
                        }
                    }
                }
            }
        }

        public bool AlreadyMeet(int petId)
        {
            return (this.FindById(petId) != null);
        }

        /// <summary>
        /// True only when a sub-entry matches the form and its get_time is set. GetSub treats sex
        /// as a wildcard for forms without a sex difference.
        /// </summary>
        public bool AlreadyGet(int petId, int idex, int shiny, int sex)
        {
            Pet_History history = this.FindById(petId);
            if (history == null)
            {
                return false;
            }
            PetHistorySub sub = history.GetSub(idex, shiny, sex);
            if (sub == null)
            {
                return false;
            }
            return (sub.get_time > 0);
        }

        /// <summary>
        /// Records the species with dt set and no sub-entries, so it counts as met but not got; an
        /// existing record is left untouched.
        /// </summary>
        public void MeetPet(PetInfo petInfo)
        {
            Pet_History history = this.FindById(petInfo.id);
            if (history == null)
            {
                history = new Pet_History();
                history.id = petInfo.id;
                history.dt = Timer.TimestampNow();
                this.AddData(history);
            }
        }

        public void UpdatePetHistory(PetData pet, int mapId)
        {
            Pet_History history = this.FindById(pet.id);
            if (history == null)
            {
                history = new Pet_History();
                history.id = pet.id;
                history.dt = Timer.TimestampNow();
                PetHistorySub sub = new PetHistorySub();
                sub.idex = pet.info.idex;
                sub.sex = pet.sex;
                sub.shiny = pet.sg;
                // map_id is kept only when pet.cx equals the owner's UID; otherwise it stays 0.
                if ((this.GetOwner() != null) && (pet.cx == this.GetOwner().GetUID()))
                {
                    sub.map_id = mapId;
                }
                sub.get_time = Timer.TimestampNow();
                history.listData.Add(sub);
                this.AddData(history);
            }
            else
            {
                bool changed = false;
                // The branches below are exclusive. A new form adds a sub-entry and re-sorts;
                // otherwise a missing map_id is filled when the owner caught the pet; otherwise a
                // zero dt is stamped.
                PetHistorySub sub = history.GetSub(pet.idex, pet.sg, pet.sex);
                if (sub == null)
                {
                    sub = new PetHistorySub();
                    changed = true;
                    sub.idex = pet.idex;
                    sub.sex = pet.sex;
                    sub.shiny = pet.sg;
                    sub.get_time = Timer.TimestampNow();
                    if (this.GetOwner() != null)
                    {
                        // Assigns 0 when someone else caught the pet; with no owner, map_id keeps
                        // its default of 0.
                        sub.map_id = (pet.cx != this.GetOwner().GetUID()) ? 0 : mapId;
                    }
                    history.listData.Add(sub);
                    history.SortSubData();
                }
                else if ((sub.map_id == 0) && ((this.GetOwner() != null) && (pet.cx == this.GetOwner().GetUID())))
                {
                    sub.map_id = mapId;
                    changed = true;
                }
                else if (history.dt == 0)
                {
                    history.dt = Timer.TimestampNow();
                    changed = true;
                }
                // UpdateData runs only when a branch above changed something, so repeating an
                // update for a known form writes nothing.
                if (changed)
                {
                    this.UpdateData(history);
                }
            }
        }
    }
}
