/*
 * Component of the score's "+" text.
 */
using UnityEngine;

public class plusAnim : MonoBehaviour {
}
