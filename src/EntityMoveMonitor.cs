/*
 * Slides an entity's view toward the entity's next position each frame and tells the entity when
 * the view arrives. SetEntity links the proxy and the view both ways and snaps to the current
 * pixel position. Update moves at the entity's move speed. Once within minDistance it calls
 * ReachedNextGrid, except for the main role when the server controls its movement, and the main
 * role also plays a grass effect on tiles whose value is 1.
 */
using UnityEngine;

public class EntityMoveMonitor : MonoBehaviour
{
    public PokeMon.EntityProxy ownerEntity;
    /// <summary>
    /// Shared threshold that EntityAnimator also uses to decide whether an entity is moving.
    /// </summary>
    public static float minDistance = 0.02f;

    void Start()
    {

    }

    public void SetEntity(PokeMon.EntityProxy ert)
    {
        ert.view = gameObject;
        ownerEntity = ert;
        transform.localPosition = ownerEntity.GetPixelPos();
    }

    void ResetEntityState()
    {
        if (ownerEntity.id.eType == PokeMon.EntityType.Npc ||
            ownerEntity.id.eType == PokeMon.EntityType.Role ||
            ownerEntity.id.eType == PokeMon.EntityType.FollowPet)
        {
            // Npcs, roles and follow pets snap only when more than 128 units off, which leaves
            // smaller gaps for Update to close smoothly. Other types always snap.
            if (Vector2.Distance(transform.localPosition, ownerEntity.GetPixelPos()) > 128f)
            {
                transform.localPosition = ownerEntity.GetPixelPos();
            }
        }
        else
        {
            transform.localPosition = ownerEntity.GetPixelPos();
        }
    }    


    void DestroyEntity()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        if (ownerEntity == null)
        {
            return;
        }

        Vector3 gp = ownerEntity.GetNextPos();
        if (Vector2.Distance(transform.localPosition, gp) >= minDistance)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, gp, Time.deltaTime * ownerEntity.move.moveSpeed);
            // Checked again after the step so arrival is reported on the same frame the gap
            // closes; MoveTowards never overshoots gp.
            if (Vector2.Distance(transform.localPosition, gp) < minDistance)
            {
                if (ownerEntity.id.eType == PokeMon.EntityType.Role)
                {
                    /*if it's mainrole, show grass effect when walk*/
                    if (ownerEntity.id.serial == PokeMon.WorldProxy.instance.mainRoleSerial)
                    {
                        if(PokeMon.WorldProxy.instance.curMap.info.GetYdAt(ownerEntity.move.gridNext) == 1)
                        {
                            MapMonitor.cs.PlayGrassEffect(ownerEntity);
                        }

                        // A server-controlled main role does not report arrival from here.
                        if ((ownerEntity as PokeMon.RoleProxy).moveCtrlBy != PokeMon.EMoveCtrlBy.Server)
                        {
                            ownerEntity.ReachedNextGrid();
                        }
                    }
                    else
                    {
                        ownerEntity.ReachedNextGrid();
                    }
                }
                else if (ownerEntity.id.eType == PokeMon.EntityType.MapObj || ownerEntity.id.eType == PokeMon.EntityType.FollowPet)
                {
                    ownerEntity.ReachedNextGrid();
                }
            }
        }
    }
}
