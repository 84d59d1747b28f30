/*
 * Turns the left and right edge colliders of a card on or off separately.
 */
using UnityEngine;

public class CardEdgeColliderControl : MonoBehaviour {
	public Collider leftCollider;
	public Collider rightCollider;
	
	public void SetCollidersActive(bool LCollider, bool RCollider) {
		leftCollider.enabled = LCollider;
		rightCollider.enabled = RCollider;
	}
}
