using System;

namespace PokeMon
{
    /// <summary>
    /// Keeps its owner one grid behind followEntity: whenever the owner stands idle and is not on
    /// the grid it should follow into, it steps toward it.
    /// </summary>
    public class MoveCtrlFollow : EntityMoveCtrl
    {
        public Entity followEntity;

        public override void OnInit()
        {
            base.OnInit();
            FollowStep();
        }

        public override void OnHeartBeat(int msDelta)
        {
            base.OnHeartBeat(msDelta);
            FollowStep();
        }

        public override void OnEntityReachedGrid()
        {
            base.OnEntityReachedGrid();
            FollowStep();
        }

        void FollowStep()
        {
            if (paused != 0 || followEntity == null || owner == null)
            {
                return;
            }
            if (owner.pos.grid != owner.move.gridNext)
            {
                return; // stepping
            }
            GridPos target = followEntity.GetFollowGrid();
            if (owner.pos.grid == target)
            {
                return;
            }
            // one grid at a time, so the owner walks the leader's trail
            owner.WantMove(owner.pos.grid.GetDirTo(target));
        }
    }
}
