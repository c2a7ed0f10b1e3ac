/*
 * Easing curves of AutoText's open and close moves.
 */
public enum Tweens { none, linear, fall, smooth }
