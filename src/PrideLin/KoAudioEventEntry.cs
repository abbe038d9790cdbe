/*
 * Defines audio database entries: a base class with a per-frame cooldown coroutine, and an event
 * entry that groups weighted audio IDs by character name. After the serialized charAudioList is
 * filled, initializeDictionary normalises the weights per character and builds the character-to-ID
 * lookup. getRandomAudioID then reads that lookup to pick one ID by cumulative weight, gated by
 * the cooldown flag and a validation chance.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace PrideLin
{
	#region KoAudioEntry Class
	/// <summary>
	/// This is the base of all audio entries in the editor.
	/// Keeps track of important audio info like cooldowns.
	/// </summary>
	public class KoAudioEntry
	{
		/// <summary>
		/// GUID of the sound event.
		/// </summary>
		public string soundName;
		public float maxCooldown;
		public string cooldownGroup = string.Empty;

		/// <summary>
		/// Runtime-only state, kept out of serialization. UpdateCooldown sets and clears it, and
		/// getRandomAudioID reads onCooldown to block picks.
		/// </summary>
		[NonSerialized]
		public bool onCooldown = false;
		[NonSerialized]
		public float currentCooldown = 0f;

		/// <summary>
		/// Cached log prefix.
		/// </summary>
		protected string logPrefix;

		/// <summary>
		/// Constructs the audio entry base class.
		/// </summary>
		public KoAudioEntry()
		{
			// Uses the runtime type name, so a derived entry such as KoAudioEventEntry gets its
			// own name in the prefix.
			logPrefix = "<color=#F0A804>[" + GetType().Name + "]</color> ";
		}

		/// <summary>
		/// Updates cooldown status.
		/// </summary>
		/// <returns>The cooldown.</returns>
		public IEnumerator UpdateCooldown()
		{
			onCooldown = true;
			// Runs as a coroutine that adds Time.deltaTime each frame until maxCooldown is
			// reached. With maxCooldown of 0 or less the loop body never runs, and the flag is
			// cleared on the first step.
			while (currentCooldown < maxCooldown)
			{
				currentCooldown += Time.deltaTime;
				yield return null;
			}

			// Resetting to zero lets the next cooldown run count up from the start.
			currentCooldown = 0f;
			onCooldown = false;
		}

		/// <summary>
		/// Gets the current cooldown for this sound clip.
		/// </summary>
		/// <returns>The cooldown for this event.</returns>
		public float GetCooldown()
		{
			return currentCooldown;
		}
	}
#endregion

	#region KoRandomAudio Class
	[Serializable]
	public class KoWeightedAudio
	{
		public float weightPercentage;
		public float delay;
		public float volume;
		public float pitch;
		public string characterName = string.Empty;
		public string audioID = string.Empty;
		/// <summary>
		/// Weight relative to the other entries with the same characterName. calcWeights turns it
		/// into weightPercentage, so weights 1 and 3 give 0.25 and 0.75.
		/// </summary>
		public float weight = 1;
	}
	public class KoRandomAudioInfo
	{
		public float weightPercentage;
		/// <summary>
		/// Nullable so that a zero in the serialized entry can stay unset (null) after
		/// initializeDictionary.
		/// </summary>
		public float? delay;
		public float? volume;
		public float? pitch;

	}
	#endregion

	/// <summary>
	/// This is one entry of the global audio database.
	/// It has a list of names of audio events that were obtained
	/// through the audio editor.
	/// </summary>
	[Serializable]
	public class KoAudioEventEntry : KoAudioEntry
	{
		public const string FIELD_EVENT_VALIDATION = "eventvalidation";
		public const string FIELD_EVENT_PRIORITY = "eventpriority";
		public const string FIELD_EVENT_COOLDOWN = "cooldown";
		public const string FIELD_COOLDOWNGROUP = "cooldownGroup";
		public const string FIELD_AUDIO_IDS = "audioids";

		public float validation;
		public float priority;
		public string mixer = string.Empty;
		[SerializeField]
		public List<KoWeightedAudio> charAudioList = new List<KoWeightedAudio>();
		/// <summary>
		/// Maps characterName to audioID to info. It is filled only by initializeDictionary.
		/// </summary>
		public Dictionary<string, Dictionary<string, KoRandomAudioInfo>> charactersAudio = new Dictionary<string, Dictionary<string, KoRandomAudioInfo>>();
		#region this functionality will allow us to select a random audio event from a list of audio event names
		public void initializeDictionary()
		{
			// Weights must be normalised before weightPercentage is copied below; otherwise the
			// values already stored in the list would be used.
			calcWeights();
			for (int i = 0; i < charAudioList.Count; i++)
			{
				Dictionary<string, KoRandomAudioInfo> tmp;
				KoRandomAudioInfo info = new KoRandomAudioInfo();
				info.weightPercentage = charAudioList[i].weightPercentage;
				// A value of 0 counts as unset and leaves the nullable field null.
				if (charAudioList[i].delay != 0)
				{
					info.delay = charAudioList[i].delay;
				}
				if (charAudioList[i].volume != 0)
				{
					info.volume = charAudioList[i].volume;
				}
				if (charAudioList[i].pitch != 0)
				{
					info.pitch = charAudioList[i].pitch;
				}
				if (charactersAudio.TryGetValue(charAudioList[i].characterName, out tmp))
				{
					if (tmp.ContainsKey(charAudioList[i].audioID))
					{
						// Dictionary.Add throws on a duplicate key, so after this log the next
						// line raises an ArgumentException and ends the loop.
						Debug.LogError("Repeat: " + charAudioList[i].characterName + " " +  charAudioList[i].audioID);
					}
					tmp.Add(charAudioList[i].audioID, info);
					charactersAudio[charAudioList[i].characterName] = tmp;
				}
				else
				{
					tmp = new Dictionary<string, KoRandomAudioInfo>();
					tmp.Add(charAudioList[i].audioID, info);
					charactersAudio.Add(charAudioList[i].characterName, tmp);
				}
			}
		}
		public void calcWeights()
		{
			Dictionary<string, float> totalWeightDictionary = new Dictionary<string, float>();

			for (int i = 0; i < charAudioList.Count; i++)
			{
				// The first pass sums weights per characterName, and the second divides each
				// weight by its character's total. Each character's percentages therefore add up
				// to 1. If all of a character's weights are zero, the results are NaN.
				if (totalWeightDictionary.ContainsKey(charAudioList[i].characterName))
				{
					totalWeightDictionary[charAudioList[i].characterName] += charAudioList[i].weight;
				}
				else
				{
					totalWeightDictionary.Add(charAudioList[i].characterName, charAudioList[i].weight);
				}
			}

			for (int i = 0; i < charAudioList.Count; i++)
			{
				charAudioList[i].weightPercentage = charAudioList[i].weight / totalWeightDictionary[charAudioList[i].characterName];
			}
		}
		public string getRandomAudioID(string character, out KoRandomAudioInfo extraInfo)
		{
			string randomAudioID = string.Empty;
			extraInfo = null;
			Dictionary<string, KoRandomAudioInfo> characterAudios;
			// A pick needs all four checks to pass: no cooldown, a chance roll, a non-empty
			// character and a character in the lookup. For the roll, a validation of 1 always
			// passes and 0.3 passes about 30% of the time. If any check fails, the empty string
			// and null info are returned.
			if (!onCooldown && validation >= UnityEngine.Random.value && !string.IsNullOrEmpty(character)&& charactersAudio.TryGetValue(character, out characterAudios))
			{
				float randomPosition = UnityEngine.Random.value;
				float weightSum = 0;
				// The pick is cumulative. With percentages 0.25 then 0.75 and a roll of 0.4, the
				// sum 0.25 stays below the roll and 1.0 reaches it, so the second ID is chosen.
				foreach (var item in characterAudios)
				{
					weightSum += item.Value.weightPercentage;
					if (weightSum >= randomPosition)
					{
						randomAudioID = item.Key;
						extraInfo = item.Value;
						break;
					}
				}
			}
			return randomAudioID;
		}
		#endregion
	}
}
