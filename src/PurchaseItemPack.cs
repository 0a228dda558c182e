/*
 * Drives one coin-pack entry in the store UI. On Start it hooks the buy button's click and passes
 * itself to PurchaseController.SetupPurchaseItemPack. A click plays the button sound, then either
 * opens the offer wall for the free pack or starts a purchase of m_packID. Setup fills the labels.
 */
using UnityEngine;

public class PurchaseItemPack : MonoBehaviour
{
	public PurchaseController.PackID m_packID;
	
	public int m_coinAmount = 140;
	public string m_price = "1.99";
	public UILabel m_labelCoinAmount;
	public UILabel m_labelPrice;
	public UIButton m_btnBuy;
	public UILabel m_labelName;

	// Use this for initialization
	void Start () 
	{
		if(m_btnBuy)
			UIEventListener.Get(m_btnBuy.gameObject).onClick += OnClick;

		if(PurchaseController.Instance)
			PurchaseController.Instance.SetupPurchaseItemPack(this);
	}
	
	private void OnClick(GameObject a_obj)
	{
		if(a_obj == m_btnBuy.gameObject)
		{
			if(SoundManager.Instance)
				SoundManager.Instance.PlayButtonSound();
			
			if(PurchaseController.Instance)
			{
				// The free pack opens the offer wall instead of buying anything, and does nothing
				// when no AdvertController exists.
				if(m_packID == PurchaseController.PackID.VC_PACK_FREE)
				{
					if(AdvertController.Instance)
						AdvertController.Instance.ShowOfferWall();
				}
				else
					PurchaseController.Instance.Purchase(m_packID, false, 0);
			}
		}
	}
	
	/// <summary>
	/// Sentinel arguments fall back to the serialized defaults: a coin amount of -1 uses
	/// m_coinAmount, and an empty price uses m_price. The name label always takes a_name, so
	/// leaving it out blanks that label.
	/// </summary>
	public void Setup(string a_price = "", int a_coinAmount = -1, string a_name = "")
	{
		if(m_labelCoinAmount)
		{
			if(a_coinAmount == -1)
				m_labelCoinAmount.text = string.Format("{0:###,###,##0}", m_coinAmount);
			else
				m_labelCoinAmount.text = string.Format("{0:###,###,##0}", a_coinAmount);
		}
		
		if(m_labelPrice)
		{
			string dollarString = string.Empty;

			if(a_price == string.Empty)
				m_labelPrice.text = dollarString + m_price.ToString();
			else
				m_labelPrice.text = dollarString + a_price.ToString();
		}
		
		if(m_labelName)
			m_labelName.text = a_name;
	}
}
