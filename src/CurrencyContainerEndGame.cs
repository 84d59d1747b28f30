/*
 * Holds the labels and icon sprite for one currency readout, with no logic.
 */
using UnityEngine;

public class CurrencyContainerEndGame : MonoBehaviour
{
	public UILabel currencyAddedAmnt;
	public UILabel totalCurrencyAmnt;
	public UILabel currencyTitle;
	public UISprite currencySprite;

}
