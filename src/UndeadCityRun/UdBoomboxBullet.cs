/*
 * A bullet that always kills instantly and hits at the head; its special death comes from a
 * playlisted random number built from 6 and 7.
 */
using PrideLin;
using UnityEngine;

namespace UndeadCityRun
{
    public class UdBoomboxBullet : UdBulletBase
    {
	    protected static KoPlaylistedRandomNumber _randomBoomboxDeath = new KoPlaylistedRandomNumber(6, 7);

		public override int SpecialDeath		{ get { return _randomBoomboxDeath.Next(); } }
		public override E_ImpactPosition ImpactPosition	{ get { return E_ImpactPosition.Head; } }
		public override bool InstantKill	    { get { return true; } }
    }
}
