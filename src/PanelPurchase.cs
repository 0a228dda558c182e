/*
 * Drives one purchase popup per pack. Start registers the panel with PurchaseController in the
 * slot that matches m_packID and appends the formatted virtual-currency price to the label.
 * OnClick buys the pack with real money or with virtual currency, or closes the panel, and
 * SetPrice lets other code fill in the store price.
 */
using UnityEngine;

public class PanelPurchase : PanelBase
{
    public PurchaseController.PackID m_packID;
    public UIButton m_btnPurchase;
    public UIButton m_btnClose;
    public UILabel m_labelPrice;
    public UIButton m_btnBuyWithVC;
    public UILabel m_labelVCAmount;

    private string m_labelVCOriginalText = string.Empty;

    public override void Awake()
    {
        if (!m_panel && GetComponent<UIPanel>())
        {
            m_panel = GetComponent<UIPanel>();
        }

        // Captures the label's authored text before Start appends the amount, so the prefix is
        // kept and the number is added once.
        if (m_labelVCAmount)
        {
            m_labelVCOriginalText = m_labelVCAmount.text;
        }
    }

    private void Start()
    {
        if (m_btnPurchase)
        {
            UIEventListener.Get(m_btnPurchase.gameObject).onClick += OnClick;
        }
        if (m_btnClose)
        {
            UIEventListener.Get(m_btnClose.gameObject).onClick += OnClick;
        }
        if (m_btnBuyWithVC)
        {
            UIEventListener.Get(m_btnBuyWithVC.gameObject).onClick += OnClick;
        }

        if (PurchaseController.Instance)
        {
            if (m_packID == PurchaseController.PackID.PACK_1)
            {
                PurchaseController.Instance.m_panelPurchasePack1 = this;
            }
            else if (m_packID == PurchaseController.PackID.PACK_2)
            {
                PurchaseController.Instance.m_panelPurchasePack2 = this;
            }
            else if (m_packID == PurchaseController.PackID.PACK_3)
            {
                PurchaseController.Instance.m_panelPurchasePack3 = this;
            }

            if (m_labelVCAmount)
            {
                // The format groups thousands and always prints at least one digit: 1500 becomes
                // "1,500" and 0 becomes "0".
                m_labelVCAmount.text = m_labelVCOriginalText + " " + string.Format("{0:###,###,##0}", PurchaseController.Instance.GetUnlockVCAmountForPackID(m_packID));
            }
        }

        // m_startEnabled decides both whether the panel is hidden and whether its object stays
        // active.
        if (!m_startEnabled)
        {
            Hide(true);
        }
        gameObject.SetActive(m_startEnabled);
    }

    private void OnClick(GameObject a_obj)
    {
        if (SoundManager.Instance)
        {
            SoundManager.Instance.PlayButtonSound();
        }

        if (a_obj == m_btnPurchase.gameObject)
        {
            if (PurchaseController.Instance)
            {
                // false and 0 mark a real-money purchase; the virtual-currency branch passes true
                // and the pack's amount.
                PurchaseController.Instance.Purchase(m_packID, false, 0);
            }
        }
        else if (m_btnBuyWithVC && a_obj == m_btnBuyWithVC.gameObject)
        {
            if (PurchaseController.Instance && ConstantObj.Instance && GameController.Instance)
            {
                int unlockVCAmountForPackID = PurchaseController.Instance.GetUnlockVCAmountForPackID(m_packID);
                string packIDName = PurchaseController.Instance.GetPackIDName(m_packID);
                PurchaseController.Instance.Purchase(m_packID, true, unlockVCAmountForPackID);
                // After the purchase call, the panel closes only when CanPurchase returns false
                // for the pack's amount.
                if (!ConstantObj.Instance.CanPurchase(unlockVCAmountForPackID))
                {
                    Hide(true);
                }
            }
        }
        else if (a_obj == m_btnClose.gameObject)
        {
            Hide(true);
        }
    }

    public void SetPrice(string a_price)
    {
        if (m_labelPrice)
        {
            // Prefixes the store price, so "0.99" becomes "only 0.99".
            m_labelPrice.text = "only " + a_price;
        }
    }
}
