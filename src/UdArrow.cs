/*
 * Crossbow arrows share one static shot counter. Each Shoot spends a shot, and when the counter
 * reaches zero it asks the character's gun to drop; Drop resets the counter from the gameplay
 * settings. An arrow that hits a zombie sticks to its belly. The player can then pick it up to
 * reload one ammo, or the arrow drops the gun after a timed wait. Hitting anything else drops the
 * gun. While the arrow is in flight it is subscribed to the player's death, so that death also
 * drops it.
 */
using PrideLin;
using System.Collections;
using UnityEngine;
using UndeadCityRun;
using EndlessEngine;

public class UdArrow : UdMovingBullet
{
	[SerializeField]
	private Transform _mesh;
    public override bool InstantKill { get { return true; } }

    /// <summary>
    /// Shared by every arrow instance; it holds -1 until ResetShots copies the CrossboxShots
    /// setting into it.
    /// </summary>
    private static int _sCurrentShotNumber = -1;
	public static int SCurrentShotNumber { get { return _sCurrentShotNumber; } }

    private bool _hasBeenPickedUp;

    protected KoCoroutine _goBackToPool;

	protected override void Awake()
	{
		base.Awake();
		// This coroutine runs on the shared launcher instance rather than on this component.
		_goBackToPool = new KoCoroutine(KoCoroutineLauncher.Instance);
	}

	IEnumerator WaitToBeDropped()
	{
		EsSplineMover splineMover = KoSingletonComponent<EsLevelManager>.Instance.SplineMover;
		float speed = splineMover.Speed;
		float distance = Vector3.Distance(splineMover.transform.position, transform.position);
		// The wait is the time the spline mover needs to reach the arrow, plus one second; for
		// example, 20 units at speed 10 gives 3 seconds.
		var time = distance / speed + 1;
		while (time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		if (!_hasBeenPickedUp)
			Drop();
	}

	public void Drop()
	{
		KoSingletonPrefab<UdGameManager>.Instance.Character.DropGun(true);
		ResetShots();
		ReturnToPool();
	}

	public static void ResetShots()
	{
		_sCurrentShotNumber = KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.CrossboxShots;
	}

    public override void Shoot(bool pUnParent, int pDamages, float pSpeed, float pReach, float pCooldown, E_BulletPosition pBulletPosition, Transform pTarget, bool pisStaticTarget)
    {
        base.Shoot(pUnParent, pDamages, pSpeed, pReach, pCooldown, pBulletPosition, pTarget, pisStaticTarget);
        var gameManager = KoSingletonPrefab<UdGameManager>.Instance;
        gameManager.OnPlayerDie += Drop;

		_sCurrentShotNumber--;
		_hasBeenPickedUp = false;
		if (_sCurrentShotNumber <= 0)
		{
		    UdGun gun = KoSingletonPrefab<UdGameManager>.Instance.Character.Gun;
		    gun.StartCoroutine(gun.Drop());
		}
	}

	void OnTriggerEnter(Collider pCollider)
    {
		// Once the counter is spent, any contact drops the gun and resets the counter before the
		// other checks run.
		if (_sCurrentShotNumber <= 0)
		{
			Drop();
			return;
		}

        if (pCollider.isTrigger)
        {
            return;
        }

        if (_moveCoroutine.IsRunning)
        {
			var zombie = pCollider.GetComponent<UdZombie>();
			if (zombie == null && !pCollider.isTrigger)
			{
				Drop();
			}
			else
			{
				_moveCoroutine.Stop();
				// Moving the mesh under the zombie leaves the arrow stuck there; ReturnToPool puts
				// the mesh back under the arrow.
				_mesh.transform.SetParentAndResetTransform(zombie.Belly);
				_goBackToPool.Start(WaitToBeDropped());
			}
        }
        else
        {
            var player = pCollider.gameObject.layer == LayerMask.NameToLayer("Player");
			if (player)
			{
				_hasBeenPickedUp = true;
				KoSingletonPrefab<UdGameManager>.Instance.Character.Gun.Reload(1, true);
				ReturnToPool();
			}
		}
    }

    public override void ReturnToPool()
    {
        _mesh.SetParentAndResetTransform(transform);
        var gameManager = KoSingletonPrefab<UdGameManager>.Instance;
        gameManager.OnPlayerDie -= Drop;
        _moveCoroutine.Stop();
        _goBackToPool.Stop();
        base.ReturnToPool();
    }
}
