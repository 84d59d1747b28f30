using UnityEngine;

// The nut and bolt counters shown over a dialog or panel; its children show only between Show and Hide.
public class CurrencyDisplay : MonoBehaviour
{
	public UILabel nutCount;
	public UILabel boltCount;

	private void Awake()
	{
		Hide();
	}

	public void Show()
	{
		SetChildrenActive(true);
		UpdateCounters();
	}

	public void Hide()
	{
		SetChildrenActive(false);
	}

	public void UpdateCounters()
	{
		nutCount.text = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Nuts).ToString();
		boltCount.text = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Bolts).ToString();
	}

	private void SetChildrenActive(bool active)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(active);
		}
	}
}
