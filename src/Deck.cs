using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Deck keeps track of a standard MtG format Deck, with a list of cards in deck, a list of cards
/// in the hand, and a list of card in discard.
/// 
/// This class should be responcible for all logic in this regards.
/// </summary>
public class Deck
{
    //This represents the deck as edited in the Deck Editor
    public RawDeck rawDeck;

    // This represets the list of cards that will need to be set up using card_info prefabs
    public int maxCardsInHand = 5;

    public List<CardInfo> cardsInDeck = new List<CardInfo>();
    public List<CardInfo> cardsInDiscard = new List<CardInfo>();
    public List<CardInfo> cardsInHand = new List<CardInfo>();

    //This is here to track the last card discarded and activated this turn.
    public List<CardInfo> lastPlayed = new List<CardInfo>();
    /// <summary>
    /// Parallel to lastPlayed: entry i is true when lastPlayed[i] was discarded and false when it
    /// was played, so both lists must always be added to and cleared together.
    /// </summary>
    public List<bool> lastPlayedWasDiscard = new List<bool>();


    /// <summary>
    /// This constructs a modified MtG format Deck from the 3 lists. This is used when loading a deck their is a net connected to,
    /// a deck in a replay, or a deck already made by an in process battle.
    /// </summary>
    /// <param name="deckCards"> Cards not in your hand or in discard </param>
    /// <param name="discardCards"> Cards already activated </param>
    /// <param name="handCards"> Cards in hand up to 5 </param>
    public Deck(List<CardInfo> deckCards, List<CardInfo> discardCards, List<CardInfo> handCards, List<CardInfo> lastPlayedCards, List<bool> lastCardDiscarded)
    {
        // Each list is copied, so draws and discards here never change the caller's lists; a null
        // argument throws.
        cardsInDeck = new List<CardInfo>(deckCards);
        cardsInDiscard = new List<CardInfo>(discardCards);
        cardsInHand = new List<CardInfo>(handCards);
        lastPlayed = new List<CardInfo>(lastPlayedCards);
        lastPlayedWasDiscard = new List<bool>(lastCardDiscarded);

        // Only the draw pile is shuffled; hand, discard and last-played keep the order given.
        // Shuffle does nothing during the tutorial match sequence.
        cardsInDeck.Shuffle();
    }


    /// <summary>
    /// Constructs a deck for Diablo or Player testing.
    /// Uses the RawDeck format a deck editor passes in (or most likely, defualts to the dropdown "main" option)
    /// and makes necerrary CardInfo objects to fill in the rest of the info from the resources folder.
    /// </summary>
    /// <param name="deckName"></param>
    public Deck(string deckName)
    {
        DeckEditor.LoadDeck(deckName);
        rawDeck = DeckEditor.GetLoadedDeck();

        // A null deck is only logged; SetupCards then adds nothing, leaving an empty draw pile.
        if (rawDeck == null)
        {
            Debug.LogError("Unable to load any kind of deck from Resources");
        }

        SetupCards();
    }

    /// <summary>
    /// Used for the enemy deck loading, receives a RawDeck so it doesnt have to be written to disk for just this load.
    /// </summary>
    /// <param name="rDeck"></param>
    public Deck(RawDeck rDeck)
    {
        rawDeck = rDeck;

        if (rawDeck == null)
        {
            Debug.LogError("Unable we were somehow passed a null deck");
        }

        SetupCards();
    }

    //The default constructor is abstracted here.
    private Deck()
    {

    }

    //Used mostly for tutorial purposes.
    public void SlideCardsInHandToNewPosition()
    {
        //Loop thought the last cards with physisical objects,
        for (int i = cardsInHand.Count - 1; i >= 0; i--)
        {
            //If a card was discarded or any reason we dont have that card anymore, we have to move
            // Every card "to the left," to occupy null space
            if (cardsInHand[i] == null)
            {
                // Pulls the nearest non-null card below i up into slot i. Count never changes and
                // cards keep their order, gathering at the high end: [A, null, B, null] becomes
                // [null, null, A, B].
                for (int locationScanner = i; locationScanner >= 0; locationScanner--)
                {

                    if (cardsInHand[locationScanner] != null)
                    {

                        cardsInHand[i] = cardsInHand[locationScanner];
                        cardsInHand[locationScanner] = null;
                        break;
                    }

                }
            }
        }
    }

    //Sets up all the cards
    //From: Rawdeck,to: deck
    void SetupCards()
    {
        if (rawDeck != null)
        {
            for (int i = 0; i < rawDeck.cardsInDeck.Count; i++)
            {
                if (rawDeck.cardsInDeck[i] != null)
                {
                    CardInfo newCard = new CardInfo();

                    //Gets a COPY of the card from the container, null if DNE
                    CardInfo containerCard = CardContainer.Instance.GetCard(rawDeck.cardsInDeck[i].cardName);

                    // A name the container does not know is skipped, so cardsInDeck can end up
                    // shorter than rawDeck.cardsInDeck.
                    if (containerCard != null)
                    {

                        newCard.cardTex = containerCard.cardTex;
                        newCard.cardId = containerCard.cardId;
                        newCard.card = containerCard.card;
                        newCard.cardType = containerCard.cardType;

                        if (newCard != null)
                        {
                            // Level data comes from the raw entry, not the container, so two
                            // copies of the same card can differ in level.
                            newCard.cardLevel = rawDeck.cardsInDeck[i].level;
                            newCard.valThroughLevel = rawDeck.cardsInDeck[i].valThroughLevel;
                            newCard.rawDeckCard = rawDeck.cardsInDeck[i];

                            cardsInDeck.Add(newCard);
                        }

                    }
                }
            }
        }
    }

    //Used when a fight is over, but, the battle begets another round
    //All cards go back into the deck, you know, all 3 lists.
    public void ResetAndReshuffleCards()
    {
        // Hand and discard go back on the draw pile and last-played tracking is cleared, so
        // nothing carries into the next round.
        for (int i = 0; i < cardsInHand.Count; i++)
        {
            cardsInDeck.Add(cardsInHand[i]);
        }
        cardsInHand.Clear();


        for (int i = 0; i < cardsInDiscard.Count; i++)
        {
            cardsInDeck.Add(cardsInDiscard[i]);
        }
        cardsInDiscard.Clear();

        lastPlayed.Clear();
        lastPlayedWasDiscard.Clear();

        cardsInDeck.Shuffle();
    }

    //Copies a deck exactly #ItsMeDeck
    public Deck Copy()
    {
        // The lists are new but hold the same CardInfo objects; rawDeck is not copied and
        // maxCardsInHand goes back to its default.
        Deck toReturn = new Deck();

        toReturn.cardsInDeck.AddRange(cardsInDeck);
        toReturn.cardsInDiscard.AddRange(cardsInDiscard);
        toReturn.cardsInHand.AddRange(cardsInHand);
        toReturn.lastPlayed.AddRange(lastPlayed);
        toReturn.lastPlayedWasDiscard.AddRange(lastPlayedWasDiscard);

        return toReturn;
    }

    //Pretty standard ensure there is 5 cards in your hand draw command
    public void DrawMaxCardsIntoHand()
    {
        //Shuffle
        cardsInDeck.Shuffle();

        //Draw
        if (cardsInDeck.Count > 0)
        {
            // Stops when the hand reaches maxCardsInHand or the draw pile runs out; a hand already
            // at or over the limit draws nothing.
            while (cardsInHand.Count < maxCardsInHand)
            {
                //Draw a card from the deck and put it in the hand
                if (DrawRandomCard() == null)
                {
                    break;
                }
            }
        }
    }

    //The big one, random chance based on weights.
    public CardInfo DrawRandomCard()
    {
        CardInfo toReturn = null;



        //Shuffle
        if (cardsInDeck.Count > 0)
        {
            cardsInDeck.Shuffle();

            // After the shuffle the first entry is a random card; during the tutorial match
            // sequence the shuffle is skipped and cards come off in list order.
            CardInfo cardDrawn = cardsInDeck[0];

            //Move card from deck to hand
            cardsInHand.Add(cardDrawn);
            cardsInDeck.RemoveAt(0);

            toReturn = cardDrawn;
        }
        
        return toReturn;
    }

    //Discard a card in a standard MtG format
    public void DiscardCard(CardInfo discarded)
    {
        // Remove drops only the first matching entry; a card not in hand still goes to discard.
        cardsInHand.Remove(discarded);
        cardsInDiscard.Add(discarded);

        //Track for those show after, they should discard correctly
        lastPlayed.Add(discarded);
        lastPlayedWasDiscard.Add(true);
    }

    //Play a card in a MtG format
    public void PlayCard(CardInfo played)
    {
        cardsInHand.Remove(played);
        cardsInDiscard.Add(played);

        //Track for those show after, they should discard correctly
        lastPlayed.Add(played);
        lastPlayedWasDiscard.Add(false);
    }

    //Clear moved card arrays
    public void ClearLastPlayed()
    {
        lastPlayed.Clear();
        lastPlayedWasDiscard.Clear();
    }

    //Reactivate Discarded cards for a WHOA WHAT'S THIS powerup
    void ReactivateDiscardedCards()
    {
        // Only the discard returns; the hand is left as it is.
        cardsInDeck.AddRange(cardsInDiscard);
        cardsInDiscard.Clear();
        cardsInDeck.Shuffle();
    }

    
}
