/*
 * Table shapes, in the order of TableGenerator.GetBordPos's cases; mixing blends them.
 */
public enum Schematic { normal, cercle, pointe, eclate, destructure, coussin, deform, eclatecercle, geometrique, gaps, gapscercle, squeeze, warzone, mixing }
