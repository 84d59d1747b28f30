/*
 * Downloads a game's stored data from the full URL held by the game rather than from an
 * app-prefixed path. It then reverses VSUtil.PackData: the reply is read as UTF-8 Base64 text and
 * GZip-decompressed before the bytes reach the success delegate.
 */
using UnityEngine;

using System.Text;

public class VSGetGameDataService : VSGetService {
	public delegate void GetGameDataSuccess(byte[] data);
	public GetGameDataSuccess OnGetGameDataSuccess = delegate(byte[] data) {};
	
	public delegate void GetGameDataFailure(VSError error);
	public GetGameDataFailure OnGetGameDataFailure = delegate(VSError error) {};

	protected override void Configure() {
		this.addSecret = true;
		this.reauthenticateOnSecretError = true;
	}
	
	public void GetGameData(VSGame game) {
		HTTP.Request request = new HTTP.Request("GET", game.Url);
		
		Debug.Log(game.Url);
		
		SetDefaultHeaders(request, false, false);
		Execute(request);
	}
	
	protected override void OnData(byte[] data) {
		string sData = Encoding.UTF8.GetString(data);
	    
		byte[] uData = VSUtil.UnpackData(sData);
		
		OnGetGameDataSuccess(uData);
		
		base.OnData(data);
	}

	protected override void OnFailed(VSError error) {
		OnGetGameDataFailure(error);
	}
}
