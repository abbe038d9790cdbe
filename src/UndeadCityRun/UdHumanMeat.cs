/*
 * Drives a fleeing human that the player can eat. A spawner calls Init to place it, size its sight
 * box and reset its state. When a Player-layer collider enters the sight box while it is enabled,
 * WakeUp swaps the sight box for the body collider and either starts running at a speed tied to
 * the player's or cowers. Actions from UdAIBase start lane changes and jumps, which FixedUpdate
 * and the DoJump coroutine advance through animation curves; _previousOffset and _changeLaneTime
 * carry a lane change across physics steps. BeEaten stops movement and plays the death and splash
 * effects.
 */
using UnityEngine;
using EndlessEngine;
using System.Collections;
using PrideLin;

namespace UndeadCityRun
{
	public class UdHumanMeat : UdAIBase, UdIEtableMeat
	{
		/// <summary>
		/// Sideways distance of one lane change, in world units.
		/// </summary>
		public const float LANE_DISTANCE = 1.5f;
		
		#region Attributes
		
		[SerializeField]
		protected BoxCollider _sight;
		
		[SerializeField]
		protected SphereCollider _body;
		
		[SerializeField]
		private UdHumanMeatAnimator _animatorController;

		[SerializeField]
		private float _changeLaneDuration;

		[SerializeField]
		private AnimationCurve _changeLaneCurve;

		[SerializeField]
		private AnimationCurve _jumpLaneCurve;
		
		[SerializeField]
		private float _jumpHeight = 1.5f;

		[SerializeField]
		private float _jumpDuration = 1f;

		[SerializeField]
		private Transform _character;

		[SerializeField]
		private Transform _splashTransform;
		
		[SerializeField]
		private E_HumanType _humanType;

		private Rigidbody _rigidbody;
		private float _speedFactor;

		private KoCoroutine _jumpCoroutine;

		private float _speed;
		private bool _run;

		/// <summary>
		/// Time left in the current lane change; FixedUpdate counts it down.
		/// </summary>
		private float _changeLaneTime;
		private float _from;
		private float _to;
		/// <summary>
		/// Curve offset already applied in the current lane change, so each step moves only by the
		/// difference.
		/// </summary>
		private float _previousOffset;
		/// <summary>
		/// Sign of the sideways motion, taken from the E_Direction value cast to int.
		/// </summary>
		private float _changeLaneDirection;
		private bool _isChangingLane;
		private bool _stationary;
		#endregion
		#region Properties
		
		public E_HumanType HumanType { get { return _humanType; } }
		public int Count { get { return 1; } }
		
		#endregion
		#region Methods

		private void Awake()
		{
			_jumpCoroutine = new KoCoroutine(this);
			
			_rigidbody = GetComponent<Rigidbody>();
		}
		
		public void Init( Transform pSpawner, float pSpeedFactor, float pRange, bool pStationary )
		{
			transform.SetParent( KoSingletonComponent<EsLevelManager>.Instance.WorldParent );
			
			transform.position = pSpawner.position;
			transform.rotation = pSpawner.rotation;

			// Example: pRange 10 gives center z -5 and size z 10, so the sight box spans local z
			// from -10 to 0.
			var center = _sight.center;
			center.z = - pRange / 2f;
			_sight.center = center;
			var size = _sight.size;
			size.z = pRange;
			_sight.size = size;
			
			_speedFactor = pSpeedFactor;
			
			_sight.enabled = true;
            // The body collider stays off until the human wakes, so at first only the sight box
            // reacts.
            _body.enabled = false;

			_character.SetLocalPositionX( 0f );
			_character.SetLocalPositionY( 0f );
			_character.SetLocalPositionZ( 0f );
			
			// Movement stays off until WakeUp, even for humans that are not stationary.
			_run = false;

			// Lane bookkeeping starts from the spawner's local x, with no lane change pending.
			_from = pSpawner.localPosition.x;
			_to = _from;
			_previousOffset = 0f;

			_isChangingLane = false;

			_stationary = pStationary;
		}

		protected void OnTriggerEnter( Collider pCollider )
		{
            // WakeUp disables _sight, so this fires at most once per Init.
            if (pCollider.gameObject.layer == LayerMask.NameToLayer("Player") && _sight.enabled)
			{
				WakeUp();
			}
		}

		private void WakeUp()
		{
			KoEvents.DispatchEvent("HUMAN_FLEES", new object[]
			{
				this.gameObject
			});
			_sight.enabled = false;
			_body.enabled = true;
			
			if ( ! _stationary )
			{
				_animatorController.WakeUp();
				// Speed is fixed from the player's speed at wake time; later changes to the
				// player's speed do not affect it.
				_speed = _speedFactor * KoSingletonPrefab<UdGameManager>.Instance.PlayerSpeed;
				_run = true;
			}
			else
			{
				// Stationary humans never set _run, so FixedUpdate never moves them.
				_animatorController.Cower();
			}
		}

		protected override void GoLeft()
		{
			ChangeLane( E_Direction.Left );
			_animatorController.GoLeft();
		}
		
		protected override void GoRight()
		{
			ChangeLane( E_Direction.Right );
			_animatorController.GoRight();
		}

		protected override void Jump()
		{
			_animatorController.Jump();
			_jumpCoroutine.Start( DoJump() );
		}

		protected override void Duck()
		{
			_animatorController.Duck();
		}

		private void FixedUpdate()
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed step, so movement advances per
			// physics step.
			if ( !_run || KoSingletonPrefab<UdGameManager>.Instance.currentGameState ==  E_GameState.Paused ) return;
			
			var dt = Time.deltaTime;
			float changeLaneOffset = 0f;

			if ( _isChangingLane )
			{
				if ( _changeLaneTime > 0f )
				{
					// Example: duration 0.5 with 0.2 left gives percentage 0.6; the curve value
					// there times 1.5 is the total sideways offset so far.
					var percentage = 1f - ( _changeLaneTime / _changeLaneDuration );
					var offset = _changeLaneCurve.Evaluate(percentage) * LANE_DISTANCE;
					// Only the change since the last step is applied, because the new position is
					// built from the current one.
					changeLaneOffset = offset - _previousOffset;
					_previousOffset = offset;
					_changeLaneTime -= Time.deltaTime;
				}
				else
				{
					// The final step adds whatever is missing, so the whole move totals exactly
					// LANE_DISTANCE whatever value the curve ends at.
					changeLaneOffset = LANE_DISTANCE - _previousOffset;
					_isChangingLane = false;
					_previousOffset = 0f;
				}
			}

			var position = transform.position 
				+ transform.forward * _speed * dt
				+ transform.right * changeLaneOffset * _changeLaneDirection;
			
			_rigidbody.MovePosition( position );
			
			var center = _body.center;
			// Raises the body collider along with the character during a jump; 0.5 is its height
			// when the character is on the ground.
			center.y = 0.5f + _character.localPosition.y;
			_body.center = center;
		}

		protected void ChangeLane( E_Direction pDirection )
		{
			_from = _to;
			_changeLaneDirection = (int)pDirection;
			_to = _from + _changeLaneDirection * UdHumanMeat.LANE_DISTANCE;
			
			var remainingOffset = LANE_DISTANCE - _previousOffset;
			// Reduces to duration × (1 − _previousOffset / LANE_DISTANCE). Example: duration 0.4
			// and _previousOffset 0.75 give 0.2, and a fresh change with offset 0 gets the full
			// 0.4. _previousOffset is kept, so FixedUpdate resumes from the curve point at
			// percentage 0.5.
			_changeLaneTime = _changeLaneDuration - ((LANE_DISTANCE - remainingOffset) / LANE_DISTANCE * _changeLaneDuration);
			_isChangingLane = true;
		}

		protected IEnumerator DoJump()
		{
			var time = _jumpDuration;
			
			// Runs once per yielded frame and stops when time reaches zero or below, so the curve
			// may never be sampled at exactly 1.
			while( time > 0f )
			{
				var percentage = 1f - ( time / _jumpDuration );
				var jumpHeight = _jumpLaneCurve.Evaluate(percentage) * _jumpHeight;
					
				_character.SetLocalPositionY(jumpHeight);
				
				time -= Time.deltaTime;
				
				yield return null;
			}
			
			// Snaps back to the ground and restarts the run animation after the curve ends.
			_character.SetLocalPositionY( 0f );
			_animatorController.Run();
		}
		
		public void BeEaten()
		{
			// Clearing _run halts FixedUpdate movement; the colliders are left as they are.
			_run = false;
			_animatorController.Die();
			KoSingletonComponent<UdFxManager>.Instance.SpawnSplashFx( _splashTransform.position, _splashTransform.eulerAngles );
		}

		#endregion
	}
}
