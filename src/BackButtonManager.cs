using System;
using UnityEngine;

// The back key (Escape, Android's back button): the open popup's handler first, taken and cleared before it runs
// (a popup handler may register the next one); else the current screen's handler. A null handler turns back off.
public class BackButtonManager : MonoBehaviour
{
	public static BackButtonManager Instance;

	private Action screenHandler;
	private Action popupHandler;

	private void Awake()
	{
		Instance = this;
	}

	private void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}
		if (popupHandler != null)
		{
			Action handler = popupHandler;
			popupHandler = null;
			handler();
		}
		else if (screenHandler != null)
		{
			screenHandler();
		}
	}

	public void OnBackButtonPressed(Action handler)
	{
		screenHandler = handler;
	}

	public void OnPopupBackButtonPressed(Action handler)
	{
		popupHandler = handler;
	}
}
