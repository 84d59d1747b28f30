using UnityEngine;

public class IDeviceResolutionControl : MonoBehaviour
{
	
	public IDeviceResolutionControl()
	{
	}
	
	private void Awake()
	{
	}
	
}
