using System;
using UnityEngine;

// The back key (Escape, Android's back button): the open popup's handler first, taken and cleared before it runs
// (a popup handler may register the next one); else the current screen's handler. A null handler turns back off.
// A popup's handler applies only while the panel it belongs to shows: one closed by its own button is dropped.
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
		BasePanel popup = popupHandler != null ? popupHandler.Target as BasePanel : null;
		if (popup != null && !popup.IsShowing())
		{
			popupHandler = null;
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
