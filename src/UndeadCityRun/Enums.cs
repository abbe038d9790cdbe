/*
 * Declares the enumerations the game uses to classify weapons by grip, zombies by kind, and weapon
 * impact sounds by material or object.
 */
namespace UndeadCityRun
{
	public enum E_WeaponType
	{
		OneHanded,
		TwoHanded
	}


	public enum E_ZombieType
	{
		Regular,
		Runner,
		Tall,
		Armor,
		Shooter,
		Fly,
		Crawler,
		Van,
		Military
	}


	public enum E_WeaponSound
	{
		/// <summary>
		/// Each sound has an explicit number, so reordering members keeps their numeric values
		/// unchanged.
		/// </summary>
		Default = 0,
		Wood = 1,
		HollowMetal = 2,
		SolidMetal = 3,
		LightMetal = 4,
		Glass = 5,
		Plastic = 6,
		Rubber = 7,
		Chainsaw = 8,
		ShoppingCart = 9,
		Lawnmower = 10,
		OfficeChair = 11,
		Wheelchair = 12,
		Trophy = 13,
		Crowbar = 14,
		Weight = 15,
		Lamp = 16,
		Guitar = 17,
		Rollingpin = 18,
		Cloth = 19,
		Blade = 20,
		Tennis = 21,
		ElectricGuitar = 22,
		Cactus = 23,
		Mallet = 24,
		Trombone = 25,
		Sledge = 26,
		Mailbox = 27,
	}
}
