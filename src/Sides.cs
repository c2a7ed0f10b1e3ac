/*
 * Corners of a grid cell, as TableGenerator.ModPos places its four vertices.
 */
public enum Sides { botleft, botright, topright, topleft }
