/*
 * Serializable dialogue data: a named Dialogue holds a list of DialogueString messages, each
 * pairing an id with its text, and the parameterless constructors fill in placeholder defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Dialogue
{
	
	public String dialogue;
	public List<DialogueString> messages;
	
	public Dialogue()
	{
		dialogue = "blank";
		messages = new List<DialogueString>();
	}
	
}

[Serializable]
public class DialogueString
{
	public String id;
	public String messageText;
	
	public DialogueString()
	{
		id = "None";
		messageText = "This is an empty message";
	}
	
	public DialogueString(String idString, String messageString)
	{
		id = idString;
		messageText = messageString;
	}
}
