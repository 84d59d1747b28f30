/*
 * Shows a reward in a single icon-and-label view: either a currency amount or the no-ads reward.
 * Both reveals play the same cheer sound, a delayed fireworks sound and a level-up effect at this
 * object's position.
 */
using UnityEngine;

public class CurrencyRewardView : MonoBehaviour {

    public UISprite icon;
    public UILabel label;

    public void RevealCurrency(CurrencyType currency, int amnt) {
        label.text = amnt.ToString();
        // Any currency other than Bolts shows the Nut icon.
        if(currency == CurrencyType.Bolts) {
            icon.spriteName = "Bolt";
        }
        else {
            icon.spriteName = "Nut";
        }

        SoundManager.GetInstance.PlaySoundFromResources(GameConstants.cheerSoundPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);
        SoundManager.GetInstance.PlaySoundWithDelay(GameConstants.fireworksSoundPath, SoundManager.SoundType.GUISounds, GameConstants.fireworksSoundDelay);
        // The effect is moved 0.75 units along negative z from this object.
        GameEffectController.Instance.PlayEffect(transform.position - Vector3.forward * 0.75f, EffectId.PlayerLevelUpEffect);
       
    }
    
    public void RevealNoAds() {
        label.text = "NO ADS";
        icon.spriteName = "gui_icon_noads";
        
        SoundManager.GetInstance.PlaySoundFromResources(GameConstants.cheerSoundPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);
        SoundManager.GetInstance.PlaySoundWithDelay(GameConstants.fireworksSoundPath, SoundManager.SoundType.GUISounds, GameConstants.fireworksSoundDelay);
        GameEffectController.Instance.PlayEffect(transform.position - Vector3.forward * 0.75f, EffectId.PlayerLevelUpEffect);
    }
    
    public void Reset() {
    
    }
}
