/*
 * Holds the serialized, inspector-edited data for playable characters and a few related gameplay
 * records. UdCharacterProgressionSettings is itself a character settings object, but its values
 * come from one of several entries. On each read of Name, Index, Price, the bonus fields and the
 * rest, it looks up the player's saved count of the family's token item. It then forwards the read
 * to the entry that count has unlocked. The remaining classes are plain serialized records with
 * get and set accessors, plus an index comparer and two dictionary types keyed by string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    /// <summary>
    /// One step of a progression: the character settings that become current once the player holds
    /// at least TokenUnlockCount tokens of the family.
    /// </summary>
    [Serializable]
    public class UdCharacterProgressionEntry
    {
        [SerializeField]
        int _tokenUnlockCount;

        [SerializeField]
        UdCharacterSettings _settings = new UdCharacterSettings();

        public UdCharacterSettings Settings
        {
            get
            {
                return _settings;
            }

            set
            {
                _settings = value;
            }
        }

        public int TokenUnlockCount
        {
            get
            {
                return _tokenUnlockCount;
            }

            set
            {
                _tokenUnlockCount = value;
            }
        }
    }

    /// <summary>
    /// Character settings that stand in for a whole family of characters. Most gameplay properties
    /// are overridden to read from currentUnlockedCharacter, so callers holding this object see
    /// whichever entry the player's tokens have reached. IAPId, IAPSprite and IAPLoc are not
    /// overridden and return this object's own serialized values.
    /// </summary>
    [Serializable]
    public class UdCharacterProgressionSettings : UdCharacterSettings
    {
        /// <summary>
        /// List order matters: currentUnlockedCharacter keeps the last qualifying entry in list
        /// order, and MaxTokenCount reads the last entry.
        /// </summary>
        [SerializeField]
        List<UdCharacterProgressionEntry> _entries = new List<UdCharacterProgressionEntry>();

        [SerializeField]
        UdCharacterTokenSettings _tokenSettings = new UdCharacterTokenSettings();
		[SerializeField]
		string _progressionFamilyName = string.Empty;

        public List<UdCharacterProgressionEntry> Entries {
            get { return _entries; }
            set { _entries = value; }
        }

        public UdCharacterTokenSettings TokenSettings {
            get { return _tokenSettings; }
            set { _tokenSettings = value; }
        }

        /// <summary>
        /// Recomputed on every read, so each property below queries player data and walks the list
        /// again. It starts from the first entry, so at least one entry must exist or the index
        /// access throws. It then keeps the last entry whose TokenUnlockCount is at or below the
        /// token count. With counts 0, 10 and 25 and 12 tokens held, entries 0 and 1 qualify and
        /// entry 1 wins. With counts 5 and 10 and 2 tokens held, none qualify and entry 0 is still
        /// returned.
        /// </summary>
        public UdCharacterSettings currentUnlockedCharacter
        {
            get
            {
                UdCharacterSettings currentCharacter = _entries[0].Settings;

                // The key is the family name followed by "_token", so a family named X reads the
                // count of item X_token.
                int totalTokens = UdPlayerData.Instance.NumItem (string.Format ("{0}_token", _progressionFamilyName));

                // There is no break, so a later entry with a lower threshold would replace an
                // earlier one; list order, not the largest threshold, decides the result.
                for (int i = 0; i < _entries.Count; ++i) {
                    if (_entries [i].TokenUnlockCount <= totalTokens) {
                        currentCharacter = _entries [i].Settings;
                    }
                }

                return currentCharacter;
            }
        }

        /// <summary>
        /// Searches the entries' own IdName values, not this object's overridden IdName, so it
        /// reports whether any character in the family matches, unlocked or not. The first match
        /// ends the scan, and an empty list returns false.
        /// </summary>
        public bool HasSettingsForCharacterID(string characterID) {
            bool characterFound = false;
            for (int i = 0; i < _entries.Count; ++i) {
                if (_entries [i].Settings.IdName == characterID) {
					characterFound = true;
					break;
				}
            }
            return characterFound;
        }

        /// <summary>
        /// Reads the threshold of the last entry, which is the highest only when entries are sorted
        /// ascending; an empty list throws ArgumentOutOfRangeException.
        /// </summary>
        public int MaxTokenCount() {
            return Entries [Entries.Count - 1].TokenUnlockCount;
        }

		public string ProgressionFamilyName
		{
			get
			{
				return _progressionFamilyName;
			}
			set
			{
				_progressionFamilyName = value;
			}
		}

        /// <summary>
        /// Only the getter is overridden, so assigning Name still runs the base setter, which
        /// writes a field this getter never reads; the same holds for each override below.
        /// </summary>
        public override string Name
        {
            get
            {
                return currentUnlockedCharacter.Name;
            }
        }

        public override int Index
        {
            get
            {
                return currentUnlockedCharacter.Index;
            }
        }

        public override CharacterPriceType PriceType
        {
            get
            {
                return currentUnlockedCharacter.PriceType;
            }
        }

        public override int Price
        {
            get
            {
                return currentUnlockedCharacter.Price;
            }
        }

        public override int Health
        {
            get
            {
                return currentUnlockedCharacter.Health;
            }
        }

        public override int StartHealth
        {
            get
            {
                return currentUnlockedCharacter.StartHealth;
            }
        }

        public override string Gun
        {
            get
            {
                return currentUnlockedCharacter.Gun;
            }
        }

        public override string characterSelectAnimation
        {
            get
            {
                return currentUnlockedCharacter.characterSelectAnimation;
            }
        }

        public override float ZombieModeMinutesDelay
        {
            get
            {
                return currentUnlockedCharacter.ZombieModeMinutesDelay;
            }
        }

        /// <summary>
        /// Because IdName also follows the unlocked entry, the identity this object reports changes
        /// as the player gains tokens.
        /// </summary>
        public override string IdName
        {
            get 
            {
                return currentUnlockedCharacter.IdName;
            }
        }

        public override CharacterBonusType BonusType
        {
            get
            {
                return currentUnlockedCharacter.BonusType;
            }
        }

        public override float BonusAmount
        {
            get
            {
                return currentUnlockedCharacter.BonusAmount;
            }
        }

        public override string BonusIcon
        {
            get
            {
                return currentUnlockedCharacter.BonusIcon;
            }
        }

        public override string BonusLoc
        {
            get
            {
                return currentUnlockedCharacter.BonusLoc;
            }
        }
    }

    [Serializable]
    public class UdCharacterSelectSettings
    {
        [SerializeField]
        bool _loopCarousel;

        [SerializeField]
        string _entryTemplate;


        public bool loopCarousel
        {
            get
            {
                return _loopCarousel;
            }
            set
            {
                _loopCarousel = value;
            }
        }

        public string entryTemplate
        {
            get
            {
                return _entryTemplate;
            }
            set
            {
                _entryTemplate = value;
            }
        }
    }

    [Serializable]
    public class UdCharacterSelectEntry
    {
        [KoAssetName("Assets/Prefabs/Characters/", ".prefab")]
        [SerializeField]
        string _characterName;

        public string characterName
        {
            get
            {
                return _characterName;
            }
            set
            {
                _characterName = value;
            }
        }
    }

    /// <summary>
    /// Base record for one character, edited in the inspector. Every property is virtual so
    /// UdCharacterProgressionSettings can redirect reads. The field initializers default to one
    /// health, one start health, a delay value of 60, coin pricing and no bonus.
    /// </summary>
    [Serializable]
    public class UdCharacterSettings
    {
        /// <summary>
        /// Numbering starts at 1, so TOKENS is 2 and PACK is 6, and 0 is not a named value. Unity
        /// stores enum fields as their numbers, so inserting or reordering members changes what
        /// saved assets mean.
        /// </summary>
        public enum CharacterPriceType
        {
            COINS = 1,
            TOKENS,
            IAP,
            UNAVAILABLE,
			NONE,
            PACK
        }

        /// <summary>
        /// Also numbered from 1, ending with NONE at 13, and the same storage rule applies.
        /// UdShield checks for SHIELD_DURATION to add BonusAmount to its duration.
        /// </summary>
        public enum CharacterBonusType
        {
            SHIELD_DURATION = 1,
            BOOMBOX_DURATION,
            DOUBLE_KILL_DURATION,
            ROLLER_BLADES_DURATION,
            MELEE_HIT_ADDITION,
            SCORE_MULTIPLIER_ADDITION,
            FREE_REVIVE,
            COIN_COLLECTED_MULTIPLIER,
            COINS_FROM_ZOMBIE_BONUS,
            MURDER_VAN_DURATION,
            ZOMBIE_BRAIN_METER_INCREASE,
            ZOMBIE_BRAINS_PER_HUMAN_INCREASE,
			NONE
        }

        [SerializeField]
        private string _name;

        [SerializeField]
        private int _index;

        [SerializeField]
        CharacterPriceType _priceType = CharacterPriceType.COINS;

        [SerializeField]
        int _price;

        [SerializeField]
        int _health = 1;

        [SerializeField]
        int _startHealth = 1;

        [SerializeField]
        string _gun;

        [SerializeField]
        string _characterSelectAnimation;

        [SerializeField]
        float _zombieModeMinutesDelay = 60;

        [SerializeField]
        string _idName;

        [SerializeField]
        CharacterBonusType _bonusType = CharacterBonusType.NONE;

        [SerializeField]
        float _bonusAmount;

        [SerializeField]
        string _bonusIcon = string.Empty;

        [SerializeField]
        string _bonusLoc = string.Empty;

		[SerializeField]
		string _iapId;

        [SerializeField]
        string _iapSprite;

		[SerializeField]
		string _iapLoc;

        public virtual string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public virtual int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        public virtual CharacterPriceType PriceType {
            get { return _priceType; }
            set { _priceType = value; }
        }

        public virtual int Price {
            get { return _price; }
            set { _price = value; }
        }

        public virtual int Health {
            get { return _health; }
            set { _health = value; }
        }

        public virtual int StartHealth
        {
            get
            {
                return _startHealth;
            }
            set
            {
                _startHealth = value;
            }
        }

        public virtual string Gun
        {
            get { return _gun; }
            set { _gun = value; }
        }

        public virtual string characterSelectAnimation
        {
            get { return _characterSelectAnimation; }
            set { _characterSelectAnimation = value; }
        }

        public virtual float ZombieModeMinutesDelay
        {
            get
            {
                return _zombieModeMinutesDelay;
            }
            set
            {
                _zombieModeMinutesDelay = value;
            }
        }

        public virtual string IdName
        {
            get 
            { 
                return _idName; 
            }
            set
            {
                _idName = value;
            }
        }

        public virtual CharacterBonusType BonusType
        {
            get
            {
                return _bonusType;
            }
            set
            {
                _bonusType = value;
            }
        }

        public virtual float BonusAmount
        {
            get { return _bonusAmount; }
            set
            {
                _bonusAmount = value;
            }
        }

        public virtual string BonusIcon
        {
            get
            {
                return _bonusIcon;
            }
            set
            {
                _bonusIcon = value;
            }
        }

        public virtual string BonusLoc
        {
            get
            {
                return _bonusLoc;
            }
            set
            {
                _bonusLoc = value;
            }
        }

		public virtual string IAPId
		{
			get
			{
				return _iapId;
			}
			set
			{
				_iapId = value;
			}
		}

		public virtual string IAPSprite
		{
			get
			{
				return _iapSprite;
			}
			set
			{
				_iapSprite = value;
			}
		}

		public virtual string IAPLoc
		{
			get
			{
				return _iapLoc;
			}
			set
			{
				_iapLoc = value;
			}
		}

    }

    /// <summary>
    /// Sorts ascending by Index; because Index is virtual, progression settings sort by their
    /// currently unlocked entry. A null argument throws NullReferenceException.
    /// </summary>
    public class UdCharacterSettingsComparer : IComparer<UdCharacterSettings>
    {
        public int Compare(UdCharacterSettings pFirst, UdCharacterSettings pSecond)
        {
            return pFirst.Index.CompareTo(pSecond.Index);
        }
    }


    /// <summary>
    /// These empty subclasses close the generic base over string keys, giving the serializer a
    /// non-generic type to store.
    /// </summary>
    [Serializable]
    public class UdCharacterSettingsDictionary : KoDictionaryBase<string, UdCharacterSettings>
    {

    }

    [Serializable]
    public class UdCharacterTokenSettingsDictionary : KoDictionaryBase<string, UdCharacterTokenSettings>
    {

    }

    /// <summary>
    /// Per-family token data, with defaults of a 0.02 drop chance, a total of 100 and the currency
    /// flag set.
    /// </summary>
    [Serializable]
    public class UdCharacterTokenSettings
    {
        [SerializeField]
        Sprite _icon;

        [SerializeField]
        string _characterName = string.Empty;

        [SerializeField]
        float _dropChance = 0.02f;

        [SerializeField]
        int _totalCount = 100;

		[SerializeField]
		bool _currencyToken = true;

        public string CharacterName
        {
            get
            {
                return _characterName;
            }
            set
            {
                _characterName = value;
            }
        }

        public Sprite Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
            }
        }

        public float DropChance
        {
            get
            {
                return _dropChance;
            }
            set
            {
                _dropChance = value;
            }
        }

        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                _totalCount = value;
            }
        }

		public bool CurrencyToken
		{
			get
			{
				return _currencyToken;
			}
			set
			{
				_currencyToken = value;
			}
		}
    }

	/// <summary>
	/// Default values are 10, 10 and 1.0, and nothing here checks StartRadius against Radius or
	/// requires a positive Duration.
	/// </summary>
	[Serializable]
	public class UdExplosionSettings
	{
		[SerializeField]
		private float _startRadius = 10.0f;

        [SerializeField]
        private float _radius = 10.0f;

        [SerializeField]
        private float _duration = 1.0f;

        public float StartRadius
        {
			get { return _startRadius; }
			set { _startRadius = value; }
		}

        public float Radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        public float Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }
    }

}
