using UnityEngine;

/// <summary>
/// Base of PurchaseController; declares the pack ids, so Purchasable.PackID and
/// PurchaseController.PackID are the same enum.
/// </summary>
public class Purchasable : MonoBehaviour
{
	public enum PackID
	{
		NONE,
		STANDARD,
		PACK_1,
		PACK_2,
		PACK_3,
		VC_PACK_1,
		VC_PACK_2,
		VC_PACK_3,
		VC_PACK_4,
		VC_PACK_FREE,
		MORE_TRIES_USE
	}
}
