using UnityEngine;

public class ComboPowerCharacterController : MonoBehaviour
{
	public Transform hiddenAnchor;
	public Transform shownAnchor;
	public Transform characterTrans;
	public Transform collectComboTarget;
	public UITexture tex;

	public void SetShowCharacter(bool show,float T){
		if(show){
		TweenController.Instance.TweenTransToPos(characterTrans,shownAnchor.position,T);
		}else{
		TweenController.Instance.TweenTransToPos(characterTrans,hiddenAnchor.position,T);
		}
	}

	public void ShakeCharacter(float shakeTime){

	}

}
