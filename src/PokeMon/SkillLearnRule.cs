/*
 * Rule row saying how one pet form can learn one skill, stored in RuleTable under a combined pet
 * key and the skill id.
 */
using System;

namespace PokeMon
{
    public class SkillLearnRule : RuleItem<int, int>
    {
        public int petId;
        public int petIdEx;
        public string T2;
        public string val;
        public int skillId;
        public int initGet;
        public int levelLearn;
        public int bookLearn;
        public int npcTeach;
        public int eggGet;

        public override int GetKey1()
        {
            // Combines pet and form, e.g. petId 25 and petIdEx 1 give 2501; keys stay distinct
            // only while petIdEx is within 0..99.
            return this.petId * 100 + this.petIdEx;
        }

        public override int GetKey2()
        {
            return this.skillId;
        }

        public override void Init()
        {
            try
            {
                // The first character of T2 is dropped and the rest read as the skill id; val
                // holds five comma-separated integers in the order of the fields below. A parse
                // failure is logged, and fields assigned before it keep their new values.
                this.skillId = Convert.ToInt32(this.T2.Substring(1));
                string[] parts = this.val.Split(new char[]
                {
                    ','
                });
                int idx = 0;
                this.initGet = Convert.ToInt32(parts[idx++]);
                this.levelLearn = Convert.ToInt32(parts[idx++]);
                this.bookLearn = Convert.ToInt32(parts[idx++]);
                this.npcTeach = Convert.ToInt32(parts[idx++]);
                this.eggGet = Convert.ToInt32(parts[idx++]);
            }
            catch (Exception ex)
            {
                Console.WriteLine("init SkillLearnRule {0}, {1}, {2},{3}", new object[]
                {
                    this.petId,
                    this.petIdEx,
                    this.T2,
                    ex.Message
                });
            }
        }

        public static SkillLearnRule GetRule(int petKey, int skillId)
        {
            return RuleTable<int, int, SkillLearnRule>.GetRule(petKey, skillId);
        }
    }
}
