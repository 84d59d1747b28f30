using System;
using System.Collections.Generic;

//The cards the player has discovered, by card name (saved to the cloud with BinaryFormatter)
[Serializable]
public class DiscoveredCards
{
	public Dictionary<string, bool> discovered = new Dictionary<string, bool>();
}
