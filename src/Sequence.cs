/*
 * Colours of a run of tables, ids minId to minId + sequLength - 1.
 */
using UnityEngine;
using System;

[Serializable]
public class Sequence {
	public Color colBord;
	public Color colTable;
	public int minId;
	public int sequLength;
}
