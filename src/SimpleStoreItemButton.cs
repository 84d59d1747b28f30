using UnityEngine;

// A store button (StorePanel.storeButtonPrefab), made for one SimpleStoreItem: its title and price; a click buys it.
public class SimpleStoreItemButton : MonoBehaviour
{
	public UILabel itemTitle;
	public UILabel itemPrice;
	public UISprite frame;
	[HideInInspector]
	public SimpleStoreItem buttonItem;
	public bool buttonNeedsSetup;

	public void SetupStoreButton(SimpleStoreItem item)
	{
		buttonItem = item;
		itemTitle.text = item.itemTitle.ToUpper();
		// Real-money prices arrive from the store (StorePanel.UpdatePriceLabels).
		itemPrice.text = item.costType == CurrencyType.RealMoney ? string.Empty : (int)item.costAmnt + " " + item.costType.ToString().ToUpper();
	}

	private void OnClick()
	{
		StorePanel.Instance.StoreButtonClicked(buttonItem);
	}
}
