using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// This is the game's representation of a single card.
///
/// It contains all the data (card name, atk, def, etc) for a card
/// and gives it behavior such as flipping over and playing flashy effects.
/// </summary>
public class GameCard : MonoBehaviour
{
    //The game card data
    public string cardName = string.Empty;
    public CardObj cardObj; //BG image + atk and def texts
    public int level;
    public int atk;
    public int def;
    public int rarity;
    public int cardType;

    //Rotating descriptions
    public GameObject cardBtn;
    public GameObject glowParticle;

    //Hand stuff
    private int cardHandIndex; //Used when a card is pressed

    //Tracking the deck this card is contained in
    string containingDeck = string.Empty;

    //This CardInfo package contains actual card TEMPLATE data (including the base atk/val)
    CardInfo info;

    //This is a reference to whoever needs the setup of the controlling menu panel to know when a card is pressed.
    //gameboard for gameplay, choose card for the editor, etc.
    private GameObject onHitObj;

    //Used by the combo inspector, a hack to make localize text work.
    private bool canCombo;

    //Get the card info!
    public CardInfo GetCardInfo()
    {
        return info;
    }

    public void RegisterAsComboInspected()
    {
    }

    public void ComboInspectorClosed(bool wasPlayed)
    {
        // Unsubscribed first so this handler runs once per subscription.
        ComboInspectionPanel.OnComboInspectionPanelClosed -= ComboInspectorClosed;

        if(wasPlayed)
        {
            InGameCardContainer.Instance.DestroyCard(gameObject);
        }
    }

    //Refresh all card data
    //Used to set up the card for the first time, or just refresh ones atk/val are changed.
    public void SetupCard(CardInfo card)
    {
        info = card;

        level = card.cardLevel;
        rarity = (int)card.card.cardRarity;

        // rarity indexes the increment table and must be in its range. Each level above 1 adds one
        // increment to both stats: increment 2 at level 3 gives +4, level 1 gives +0.
        int increments = GameConstants.rarityStatIncrementVals[rarity];
        int addVal = (level-1) * increments;

        atk = card.card.atk + addVal;
        def = card.card.def + addVal;
        // The total is written back onto the card data, so it always matches the stats computed
        // here.
        info.card.cardValue = atk + def;

        cardObj.activeObj.gameObject.SetActive(true);
        cardName = card.card.name;
        cardType = (int)card.cardType;

        // Count is none of the three colours, so this resets a type-0 card to the gray cube.
        SetComboColor(PlayerActivatorType.Count);

        cardObj.SetupCardObj(card);

        //Definietly set the card showing, cannot be in any other state here without finial destruction.
        cardObj.SetShowingCardFront(true);


        //HACK HACK HACK
        //I didnt get to making the tween work with this card set up, The combo inspector card
        //needs to animate on the button, rather than the whole panel (which contains description tween tweening as well)
        //this is a silly hack to make me able to tween the individual card image, rather than the containing panel.
        cardBtn.GetComponent<UIButton>().tweenTarget = cardObj.GetCurrentBG();

        UpdateCardStats();

        //We just setup the card for use,
        glowParticle.SetActive(false);
        gameObject.SetActive(true);

    }

    public void ApplyCardHandicap(int handicap)
    {
        // Stats never go below 0; a handicap of -3 on atk 2 gives 0. Calling SetupCard again
        // recomputes stats and drops the handicap.
        atk = Mathf.Clamp(atk + handicap, 0, Int32.MaxValue);
        def = Mathf.Clamp(def + handicap, 0, Int32.MaxValue);

        UpdateCardStats();
    }

    public void TransitionToAlternateTex(float T, float holdTime)
    {
        Texture2D altTex = CardContainer.Instance.GetAlternateTexture(info.cardId);
        Color bgCol = Color.blue;

        //Transform the card image to the new png
        if (altTex == null || (Texture2D)cardObj.img.mainTexture == altTex)
         {
             // With no alternate texture, or when it is already shown, the transition goes back
             // with a null texture and gray background, so repeated calls toggle.
             altTex = null;
             bgCol = Color.gray;
         }
         StartCoroutine(cardObj.TransitionToAlternateTex(T,altTex, bgCol,holdTime));

    }

    //Animation for showing flash color on the card face
    public void SetFlashOverlay(bool on, float T)
    {
        cardObj.SetWhiteOverLay(on, T);
    }

    public void FlipAttkIcon()
    {
        // Negating x mirrors the icon; a second call restores it.
        cardObj.atkIconTrans.localScale = new Vector3(-cardObj.atkIconTrans.localScale.x, cardObj.atkIconTrans.localScale.y, cardObj.atkIconTrans.localScale.z);
    }

    /// <summary>
    /// Returns a position for the attack animation to start on.
    /// Used because some cards do not have numbers on them
    /// </summary>
    /// <returns>position</returns>
    public Transform GetAttackStartAnchor()
    {
        return cardObj.attackStartAnchor;
    }

    public void HideDefenseIcon()
    {
        cardObj.defIconTrans.gameObject.SetActive(false);
    }

    public Transform GetDefenseAnchor()
    {
        return cardObj.defIconTrans;
    }


    //Update card stat data
    public void UpdateCardStats()
    {
        cardObj.atk.text = atk.ToString();
        cardObj.def.text = def.ToString();
    }

    //This is called when the player is in the workshop
    public void LevelUp()
    {
        //Using set up here is kinda dumb, but, it needs to all get new texts applied anyway.
        info.cardLevel++;

        // SetupCard recomputes atk and def from the base values at the new level, which also drops
        // any handicap.
        SetupCard(info);
        UpdateCardStats();
    }

    public int getUpgradeCost()
    {
        if(rarity == 0)
        {
            // level - 1 indexes the cost tables, so level must be at least 1 and within their
            // length. Rarities other than 0 to 2 cost 999 and sell for 0.
            return GameConstants.bronzeUpgradeCosts[level - 1];
        }
        else if(rarity == 1)
        {
            return GameConstants.silverUpgradeCosts[level - 1];
        }
        else if(rarity == 2)
        {
            return GameConstants.goldUpgradeCosts[level - 1];
        }
        return 999;
    }
    public int getSellValue()
    {
        if (rarity == 0)
        {
            return GameConstants.bronzeSalvageCosts[level - 1];
        }
        else if (rarity == 1)
        {
            return GameConstants.silverSalvageCosts[level - 1];
        }
        else if (rarity == 2)
        {
            return GameConstants.goldSalvageCosts[level - 1];
        }
        return 0;
    }

    public void SetComboColor(PlayerActivatorType type)
    {
        if (cardType == 0)
        {

            if (type == PlayerActivatorType.Blue)
            {
                cardObj.activLetter.spriteName = "cube_yellow";
            }
            else if (type == PlayerActivatorType.Red)
            {
                cardObj.activLetter.spriteName = "cube_magenta";
            }
            else if (type == PlayerActivatorType.Green)
            {
                cardObj.activLetter.spriteName = "cube_cyan";
            }
            else
            {
                cardObj.activLetter.spriteName = "cube_gray";
            }

        }
        else
        {
            cardObj.activLetter.spriteName = "cube_rainbow";
        }
    }
    public void SetSelected(bool selected)
    {
        cardObj.cardSelectedObj.SetActive(selected);
    }

    public void SetNoComboBlockerActive(bool active)
    {
        cardObj.noComboCardBlocker.SetActive(active);
    }


    public void SetResearchBlockerActive(bool active)
    {
        cardObj.researchComboBlocker.SetActive(active);
    }

    public void SetIsFinalFormOverlayActive(bool active)
    {
        cardObj.isFinalFormOverLay.SetActive(active);
    }

    public void SetLearnedComboBanner(bool active)
    {
        cardObj.comboLearnedBanner.SetActive(active);
    }

    public void SetResearchingBanner(bool active)
    {
        cardObj.researchingBanner.SetActive(active);
    }

    public void SetNoComboBanner(bool active)
    {
        cardObj.noComboBanner.SetActive(active);
    }

    public void SetCanCombo(bool combo)
    {
        canCombo = combo;
    }

    public void SetGlow(bool glowing)
    {
        if (!TutorialPanel.Instance.IsMatchSequence())
        {
            // Glow stays off during the tutorial match sequence.
            glowParticle.SetActive(glowing);
        }
    }

    public bool GetCanCombo()
    {
        return canCombo;
    }

    public string GetContainingDeck()
    {
        return containingDeck;
    }

    public void setContainingDeck(string d)
    {
        containingDeck = d;
        
        if(d == GameConstants.MainUserDeckName)
        {
            // The sash is only switched on here; a later call with another deck name leaves it as
            // it was.
            cardObj.inDeckSashObj.SetActive(true);
        }
    }

    //Which game object to call a function on when the card button is hit, and the value of the index for in hand discard/activate
    public void SetBtn(bool active, GameObject target, int index = 0)
    {
        cardBtn.SetActive(active);
        onHitObj = target;
        // index is passed back unchanged to CardSelected on target.
        cardHandIndex = index;
    }

    //Pressed
    private void CardHit()
    {
        //Have to enforce the fact that the player needs to select certian cards during the the match sequence ////////
        //Following tutorial dialogue when the player activates a card in match sequence!!!!
        //Make sure the card being played is the card the tutorial believes has been played ////////////////////////

        if (TutorialPanel.Instance.IsMatchSequence())
        {
            // In the match sequence only the card the tutorial asks for responds. Clearing
            // cardToSelect makes any later press fail this check until the tutorial sets a new
            // name.
            if(cardName == TutorialPanel.Instance.cardToSelect)
            {
                HighlightController.Instance.DestroyHighlight();
                TutorialPanel.Instance.cardToSelect = string.Empty;
                onHitObj.SendMessage("CardSelected", cardHandIndex);
            }
        }
        else if (TutorialPanel.Instance.currentTutorialSequence != TutorialSequence.FightStepByStep
            || cardName == TutorialPanel.Instance.cardToSelect)
        {
            // Outside the match sequence, FightStepByStep also limits presses to cardToSelect but
            // does not clear it; every other sequence accepts any card. onHitObj must have been
            // set through SetBtn.
            onHitObj.SendMessage("CardSelected", cardHandIndex);

            if (TutorialPanel.Instance.currentTutorialSequence == TutorialSequence.FightStepByStep)
            {
                DialogueDisplayPanel.Instance.DoneViewingMessage();
            }
        }
   }


    //Pressed grayed out in combo inspector
    public void NoComboBlockerHit()
    {
        DialogueDisplayPanel.Instance.ShowMessage("NO COMBO AVAILABLE", "These cards cannot be combined with each other.", false);
    }

    public void ResearchBlockerHit()
    {
        DialogueDisplayPanel.Instance.ShowMessage("RESEARCH FIRST", "You have not yet researched this combo. Combos can be researched in the workshop.", false);
    }


    public void FlipCard(bool frontUp, float T)
    {
        if(T != 0 && gameObject.activeInHierarchy)
        {
            // A coroutine can only start on an active object, so an inactive card or a zero
            // duration flips instantly.
            StartCoroutine(FlipCardProcedure(frontUp, T));
        }
        else
        {
            cardObj.SetShowingCardFront(frontUp);
        }
    }

    void OnDisable()
    {
    }

    IEnumerator FlipCardProcedure(bool frontUp, float T)
    {
        // Shows the opposite face, squashes width to 0 over half of T, swaps face at the midpoint,
        // then grows back: T = 0.5 gives two 0.25 second halves.
        cardObj.SetShowingCardFront(!frontUp);

        TweenController.Instance.TweenTransToScale(cardObj.transform, new Vector3(0, 1, 1), T / 2f);

        yield return new WaitForSeconds(T / 2f);

        SoundManager.GetInstance.PlaySoundFromResources(GameConstants.cardFlipPath, SoundManager.SoundType.GUISounds, 1, 1);
        

        if (frontUp)
        {
            // Only flipping face up plays the effect, offset 0.3 units along negative z from the
            // card.
            GameEffectController.Instance.PlayEffect(transform.position + Vector3.forward * -0.3f, EffectId.CardFlippedEffect, transform, Vector3.zero, 0f, 0f);
        }

        cardObj.SetShowingCardFront(frontUp);

        TweenController.Instance.TweenTransToScale(cardObj.transform, new Vector3(1, 1, 1), T / 2f);

    }

}
