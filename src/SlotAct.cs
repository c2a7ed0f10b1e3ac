/*
 * Swaps this object's SpriteRenderer sprite between the assigned on and off sprites.
 */
using UnityEngine;

public class SlotAct : MonoBehaviour {
	public Sprite onSprite;
	public Sprite offSprite;

	public void On() {
		GetComponent<SpriteRenderer>().sprite = onSprite;
	}

	public void Off() {
		GetComponent<SpriteRenderer>().sprite = offSprite;
	}
}
