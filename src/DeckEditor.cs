using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// This class has a few functions.
/// Useful for loading and setting card data inside of decks.
/// Useful for reading/writing persistant user data information
/// (Things to make the first time only tutorials stuff possible).
/// Retrieve the user collection.
/// </summary>
public static class DeckEditor
{
    //When a deck is loaded by this editor it is stored here. This allows you to get the data at a later time.
    static RawDeck loadedDeck;

    static string currentDeckName = string.Empty;
    static Dictionary<string, RawDeck> _persistantDeckCache = new Dictionary<string, RawDeck>();


    /// <summary>
    /// Set up the decks editor with a deck name to open. The deck will be saved when any changes are made.
    /// </summary>
    /// <param name="deckName">Deck name.</param>
    public static void LoadDeck(string deckName)
    {
        loadedDeck = null;

        //If we have not saved any modifcations to this deck, load it from resources
        //else load the save from the device memory
        if(KeychainPrefs.HasKey("RainbowBots_HasEdittedDeck_" + deckName))
        {
            // The key is set on every save, so once a deck has been saved it is always read from
            // the persistent copy instead of the streaming assets one.
            loadedDeck = StorageConstants.DeserializeObjectFromPersistentStore<RawDeck>(Application.persistentDataPath + "/" + deckName);
        }
        else
        {
            loadedDeck = StorageConstants.DeserializeObjectFromStore<RawDeck>(Application.streamingAssetsPath + StorageConstants.relativePathDecks + deckName);
        }
        currentDeckName = deckName;
        
        // A failed read gives an empty deck with the requested name, so loadedDeck is never null
        // after this returns.
        if(loadedDeck == null)
        {
            loadedDeck = new RawDeck();
            loadedDeck.deckName = deckName;
        }
    }


    public static int GetCountOfNewCards()
    {
        return KeychainPrefs.GetInt("RAINBOWBOTS_CountOfNewCards", 0);
    }
    

    //Used by actual engine, slightly different from deck editor
    public static RawDeck GetLoadedDeck()
    {
        return loadedDeck;
    }

    public static bool PlayerOwns(string cardName, int quantity = 1)
    {
        int owned = 0;
        // The open deck is set aside while both decks are loaded and restored at the end;
        // currentDeckName is left as "PlayerCollection".
        RawDeck openDeck = loadedDeck;
        LoadDeck(GameConstants.MainUserDeckName);

        foreach(RawDeckCard c in loadedDeck.cardsInDeck)
        {
            if(c.cardName == cardName)
            {
                owned++;
            }
        }

        LoadDeck("PlayerCollection");

        foreach (RawDeckCard c in loadedDeck.cardsInDeck)
        {
            if (c.cardName == cardName)
            {
                owned++;
            }
        }

        loadedDeck = openDeck;
        // Copies in the main deck and in the collection are added together: one in each meets a
        // quantity of 2.
        return owned >= quantity;
    }

    public static void AddCardToPlayerCollection(string cardToAdd)
    {
        // After this the collection stays the loaded deck.
        LoadDeck("PlayerCollection");
        AddCardToDeck(cardToAdd);
        SaveDeckChanges();
    }



    /// <summary>
    /// v2018 Control deck changes through the FetchPersistantDeck/Replace methods so deck data can be held in memory between uses
    /// Pays no attention to editing the loaded deck.
    /// If you need two decks to be open at once, something to this effect is needed.
    /// </summary>
    /// <returns>The persistant deck.</returns>
    /// <param name="deckName">Deck name.</param>
    public static RawDeck FetchPersistantDeck(string deckName)
    {
        if(_persistantDeckCache.ContainsKey(deckName))
        {
            // The cached instance itself is returned, so edits to it are seen by every later fetch
            // even before it is saved.
            return _persistantDeckCache[deckName];
        }

        RawDeck deck = null;

        try
        {
            deck = null;

            if(KeychainPrefs.HasKey("RainbowBots_HasEdittedDeck_" + deckName))
            {
                deck = StorageConstants.DeserializeObjectFromPersistentStore<RawDeck>(Application.persistentDataPath + "/" + deckName);
            }
            else
            {
                deck = StorageConstants.DeserializeObjectFromStore<RawDeck>(Application.streamingAssetsPath + StorageConstants.relativePathDecks + deckName);
            }

        }
        catch(Exception e)
        {
            Debug.LogError("Failed to load deck " + deckName + ", error " + e.Message);
            // After an exception the deck keeps the constructor's "blank" name rather than
            // deckName, though it is cached under deckName.
            deck = new RawDeck();
        }

        if(deck == null)
        {
            deck = new RawDeck();
            deck.deckName = deckName;
        }

        // The ContainsKey check above keeps Add from throwing on a repeated name.
        _persistantDeckCache.Add(deckName, deck);

        return deck;
    }

    /// <summary>
    /// v2018 Control deck changes through the FetchPersistantDeck/Replace methods so deck data can be held in memory between uses
    /// A mulit deck version of save
    /// </summary>
    /// <param name="deck">Deck.</param>
    public static void ReplaceDeck(RawDeck deck)
    {
        SaveDeckChanges(deck);
    }


    /// <summary>
    /// Adds to the currently open deck.
    /// </summary>
    /// <param name="cardToAdd">Card to add.</param>
    public static void AddCardToDeck(string cardToAdd, int level = 1, float valThroughLevel = 0f, bool movedFromDeck = false)
    {
        if(loadedDeck == null)
        {
            return;
        }

        RawDeckCard newCard = new RawDeckCard();
        newCard.cardName = cardToAdd;
        newCard.level = level;
        newCard.valThroughLevel = valThroughLevel;

        loadedDeck.cardsInDeck.Add(newCard);

        //Update new cards if needed
        if(loadedDeck.deckName == "PlayerCollection")
        {
            // Cards added to the collection count as new unless they were moved in from another
            // deck.
            if(!movedFromDeck)
            {
                AddToNewCards(newCard.cardName);
            }
        }

        // The card is marked discovered whichever deck it went into.
        CardContainer.Instance.CardDiscovered(cardToAdd, true);
    }


    /// <summary>
    /// Overload for adding an already made rawdeckcard
    /// </summary>
    /// <param name="card"></param>
    public static void AddCardToDeck(RawDeckCard card)
    {
        if (loadedDeck == null)
        {
            return;
        }

        loadedDeck.cardsInDeck.Add(card);

        //Update new cards if needed
        if (loadedDeck.deckName == "PlayerCollection")
        {        
           // This overload always counts collection cards as new.
           AddToNewCards(card.cardName);
        }

        CardContainer.Instance.CardDiscovered(card.cardName, true);
    }

    public static void AddToNewCards(string cardName)
    {
        //The deck maintains a metric of the number of new cards, needed for the book reward presentation perhaps.
        int countNewCards = KeychainPrefs.GetInt("RAINBOWBOTS_CountOfNewCards", 0);
        countNewCards++;
        KeychainPrefs.SetInt("RAINBOWBOTS_CountOfNewCards", countNewCards);

        //Each card is space spereated in a string in keychain.
        string newCardNames = KeychainPrefs.GetString(DataKeys.NEW_DECK_CARDS_KEY, string.Empty);
        // Names are appended with a leading space: empty becomes " A", then " A B", so a name
        // containing a space would read back as two.
        newCardNames += " " + cardName;
        KeychainPrefs.SetString(DataKeys.NEW_DECK_CARDS_KEY, newCardNames);
    }

    /// <summary>
    /// Removes a card from a deck, as selected when clicking on a card in the togglable list
    /// </summary>
    /// <param name="cardToRemove">Card to remove.</param>
    public static void RemoveCardFromDeck(string cardToRemove, int level = 0, float valThroughLevel = -1f)
    {
        if (loadedDeck == null)
        {
            return;
        }

        foreach (RawDeckCard c in loadedDeck.cardsInDeck)
        {
            if (c.cardName == cardToRemove)
            {
                // Level 0 or valThroughLevel -1 means match by name only; an exact match needs
                // both given. Only the first matching card is removed.
                if (level != 0 && valThroughLevel != -1f)
                {
                    if (c.level == level && c.valThroughLevel == valThroughLevel)
                    {
                        // The break right after Remove is needed, since continuing the foreach
                        // over a changed list throws.
                        loadedDeck.cardsInDeck.Remove(c);
                        break;
                    }
                }
                else
                {
                    loadedDeck.cardsInDeck.Remove(c);
                    break;
                }
            }
        }

    }

    //Clears an deck entirely
    public static void EmptyDeck()
    {
        // Needs a loaded deck; a null loadedDeck throws here.
        loadedDeck.cardsInDeck.Clear();
    }

    //Removes a card from deck using the extended info.
    public static void RemoveCardFromDeck(RawDeckCard card)
    {
        // Removes by reference, so the very RawDeckCard object held in the list is needed.
        loadedDeck.cardsInDeck.Remove(card);
    }

    /// <summary>
    /// Gets the currently loaded deck size.
    /// Used by the deck editor to generate the Scroll UIPanel
    /// </summary>
    /// <returns>The currently loaded deck size.</returns>
    public static int GetCurrentlyLoadedDeckSize()
    {
        if(loadedDeck == null)
        {
            return 0;
        }
        int toReturn = loadedDeck.cardsInDeck.Count;

        return toReturn;
    }

    /// <summary>
    /// Gets the Count of cards by name in the current deck.
    /// Used to ensure proper deck rules are followed before starting a match
    /// </summary>
    /// <returns>The count of card in current deck.</returns>
    /// <param name="name">Name.</param>
    public static int GetCountOfCardInCurrentDeck(string name)
    {
        if(loadedDeck == null)
        {
            return 0;
        }
        int toReturn = 0;

        foreach(RawDeckCard c in loadedDeck.cardsInDeck)
        {
            if(c.cardName == name)
            {
                toReturn++;
            }
        }

        return toReturn;
    }



    /// <summary>
    /// Overwrite the loaded deck with passed arguments
    /// </summary>
    /// <param name="starterDeckData"></param>
    public static void OverwriteLoadedDeckContents(RawDeck starterDeckData)
    {
        EmptyDeck();

        for(int i = 0; i < starterDeckData.cardsInDeck.Count; i++)
        {
            // The RawDeckCard overload is used, so entries are shared with starterDeckData and,
            // when the collection is loaded, each one counts as a new card.
            AddCardToDeck(starterDeckData.cardsInDeck[i]);
        }
    }
    
    /// <summary>
    /// Overwrites the currently open deck to storage.
    /// Should be called by the deck editor when changes are made.
    /// </summary>
    public static void SaveDeckChanges()
    {
        if(loadedDeck != null)
        {
            SaveDeckChanges(loadedDeck);
        }
        else
        {
            Debug.Log("Called save but no loaded deck");
        }
    }


    /// <summary>
    /// Save a raw deck.
    /// </summary>
    /// <param name="deck"></param>
    static void SaveDeckChanges(RawDeck deck)
    {
        if(deck == null)
        {
            return;
        }

        //We have a cached deck to flush!
        if(_persistantDeckCache.ContainsKey(deck.deckName) || deck.deckName == GameConstants.MainUserDeckName || deck.deckName == "PlayerCollection")
        {
            // The main deck and the collection always go into the cache on save; other decks only
            // replace an entry that already exists.
            _persistantDeckCache[deck.deckName] = deck;
        }

        // The file is named after deck.deckName, so a deck with a different name is saved to a
        // different file.
        StorageConstants.SerializeAndStoreObject(deck, Application.persistentDataPath + "/" + deck.deckName);

        //Change the keychain saying base resources load doesnt have to happen anymore.
        KeychainPrefs.SetInt("RainbowBots_HasEdittedDeck_" + deck.deckName, 1);
    }

}


/// <summary>
/// The raw deck.
/// This class is used by the deck editor to represent a deck.
/// The deck editor serializes and deserializes these objects in XML.
/// </summary>
[Serializable]
public class RawDeck
{
    //The name of the deck
    public string deckName;

    //The cards in the deck (card names) (duplicates ok)
    public List<RawDeckCard> cardsInDeck;

    //Truly bare constructor
    public RawDeck()
    {
        // The name "blank" stays unless the caller sets deckName.
        deckName = "blank";
        cardsInDeck = new List<RawDeckCard>();
    }
}


[Serializable]
public class RawDeckCard
{
    public string cardName;
    public int level;
    public float valThroughLevel;

    public RawDeckCard()
    {
        cardName = "blank";
        level = 0;
        valThroughLevel = 0;
    }

    public RawDeckCard(string n, int l)
    {
        cardName = n;
        // valThroughLevel keeps its default of 0.
        level = l;
    }
}
