/*
 * Serializable group of inspector-set UI references: a container object, an icon and four texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ConflictEntry
{
	public GameObject conatiner;
	public Image characterIcon;
	public Text coins;
	public Text medKits;
	public Text Character;
	public Text Time;
}
