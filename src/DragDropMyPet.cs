using UnityEngine;
using PokeMon;

/// <summary>
/// Drag handle of a bag slot (PetBtnInBag): dropping the dragged pet on another slot swaps the
/// two pets' places. PetBtnInBag disables it when the bag is open to choose a pet.
/// </summary>
public class DragDropMyPet : MonoBehaviour
{
	/// <summary>
	/// Walks up from go to the bag slot it belongs to, or null.
	/// </summary>
	public static PetBtnInBag FindSlot(GameObject go)
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			PetBtnInBag slot = t.GetComponent<PetBtnInBag>();
			if (slot != null)
				return slot;
		}
		return null;
	}

	/// <summary>
	/// NGUI's drag-drop release: surface is the object the drag ended on.
	/// </summary>
	void OnDragDropRelease(GameObject surface)
	{
		if (!enabled)
			return;
		PetBtnInBag from = FindSlot(gameObject);
		PetBtnInBag to = FindSlot(surface);
		if (from == null || to == null || from == to || from.myPet == null || to.myPet == null)
			return;
		WorldProxy.instance.mainRole.SwapPetPos(from.myPet, to.myPet);
	}
}
