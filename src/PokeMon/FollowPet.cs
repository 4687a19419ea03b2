/*
 * A pet that trails a role across the overworld map as part of a chain. The first pet stands one
 * grid behind the role's next grid, opposite to the role's facing, and each later pet takes the
 * follow grid of the pet before it. On each heartbeat while the role moves, the pet copies the
 * role's speed and retargets. It teleports when it has fallen too far behind.
 */
using LitJson;
using UnityEngine;

namespace PokeMon
{
    public class FollowPet : EntityProxy
    {
        public RoleProxy ownerRole;
        public int myIdx;

        PetVisualData pet;

        public FollowPet()
        {
            this.id.eType = EntityType.FollowPet;
        }

        public void SetFollowPet(RoleProxy role, int idx, PetVisualData pvd)
        {
            // The follow index doubles as the serial. gridNext starts as a copy of the start grid,
            // so the pet begins standing still.
            this.id.serial = idx;
            this.ownerRole = role;
            this.myIdx = idx;
            this.pet = pvd;
            this.pos.grid = MyFollowPos();
            this.move.faceDir = role.move.faceDir;
            this.move.gridNext = pos.grid.Clone();
            this.move.moveSpeed = role.move.moveSpeed;
            always_moving = (pet.info.am > 0);
        }

        public override void TestMoveStateChange()
        {
            // Steps on only once the current grid has been reached and the next grid is not yet
            // the target.
            if (pos.grid != move.gridNext)
                return;

            if (this.move.gridNext == gridTarget)
                return;

            this.SetGridNextToTarget();

        }

        public string res
        {
            get { return pet.GetOverWorldRes(); }
        }

        public GridPos MyFollowPos()
        {
            if (myIdx == 0)
            {
                //紧随主角
                return ownerRole.move.gridNext.GetPosAt(GetBackDir(ownerRole.move.faceDir), (myIdx + 1));
            }
            //紧随前一个宠物
            return ownerRole.GetFollowPet(myIdx - 1).GetFollowGrid();
        }

        public override void OnHeartBeat(int msDelta)
        {
            base.OnHeartBeat(msDelta);
            //跟随主角，如果主角位置dirty
            if (this.ownerRole.pos.grid != this.ownerRole.move.gridNext)
            {
                this.move.moveSpeed = this.ownerRole.move.moveSpeed;
                WantMoveTo(this.MyFollowPos());
                // When it is more than 4 grids from its goal, the pet jumps there and takes the
                // role's facing instead of walking.
                if (this.pos.grid.Distance(this.move.gridNext) > 4)
                {
                    this.pos.grid.Copy(this.move.gridNext);
                    this.move.faceDir = this.ownerRole.move.faceDir;
                }
            }
        }
    }
}
