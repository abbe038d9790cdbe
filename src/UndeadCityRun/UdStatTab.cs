/*
 * Fills one stats row, doing nothing until player data is initialized. The camel-case stat key
 * becomes spaced words for the label, and the player's value for that stat is shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UndeadCityRun
{
	public class UdStatTab : MonoBehaviour
	{
		[SerializeField]
		private Text nameText = null;

		[SerializeField]
		private Text valueText = null;

		public void initializeTab(string newStat)
		{
			if(UdPlayerData.Instance != null && UdPlayerData.Instance.Initialized)
			{
				string newName = string.Empty;
				bool firstLetter = true;
				foreach(char thisChar in newStat)
				{
					// Puts a space before each capital except the first character: "ZombiesKilled"
					// becomes "Zombies Killed".
					if(char.IsUpper(thisChar) && (!firstLetter))
					{
						newName += " " + thisChar;
					}
					else
					{
						newName += thisChar;
					}
					
					if(firstLetter)
					{
						firstLetter = false;
					}
				}
				nameText.text = newName;
				
				valueText.text = UdPlayerData.Instance.getStatVal(newStat).ToString();
			}
		}
	}
}
