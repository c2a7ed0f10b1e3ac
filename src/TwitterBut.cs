/*
 * Derives from TapAct without adding or overriding any members.
 */
using UnityEngine;

public class TwitterBut : TapAct {

}
