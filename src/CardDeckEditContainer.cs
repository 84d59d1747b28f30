/*
 * Sends a card pick to one of several panels, depending on which mode flag is set on this
 * container.
 */
using UnityEngine;

public class CardDeckEditContainer : MonoBehaviour {
	public GameCard gameCard;
	public bool inUpgrade = false;
	public bool inResearch = false;
	public bool inOptimize = false;
	public bool inArchive = false;
	
	
	public void CardSelected(int id)
	{
		// Only the first true flag is used, in this order: upgrade, research, optimize, archive.
		// If no flag is set, the pick goes to the deck editor.
		if(inUpgrade)
		{
			UpgradePanel.Instance.SelectCard(gameCard, this.gameObject);
		}
		else if(inResearch)
		{
            ResearchSelectPanel.Instance.CardSelected(gameCard, this.gameObject);
		}
		else if(inOptimize)
		{
			DeckOptimizerPanel.Instance.SelectCard(gameCard, this.gameObject);
		}
		else if(inArchive) {
			ArchivePanel.Instance.SelectCard(gameCard, this.gameObject);
		}
		else
		{
			InGameDeckEditorPanel.Instance.SwitchCardContainer(gameCard, this.gameObject);
		}
	}
	
}
