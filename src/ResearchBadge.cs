/*
 * Shows a badge with the number of completed research items and hides it when there are none.
 */
using UnityEngine;

public class ResearchBadge : MonoBehaviour {
    public UILabel label;

	void Start () {
	
	}

    public void CheckForVisibility() {
        if (IsVisible()) {
            gameObject.SetActive(true);
        } else {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// When the count is positive this also writes it into the label, e.g. 3 shows "3". A count of
    /// zero leaves the label unchanged.
    /// </summary>
    public bool IsVisible() {
        int completedResearch = ComboResearchPanel.Instance.NumberOfCompletedResearch();

        if (completedResearch > 0) {
            label.text = completedResearch.ToString();
            return true;
        }

        return false;
    }
}
