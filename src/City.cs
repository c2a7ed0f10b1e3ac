/*
 * A table's city: its name and the id of its colour sequence.
 */
using System;

[Serializable]
public class City {
	public string name;
	public int pid;
}
