/*
 * Serializable holder for six shape values. The empty constructor keeps defaults, and the full one
 * sets every field.
 */
using UnityEngine;
using System;

[Serializable]
public class Table {
	public float taille;
	public float amplitude;
	public float frequence;
	public float decal;
	public float symetrie;
	public Schematic destforme;

	public Table(){

	}
	public Table(float tai, float amp, float frequ, float deca, float sym, Schematic forme){
		this.taille=tai;
		this.amplitude=amp;
		this.frequence=frequ;
		this.decal=deca;
		this.destforme=forme;
		this.symetrie=sym;
	}
}
