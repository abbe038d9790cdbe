/*
 * Serializable data record for one murder-van upgrade part: its id, game-object name, type, bonus,
 * price and currency, plus in-app purchase id, sprite and localization fields. Each value is
 * exposed through a read/write property. UdMurderVanGun finds a part by comparing PartID
 * case-insensitively with its gun type name. It then uses PartGOName as the key into the gun
 * settings dictionary.
 */
namespace UndeadCityRun
{
    [System.Serializable]
    public class UdMurderVanPart
    {
        #region Editor Fields
        [UnityEngine.SerializeField]
        protected string _partID = string.Empty;
        [UnityEngine.SerializeField]
        protected string _partGOName = string.Empty;
        [UnityEngine.SerializeField]
        protected E_MurderVanPartType _partType;
        [UnityEngine.SerializeField]
        private float _bonusAmount;
        [UnityEngine.SerializeField]
        private int _priceAmount;
        /// <summary>
        /// Parts are priced in coins unless set otherwise.
        /// </summary>
        [UnityEngine.SerializeField]
        private UdCharacterSettings.CharacterPriceType _priceType = UdCharacterSettings.CharacterPriceType.COINS;

        /// <summary>
        /// The three purchase fields have no initializer, so a part constructed in code starts with
        /// them null.
        /// </summary>
        [UnityEngine.SerializeField]
        private string _iapId;
		[UnityEngine.SerializeField]
        private string _iapSprite;
		[UnityEngine.SerializeField]
        private string _iapLoc;

        #endregion

        #region Constructors
        /// <summary>
        /// Leaves every field at its initializer, so _partType holds the enum's default value.
        /// </summary>
        public UdMurderVanPart()
        {
        }

        public UdMurderVanPart(E_MurderVanPartType partType)
        {
            _partType = partType;
        }
        #endregion

        #region Properties
        public string PartID
        {
            set { _partID = value; }
            get { return _partID; }
        }

        public string PartGOName
        {
            set { _partGOName = value; }
            get { return _partGOName; }
        }

        public E_MurderVanPartType PartType
        {
            set { _partType = value; }
            get { return _partType; }
        }

        public float BonusAmount
        {
            set { _bonusAmount = value; }
            get { return _bonusAmount; }
        }

        public int PriceAmount
        {
            set { _priceAmount = value; }
            get { return _priceAmount; }
        }

        public UdCharacterSettings.CharacterPriceType PriceType
        {
            set { _priceType = value; }
            get { return _priceType; }
        }

        /// <summary>
        /// Only the three purchase properties are virtual, so a subclass can supply these values
        /// differently while the core part data stays fixed.
        /// </summary>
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
        #endregion
    }
}
