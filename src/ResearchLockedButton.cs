/*
 * Forwards a hit to the target's ShowLockedResearchMessage, passing this button's level.
 * DontRequireReceiver avoids an error when no handler exists.
 */
using UnityEngine;

public class ResearchLockedButton : MonoBehaviour {
    public GameObject target;
    public int level;

    void ResearchLockedButtonHit() {
        target.SendMessage("ShowLockedResearchMessage", level, SendMessageOptions.DontRequireReceiver);
    }
}
