/*
 * Serializable container whose only data is the string list inventaire.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class SaveInventory
{
	public List<string> inventaire;
	
	
}
