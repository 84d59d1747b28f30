using UnityEngine;

/// <summary>
/// Fills the preview for one single-player level: stars, unlockable cards, energy cost, reward,
/// opponent name and play button.
/// </summary>
public class SinglePlayerLevelInspector : MonoBehaviour {
    public Transform[] stars;
    public Transform[] lockedStars;

    public Transform[] Cards;
    public Transform[] lockedCards;

    public UILabel opponentName;

    public UILabel energyLabel;
    public UILabel victoryReward;

    public UISprite playButton;
    public TweenScale scaleTween;
    public GameObject flashParticle;

    // Use this for initialization
    void Awake () {
	
	}

    public void PlayCardUnlockedEffect(int cardNum) {
    }

    public void SetupCardPreview(string cardName, int cardNum) {
    }

    /// <summary>
    /// Change color of the sprite, when the button is not
    /// able to be pressed
    /// </summary>
    public void Darken() {
        
        playButton.color = Color.grey; 
    }

    /// <summary>
    /// Change color of the sprite, when the button is actually
    /// able to be pressed
    /// </summary>
    public void Brighten() {
        playButton.color = Color.white;        
    }

    /// <summary>
    /// Start or stop the growing animation of the play button.
    /// Should only get used when you actually can play this level.
    /// </summary>
    /// <param name="start"></param>
    public void Shake(bool start) {
        // Starting plays the tween forward. Stopping only disables it, so the scale stays wherever
        // it was.
        if (start) {
            scaleTween.Play(true);
            flashParticle.SetActive(true);
        } else {
            scaleTween.enabled = false;
            flashParticle.SetActive(false);
        }
    }


    public void SetEnergyCost(int cost) {
        energyLabel.text = cost.ToString();
    }

    public void SetNutsReward(int nutsReward) {
        victoryReward.text = nutsReward.ToString();
    }

    /// <summary>
    /// Only works from 0 to 3 stars, above 3 stars does not
    /// have the visual yet, when we make that. We can then update this function.
    /// </summary>
    /// <param name="starCount">Star count.</param>
    public void SetStarCount(int starCount) {
        for (int i = 0; i < stars.Length; i++) {
            stars[i].gameObject.SetActive(false);
        }

        // Assumes exactly three card slots. Cards and lockedCards each need at least three
        // entries, and lockedStars needs at least as many as stars.
        for (int i = 0; i < 3; i++) {
            Cards[i].gameObject.SetActive(false);
            lockedCards[i].gameObject.SetActive(true);
        }

        // A star slot shows filled when its index is below starCount. With 2 stars, slots 0 and 1
        // are filled and the rest show locked.
        for (int i = 0; i < stars.Length; i++) {
            if (i < starCount) {
                stars[i].gameObject.SetActive(true);
                lockedStars[i].gameObject.SetActive(false);
            } else {
                stars[i].gameObject.SetActive(false);
                lockedStars[i].gameObject.SetActive(true);
            }
        }

        // Cards unlock at 2, 4 and 6 stars. With 5 stars the first two cards show and the third
        // stays locked.
        if (starCount >= 2) {
            Cards[0].gameObject.SetActive(true);
            lockedCards[0].gameObject.SetActive(false);
        }

        if (starCount >= 4) {
            Cards[1].gameObject.SetActive(true);
            lockedCards[1].gameObject.SetActive(false);
        }

        if (starCount >= 6) {
            Cards[2].gameObject.SetActive(true);
            lockedCards[2].gameObject.SetActive(false);
        }
    }

    public void SetOpponentName(string name) {
        // Each space becomes a line break, so a three-word name shows on three lines.
        opponentName.text = name.Replace(" ", "\n");
    }


}
