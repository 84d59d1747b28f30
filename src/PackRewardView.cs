/*
 * Shows the contents of a card pack. RevealPack starts a coroutine that chooses which buttons
 * appear and clears tutorial sequence state if the main tutorial is running. The coroutine then
 * builds one card object per CardInfo under the matching anchor, tweens the cards out from the
 * pack position and flips them face up one after another. Afterwards it plays a sound for each
 * rare or epic card and sets the rebuy buttons by whether the last pack is affordable. Reset
 * returns the cards to the shared container and hides every background, so it belongs between
 * reveals.
 */
using System.Collections;
using UnityEngine;

public class PackRewardView : MonoBehaviour
{
    public GameObject[] cards;
    public UISprite bigCardPackBG_Bronze, bigCardPackBG_Silver, bigCardPackBG_Gold, bigCardPackBG_Rainbow;
    public UISprite smallCardPackBG;

    public Transform cardPackAnchor;
    public Transform[] cardAnchors;

    public UIButton continueBtn;
    public GameObject rebuyObject;
    public UIButton[] rebuyButtons;

    public Transform fireworkSpawner;

    /// <summary>
    /// Seconds used both for the card tween and for the wait before the fireworks, so the fireworks
    /// start as the cards arrive.
    /// </summary>
    float cardRevealSpeed = 1f;

    public void RevealPack(CardInfo[] pack, PackType packType, bool isReward = false)
    {
        StartCoroutine(RevealPackProcedure(pack, packType, isReward));
    }

    public IEnumerator RevealPackProcedure(CardInfo[] pack, PackType packType, bool isReward = false)
    {
        // A tutorial pack shows only the continue button. Other packs show the rebuy group, kept
        // disabled until the reveal ends.
        if (packType == PackType.TutorialPack)
        {
            rebuyObject.SetActive(false);
            continueBtn.gameObject.SetActive(true);
        }
        else
        {
            continueBtn.gameObject.SetActive(false);
            rebuyObject.SetActive(true);

            UpdateByAffordability(false);
        }

        // Zeroing both tutorial keys and setting the sequence to None ends the main tutorial once
        // a pack is opened during it.
        if (TutorialPanel.Instance.IsMainSequence())
        {
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_SEQUENCE_UPGRADE, 0);
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_SEQUENCE_EDITOR, 0);

            TutorialPanel.Instance.currentTutorialSequence = TutorialSequence.None;
        }

        SetupPanel(pack, packType);
        PlayPackOpenAnim();

        TranslateCardsToAnchors();

        yield return new WaitForSeconds(cardRevealSpeed);

        GameEffectController.Instance.PlayEffect(fireworkSpawner.position, EffectId.PackOpened, fireworkSpawner);

        SoundManager.GetInstance.PlaySoundWithDelay(GameConstants.fireworksSoundPath, SoundManager.SoundType.GUISounds, 0.7f);

        yield return StartCoroutine(RevealCards());

        yield return new WaitForSeconds(0.15f);

        foreach (CardInfo card in pack)
        {
            // The sound plays once for each rare or epic card, so two such cards play it twice.
            if (card.card.cardRarity == CardRarity.Rare || card.card.cardRarity == CardRarity.Epic)
            {
                SoundManager.GetInstance.PlaySoundFromResources(GameConstants.oohExtendedSoundPath, SoundManager.SoundType.GUISounds);
            }
        }

        yield return new WaitForSeconds(0.1f);

        continueBtn.isEnabled = true;

        // Passing isReward as skip hides the first rebuy button for reward packs.
        UpdateByAffordability(true, isReward);
    }

    /// <summary>
    /// If the last pack is affordable and skip is false, both rebuy buttons show, placed 100 units
    /// either side of centre. Otherwise button 0 is hidden and button 1 is centred. When enableNow
    /// is false, the buttons stay unclickable during the reveal.
    /// </summary>
    void UpdateByAffordability(bool enableNow, bool skip = false)
    {
        if (StorePanel.Instance.CanAffordLastPack() && !skip)
        {
            rebuyButtons[0].gameObject.SetActive(true);
            rebuyButtons[0].isEnabled = enableNow;
            rebuyButtons[1].isEnabled = enableNow;

            rebuyButtons[0].transform.localPosition = new Vector3(100f, 0f, -450f);
            rebuyButtons[1].transform.localPosition = new Vector3(-100f, 0f, -450f);
        }
        else
        {
            rebuyButtons[0].gameObject.SetActive(false);
            rebuyButtons[0].isEnabled = false;
            rebuyButtons[1].isEnabled = enableNow;

            rebuyButtons[1].transform.localPosition = new Vector3(0f, 0f, -450f);
        }
    }

    void SetupPanel(CardInfo[] pack, PackType packType)
    {
        #region
        // A single-card pack uses the small background whatever its type. Pack types not listed
        // leave every background off.
        if (pack.Length == 1)
        {
            smallCardPackBG.gameObject.SetActive(true);
        }
        else
        {
            switch (packType)
            {
                case PackType.RandomPack_4:

                    bigCardPackBG_Bronze.gameObject.SetActive(true);
                    break;

                case PackType.UncommonPack_4:

                    bigCardPackBG_Silver.gameObject.SetActive(true);

                    break;

                case PackType.RarePack_4:

                    bigCardPackBG_Gold.gameObject.SetActive(true);

                    break;

                case PackType.EpicPack_4:

                    bigCardPackBG_Rainbow.gameObject.SetActive(true);

                    break;
                case PackType.TutorialPack:

                    bigCardPackBG_Gold.gameObject.SetActive(true);

                    break;
                default:
                    break;
            }

        }
        #endregion

        // Reset must run before the next SetupPanel so that the previous card objects are returned
        // to the container.
        cards = new GameObject[pack.Length];

        for (int i = 0; i < cards.Length; i++)
        {
            cards[i] = InGameCardContainer.Instance.GetCard();
            // Each card starts at the pack anchor's x and y but at its own anchor's depth.
            // cardAnchors needs at least pack.Length entries.
            cards[i].transform.position = new Vector3(cardPackAnchor.transform.position.x,
                                                      cardPackAnchor.transform.position.y,
                                                      cardAnchors[i].position.z);

            cards[i].transform.parent = cardAnchors[i];
            cards[i].transform.localScale = new Vector3(1, 1, 1);

            GameCard card = cards[i].GetComponent<GameCard>();
            card.SetupCard(pack[i]);
            card.SetBtn(false, gameObject);
            card.SetComboColor(PlayerActivatorType.Count);
            card.SetNoComboBlockerActive(false);
            card.SetSelected(false);
            // Cards start face down with no animation, and RevealCards flips them later.
            card.FlipCard(false, 0f);
        }
    }

    void PlayPackOpenAnim()
    {

    }

    void TranslateCardsToAnchors()
    {
        // A lone card is not tweened and stays at the pack position.
        if (cards.Length > 1)
        {
            for (int i = 0; i < cards.Length; i++)
            {
                TweenController.Instance.TweenTransToPos(cards[i].transform, cardAnchors[i].position, cardRevealSpeed);
            }
        }
    }

    IEnumerator RevealCards()
    {
        for (int i = 0; i < cards.Length; i++)
        {
            // With 4 cards, the flips start at 0.25, 0.5, 0.75 and 1.0 seconds, each taking 0.35
            // seconds.
            yield return new WaitForSeconds(0.25f);

            cards[i].GetComponent<GameCard>().FlipCard(true, 0.35f);
        }
    }

    public void Reset()
    {
        ClearCards();

        bigCardPackBG_Bronze.gameObject.SetActive(false);
        bigCardPackBG_Silver.gameObject.SetActive(false);
        bigCardPackBG_Gold.gameObject.SetActive(false);
        bigCardPackBG_Rainbow.gameObject.SetActive(false);
        smallCardPackBG.gameObject.SetActive(false);
    }


    /// <summary>
    /// Returns each card to the shared container, leaving the array itself in place.
    /// </summary>
    void ClearCards()
    {
        for (int i = 0; i < cards.Length; i++)
        {
            InGameCardContainer.Instance.DestroyCard(cards[i]);
        }
    }
}
