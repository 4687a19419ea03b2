using UnityEngine;
using PokeMon;

/// <summary>
/// The held item shown on a bag slot (PetBtnInBag.goItem): Refresh shows the slot's pet's item,
/// and dropping the dragged item on another slot swaps the two pets' held items.
/// </summary>
public class DragDropPetItem : MonoBehaviour
{
	public UISprite sprItem;

	public void Refresh()
	{
		PetBtnInBag slot = DragDropMyPet.FindSlot(gameObject);
		PetData pet = slot != null ? slot.myPet : null;
		bool hasItem = pet != null && pet.item > 0;
		gameObject.SetActive(hasItem);
		if (hasItem)
		{
			sprItem.spriteName = ItemInfo.GetInfo(pet.item).icon;
		}
	}

	/// <summary>
	/// NGUI's drag-drop release: surface is the object the drag ended on.
	/// </summary>
	void OnDragDropRelease(GameObject surface)
	{
		PetBtnInBag from = DragDropMyPet.FindSlot(gameObject);
		PetBtnInBag to = DragDropMyPet.FindSlot(surface);
		if (from == null || to == null || from == to || from.myPet == null || to.myPet == null)
			return;
		WorldProxy.instance.mainRole.SwapPetItem(from.myPet, to.myPet);
		Refresh();
		to.goItem.GetComponent<DragDropPetItem>().Refresh();
	}
}
