using System.Collections.Generic;

public class Measure_Node
{
	public int measureId;
	/// <summary>
	/// Both note lists start empty, never null, until something reassigns them.
	/// </summary>
	public List<string> sharpNoteLisst = new List<string>();
	public List<string> flatNoteLisst = new List<string>();
	public int noteCount; 
	public int divisions;
	public int firstNoteId;
	public int lastNoteId;
	public bool nextIsBrokenChord;
	/// <summary>
	/// Stays null until assigned, since the constructor sets nothing.
	/// </summary>
	public string modeName;
	public bool nextMayBeMore;
	public bool isTuplet;
	
	public Measure_Node()
	{
	}
}
