/*
 * Slides the character transform between two anchor positions through the shared TweenController.
 * SetShowCharacter picks the shown or hidden anchor's world position and tweens there over
 * tweenTime.
 */
using UnityEngine;

public class ComboPowerCharacterController : MonoBehaviour
{
	public Transform hiddenAnchor;
	public Transform shownAnchor;
	public Transform characterTrans;
	public Transform collectComboTarget;
	public UITexture tex;

	public void SetShowCharacter(bool show,float tweenTime){
		if(show){
		TweenController.Instance.TweenTransToPos(characterTrans,shownAnchor.position,tweenTime);
		}else{
		TweenController.Instance.TweenTransToPos(characterTrans,hiddenAnchor.position,tweenTime);
		}
	}

	public void ShakeCharacter(float shakeTime){

	}

}
