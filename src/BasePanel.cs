/*
 * Base for panels that are shown and hidden by switching all direct children of the panel's
 * transform on or off. After the switch, Show and Hide set isShowing and call the subclass's
 * OnShow or OnHide, so the subclass sees its children already in the new state.
 */
using UnityEngine;

public abstract class BasePanel : MonoBehaviour
{
	protected bool isShowing;

	private string _source;

	public void Show()
	{
		int childCount = base.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			base.transform.GetChild(i).gameObject.SetActive(true);
		}
		isShowing = true;
		OnShow();
	}

	/// <summary>
	/// Records a named analytics state; while _source is set, the next Hide reports "MainMenu" once
	/// and then clears it.
	/// </summary>
	public void Show(string name, string source)
	{
		ADBMobileHelper.TrackState(name);
		_source = source;
		Show();
	}

	public void Hide()
	{
		int childCount = base.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			base.transform.GetChild(i).gameObject.SetActive(false);
		}
		if (_source != null)
		{
			ADBMobileHelper.TrackState("MainMenu");
			_source = null;
		}
		isShowing = false;
		OnHide();
	}

	public bool IsShowing()
	{
		return isShowing;
	}

	protected abstract void OnShow();

	protected abstract void OnHide();
}
