/*
 * Moves its object along chains of spline nodes at a modifiable speed, and shifts it sideways
 * between neighbouring splines in response to swipes and bounces. FixedUpdate first advances any
 * lane change, which sets a lateral offset from the animation curve. Move then places the object
 * by interpolating between the current node and its next node, carrying leftover distance into
 * following nodes and tiles through NextNode. Position, rotation and offsets are pushed to
 * registered followers, while progression followers hear about each ratio, node and tile.
 * StartLevel must run before it moves, since Awake leaves the component disabled.
 */
using PrideLin;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EndlessEngine
{
    public class EsSplineMover : MonoBehaviour, EsIBouncer, EsISwiper
    {
		/// <summary>
		/// Sentinel for _targetedSplineIndex meaning no lane change is under way; IsChangingLane
		/// compares against it.
		/// </summary>
		public const int NO_TARGET = int.MinValue;
        [SerializeField]
        bool _isMain;
        [SerializeField]
        float _speed = 5.0f;
		[SerializeField]
		float _changeLaneTime = 0.5f;

		/// <summary>
		/// Raised when a lane change starts, with the direction, the start position and the spline
		/// being moved to.
		/// </summary>
		Action<E_Direction, Vector3, EsSpline> _onBeginChangeDirection;
		Action _onEndChangeDirection;
		/// <summary>
		/// Raised by SnapToClosestSpline with the nearest spline, right after the snap coroutine is
		/// started.
		/// </summary>
		Action<EsSpline> _onSnap;
        int _targetedSplineIndex = NO_TARGET;
        [SerializeField]
		AnimationCurve _changingLaneCurve;
        /// <summary>
        /// Multipliers applied to _speed by Speed; duplicates are allowed and each one counts.
        /// </summary>
        List<float> _speedModifiers = new List<float>();

		KoCoroutine _changingLaneCoroutine;

		List<EsSplineMoverFollower> _followers = new List<EsSplineMoverFollower>();
		List<EsISplineProgressionFollower> _progressionFollowers = new List<EsISplineProgressionFollower>();

		/// <summary>
		/// None outside a lane change. ChangeLane() uses it both as the on/off switch and, cast to
		/// int, as the sign of the lateral offset.
		/// </summary>
		E_Direction _movingDirection = E_Direction.None;
		E_Direction _nextDirection = E_Direction.None;

		EsSpline _currentSpline;
		int _currentSplineIndex;
		int _currentNodeIndex;

		/// <summary>
		/// Lateral shift from the current spline during a lane change. Move applies it once and
		/// zeroes it, so ChangeLane() sets it again before each Move.
		/// </summary>
		float __changeLaneOffset;
		/// <summary>
		/// Sideways shift set by FreeMove and Snap; it is added on top of the lane-change offset
		/// and passed to followers.
		/// </summary>
		float _freeLaneOffset;

		/// <summary>
		/// Set while a bounce reverses a lane change. It blocks a second Bounce and makes swipes
		/// chain from the target spline. It is cleared when the change completes, on Stop, on Init
		/// and on snaps.
		/// </summary>
		bool _isBouncing;
        
		EsSpline _targetSpline;
		/// <summary>
		/// Seconds left in the current lane change, counted down by ChangeLane().
		/// </summary>
		float _time;

		/// <summary>
		/// Pending teleport destination, consumed by the next Move.
		/// </summary>
		Transform _teleport;

		/// <summary>
		/// Unregisters from input only if the input manager instance is still non-null.
		/// </summary>
		void OnDestroy()
		{
            EsInputManager inputManager = KoSingleton<EsInputManager>.Instance;
            if (inputManager == null) return;

            KoSingleton<EsInputManager>.Instance.UnregisterSwiper(this);
			KoSingleton<EsInputManager>.Instance.UnregisterBouncer(this);
		}

		/// <summary>
		/// Starts disabled so FixedUpdate does nothing until StartLevel, Revive or another caller
		/// enables it.
		/// </summary>
		void Awake()
		{
			_changingLaneCoroutine = new KoCoroutine(this);

            this.enabled = false;
        }

		/// <summary>
		/// Configures speed and lane-change timing and clears bouncing; it does not enable
		/// movement.
		/// </summary>
		public void Init(float pMoveSpeed, float pChangeLaneTime, AnimationCurve pChangeLaneCurve)
		{
			_speed = pMoveSpeed;
			_changeLaneTime =	pChangeLaneTime;
			_changingLaneCurve = pChangeLaneCurve;
			_isBouncing = false;
		}

        /// <summary>
        /// Sets the starting spline and speed and rewinds to spline index 0 and node 0, without
        /// enabling the component or registering input.
        /// </summary>
        public void ReadyToRun(EsSpline pSpline, float pSpeed)
        {
			_speed = pSpeed;
            _targetedSplineIndex = NO_TARGET;
            _currentSpline = pSpline;
            _currentSplineIndex = 0;
            _currentNodeIndex = 0;
        }

        /// <summary>
        /// Enables movement, registers for swipes and bounces, and places the object on the first
        /// node of the given spline. The speed comes from Init, ReadyToRun or the serialized
        /// default.
        /// </summary>
        public void StartLevel(EsSpline pCurrentSpline)
        {
            _targetedSplineIndex = NO_TARGET;

            this.enabled = true;

            KoSingleton<EsInputManager>.Instance.RegisterSwiper(this);
            KoSingleton<EsInputManager>.Instance.RegisterBouncer(this);

            _currentSpline = pCurrentSpline;
            _currentSplineIndex = 0;
            _currentNodeIndex = 0;

            transform.position = _currentSpline.Nodes[0].transform.position;
        }

        /// <summary>
        /// Zeroes the base speed and disables the component. A later run needs the speed set again,
        /// since modifiers only multiply it.
        /// </summary>
        public void Stop()
        {
			_speed = 0;
			_movingDirection = E_Direction.None;
			_isBouncing = false;
            this.enabled = false;
        }

        public void Revive()
        {
            // If the player is currently changing its lane,
            // The offset has to be re-computed
			_changeLaneOffset = 0.0f;
            this.enabled = true;


            // A zero duration makes Snap finish at once, moving to the nearest spline of the
            // current track.
            SnapToClosestSpline(0.0f);

            foreach (EsSplineMoverFollower iFollower in _followers)
                iFollower.EndChangeLane(_currentSpline);
        }

        /// <summary>
        /// Points both the current and the targeted index at the new lane, so a lane change that
        /// completes lands on it.
        /// </summary>
        public void Switch(int pNewSplineIndex)
        {
            _currentSplineIndex = pNewSplineIndex;
            _targetedSplineIndex = pNewSplineIndex;
        }

		public void AddSpeedModifier(float mod)
		{
			_speedModifiers.Add(mod);
		}

		/// <summary>
		/// List.Remove drops only the first equal entry, so a modifier added twice must be removed
		/// twice.
		/// </summary>
		public void RemoveSpeedModifier(float mod)
		{
			if(_speedModifiers.Contains(mod))
			{
				_speedModifiers.Remove(mod);
			}
		}
		/// <summary>
		/// Base speed times every modifier. For example, 5 with modifiers 2 and 0.5 gives 5, and
		/// with no modifiers the result is _speed unchanged.
		/// </summary>
		public float Speed
		{
			get
			{
				float res = _speed;
				for(int i =0; i<_speedModifiers.Count; ++i)
				{
					res *= _speedModifiers[i];
				}
				return res;
			}
			set
			{
				_speed = value;
			}
		}

		public Action<E_Direction, Vector3, EsSpline> OnBeginChangeDirection
		{
			get
			{
				return _onBeginChangeDirection;
			}
			set{
				_onBeginChangeDirection = value;
			}
		}
		public Action OnEndChangeDirection
		{
			get
			{
				return _onEndChangeDirection;
			}
			set
			{
				_onEndChangeDirection = value;
			}
		}	

		public Action<EsSpline> OnSnap
		{
			get
			{
				return _onSnap;
			}
			set
			{
				_onSnap = value;
			}
		}

        public EsSpline CurrentSpline
        {
            get
            {
                return _currentSpline;
            }
            set
            {
                _currentSpline = value;
            }
        }

		public EsSpline TargetSpline
		{
			get
			{
				return _targetSpline;
			}
		}

        public bool IsChangingLane
        {
            get
            {
                return _targetedSplineIndex != NO_TARGET;
            }
        }

        public int CurrentSplineIndex
        {
            get
            {
                return _currentSplineIndex;
            }
        }

		public int TargetedSplineIndex
		{
			get{return _targetedSplineIndex;}
		}

        public int CurrentNodeIndex
        {
            get
            {
                return _currentNodeIndex;
            }
        }

        public List<EsSplineMoverFollower> Followers
        {
            get
            {
                return _followers;
            }
        }

		public List<EsISplineProgressionFollower> ProgressionFollowers
		{
			get
			{
				return _progressionFollowers;
			}
		}

        public E_Direction MovingDirection
        {
            get
            {
                return _movingDirection;
            }
        }

        public float FreeLaneOffset
        {
            get
            {
                return _freeLaneOffset;
            }
            set
            {
                _freeLaneOffset = value;
            }
        }

		float _changeLaneOffset
		{
            get
            {
                return __changeLaneOffset;
            }
			set
			{
                __changeLaneOffset = value;
			}
		}

        /// <summary>
        /// Advances the node index. Past the last node, it asks the level manager for the next
        /// tile's spline, telling it whether the node just left is an EsSplineOutNode, and restarts
        /// at node 0. Progression followers then get NextTile or NextNode to match. The new node's
        /// OnReachNode result tells Move whether to keep travelling the leftover distance.
        /// </summary>
        bool NextNode(EsSplineNode pCurrentNode)
        {
            _currentNodeIndex++;

            bool changeSplineLoop = _currentNodeIndex >= _currentSpline.Nodes.Count;
            if (changeSplineLoop)
            {
                _currentSpline = KoSingletonComponent<EsLevelManager>.Instance.NextTile(_currentSpline, pCurrentNode is EsSplineOutNode, _isMain);
                _currentNodeIndex = 0;   
            }

            EsSplineNode newNode = _currentSpline.Nodes[_currentNodeIndex];

            if (changeSplineLoop)
            {
				foreach (EsISplineProgressionFollower iFollower in _progressionFollowers)
					iFollower.NextTile(_currentSpline, newNode);
            }
            else
            {
				foreach (EsISplineProgressionFollower iFollower in _progressionFollowers)
					iFollower.NextNode(newNode);
            }

			return newNode.OnReachNode(this, _currentSpline, _currentSplineIndex, _currentNodeIndex);
        }

		public void Teleport(Transform pTeleport)
		{
			_teleport = pTeleport;
		}

        /// <summary>
        /// The lane change runs first so that the lateral offset Move applies belongs to this step.
        /// </summary>
        void FixedUpdate()
        {
            ChangeLane();
            Move(0);
        }



        void ChangeLane()
        {          
			if (_movingDirection == E_Direction.None) return;

			int side = (int)_movingDirection;

			_time	-= Time.deltaTime;

			if (_time > 0.0f)
            {
				// Progress grows as _time falls. For example, _changeLaneTime 0.5 with 0.2 s left
				// gives 0.6, which is fed to the curve and scaled by the current spline's width
				// and the direction sign.
				float percentage	= (_changeLaneTime - _time) / _changeLaneTime;
				float width			= _currentSpline.Width;

				_changeLaneOffset	= _changingLaneCurve.Evaluate(percentage) * width * side;

                foreach (EsSplineMoverFollower iFollower in _followers)
                {
                    if (!iFollower.enabled) continue;

                    iFollower.ChangeLane(percentage, width, side, _currentSpline, _targetSpline);                   
                }
            } 
            else 
            {
				// Time is up: the target lane becomes current, the offset and bounce flag are
				// cleared, followers and listeners are told, and a queued direction becomes a new
				// swipe.
				_changeLaneOffset = 0.0f;

				_time = 0;

				_currentSplineIndex = _targetedSplineIndex;
				_targetedSplineIndex = NO_TARGET;

				_currentSpline = KoSingletonComponent<EsLevelManager>.Instance.GetSpline(_currentSplineIndex);
				_movingDirection = E_Direction.None;

				_isBouncing = false; // If the player was bouncing.

                foreach (EsSplineMoverFollower iFollower in _followers)
                {
                    if (!iFollower.enabled) continue;

                    iFollower.EndChangeLane(_currentSpline);
                }

                if (_onEndChangeDirection != null)
                    _onEndChangeDirection();

				if (_nextDirection == E_Direction.Left)
				{
					_nextDirection = E_Direction.None;
					SwipeLeft();
				}
				else if (_nextDirection == E_Direction.Right)
				{
					_nextDirection = E_Direction.None;
					SwipeRight();
				}
            }
        }

		/// <summary>
		/// Places the object on the segment from the current node to its NextNode. With pOffset 0,
		/// the distance already covered is measured from the current node to the position minus the
		/// lateral offsets, and this step's Speed*deltaTime is added; otherwise pOffset is the
		/// leftover from the previous segment. For example, segment 10, covered 8, speed 5 and dt
		/// 0.5 give 10.5, so NextNode runs and Move(0.5) continues on the next segment.
		/// </summary>
		void Move(float pOffset)
        {
			EsSplineNode	currentNode	= _currentSpline.Nodes[_currentNodeIndex];
			EsSplineNode	next		= currentNode.NextNode;

			Transform	currentNodeTransform	= currentNode.transform;
			Transform	nextNodeTransform		= next.transform;

			Vector3		currentNodePosition = currentNodeTransform.position;
			Quaternion	currentNodeRotation = currentNodeTransform.rotation;

			Vector3		nextNodePosition	= nextNodeTransform.position;
			Quaternion	nextNodeRotation	= nextNodeTransform.rotation;

            float distance = Vector3.Distance(currentNodePosition, nextNodePosition);
            float toTravel = 0;

            // A teleport moves the object first, so progress is then measured from the new spot.
            bool teleport = _teleport != null;
            if(teleport)
            {
                transform.position = _teleport.position;
                _teleport = null;
            }

            if (pOffset == 0.0f || teleport)
			{		
                toTravel = Vector3.Distance(currentNodePosition, transform.position - transform.right * (_changeLaneOffset + _freeLaneOffset));
                toTravel += Speed * Time.deltaTime;    
            }
            else
            {
                toTravel = pOffset;
            }

            // Still inside the segment: position and rotation are interpolated by the covered
            // fraction, and the sideways offsets are added along the object's right axis.
            if (toTravel < distance) 
            {                
				float ratio = toTravel / distance;

				Vector3 position = Vector3.Lerp(currentNodePosition, nextNodePosition, ratio);
                transform.position = position + transform.right * (_changeLaneOffset + _freeLaneOffset);
                // Cleared after use; ChangeLane() recomputes it on the next step of a lane change.
                _changeLaneOffset = 0.0f;

				Quaternion rotation = Quaternion.Lerp(currentNodeRotation, nextNodeRotation, ratio);
				transform.rotation = rotation;

				// Followers get the on-spline position without the mover's lane-change offset, so
				// each one applies its own.
				foreach (EsSplineMoverFollower iCurrentFollower in _followers)
				{
					if (!iCurrentFollower.enabled) continue;

					iCurrentFollower.Move(position, rotation, _freeLaneOffset);
					iCurrentFollower.UpdateOffset(_freeLaneOffset);

				}

				foreach (EsISplineProgressionFollower iCurrentProgressionFollower in _progressionFollowers)
					iCurrentProgressionFollower.Progress(ratio, currentNode);
				
            }
            else if(NextNode(currentNode))
            {                           
                // Carries the overshoot past the reached node into the next segment; if
                // OnReachNode returns false, the leftover is dropped for this step.
                Move(toTravel - distance);                
            }
        }

        /// <summary>
        /// Targets the neighbour index found by adding the direction's integer value to the current
        /// index.
        /// </summary>
        void ChangeLane(E_Direction pDirection)
        {
            ChangeLane(pDirection, _currentSplineIndex + (int)pDirection);
        }


        /// <summary>
        /// Starts a lane change toward pTargetSplineIndex, with a duration that scales with how far
        /// the object still is from the target line. For example, lanes 3 apart with
        /// _changeLaneTime 0.5 give a rate of 6 per second; starting 1.5 from the target line gives
        /// _time 0.25, so progress starts at 0.5. The target spline needs a node at the current
        /// node index with a NextNode.
        /// </summary>
        void ChangeLane(E_Direction pDirection, int pTargetSplineIndex)
        {
			_movingDirection = pDirection;
			_targetedSplineIndex = pTargetSplineIndex;

            _targetSpline = KoSingletonComponent<EsLevelManager>.Instance.GetSpline(_targetedSplineIndex);


			EsSplineNode	currentCurrentNode	= _currentSpline.Nodes[_currentNodeIndex];
			EsSplineNode	currentTargetNode	= _targetSpline.Nodes[_currentNodeIndex];
			EsSplineNode	nextTargetNode		= currentTargetNode.NextNode;

            float defaultLaneDistance = Vector3.Distance(currentCurrentNode.transform.position, currentTargetNode.transform.position) / _changeLaneTime;
             	
            // Projects the position onto the target segment's line to get the perpendicular
            // distance still to cover.
            Vector3 project = Vector3.Project(transform.position - currentTargetNode.transform.position, nextTargetNode.transform.position - currentTargetNode.transform.position) + currentTargetNode.transform.position;
            float currentLaneDistance = Vector3.Distance(project, transform.position);

            _time = currentLaneDistance / defaultLaneDistance;

            foreach (EsSplineMoverFollower iFollower in _followers)
				{
					if (!iFollower.enabled) continue;

					iFollower.BeginChangeLane(transform.position);
				}

            if (_onBeginChangeDirection != null)
                _onBeginChangeDirection(_movingDirection, transform.position, _targetSpline);
        }

        /// <summary>
        /// Mid-change or mid-bounce, the swipe chains from the target lane: that lane is checked
        /// for a left neighbour and adopted as current, and the offset and timer are reset before a
        /// new change starts from it. Otherwise the current spline must have a left neighbour.
        /// Without a neighbour the swipe is ignored.
        /// </summary>
        public void SwipeLeft()
        {
			if (_movingDirection != E_Direction.None || _isBouncing == true)
            {
                EsSpline leftSpline = _targetSpline.LeftSpline;
                if (leftSpline == null) return;

                _currentSplineIndex = _targetedSplineIndex;
                _currentSpline = _targetSpline;
				_changeLaneOffset = 0.0f;
                _changingLaneCoroutine.Stop();
				_time = 0.0f;
            }
            else
            {
                EsSpline leftSpline = _currentSpline.LeftSpline;
                if (leftSpline == null) return;                
            }

            ChangeLane(E_Direction.Left);
        }

        /// <summary>
        /// Mirror of SwipeLeft, using right neighbours.
        /// </summary>
        public void SwipeRight()
        {
            if (_movingDirection != E_Direction.None || _isBouncing == true)
            {
                EsSpline rightSpline = _targetSpline.RightSpline;
                if (rightSpline == null) return;

                _currentSplineIndex = _targetedSplineIndex;
                _currentSpline = _targetSpline;
                _changeLaneOffset = 0.0f;
                _changingLaneCoroutine.Stop();
				_time = 0.0f;
            }
            else
            {
                EsSpline rightSpline = _currentSpline.RightSpline;
                if (rightSpline == null) return;
            }

            ChangeLane(E_Direction.Right);
        }
		
        /// <summary>
        /// Ends any lane change at once and makes pSplineIndex current without moving the object.
        /// Followers are placed on the mover's transform, and their own lane offsets are cleared
        /// through a zero-length ResetChangeLaneOffset.
        /// </summary>
        public void SnapToSpline(int pSplineIndex)
        {
            _changeLaneOffset = 0.0f;
            _changingLaneCoroutine.Stop();

            _currentSplineIndex = pSplineIndex;
            _targetedSplineIndex = NO_TARGET;

            _currentSpline = KoSingletonComponent<EsLevelManager>.Instance.GetSpline(_currentSplineIndex);
			_movingDirection = E_Direction.None;
			_isBouncing = false;


			foreach (EsSplineMoverFollower iCurrentFollower in _followers)
			{
				if (!iCurrentFollower.enabled) continue;

				iCurrentFollower.transform.position = transform.position;
				iCurrentFollower.transform.rotation = transform.rotation;
				iCurrentFollower.Move(transform.position, transform.rotation, _freeLaneOffset);
				iCurrentFollower.UpdateOffset(_freeLaneOffset);

                StartCoroutine(iCurrentFollower.ResetChangeLaneOffset(0.0f));
			}
        }
        
        /// <summary>
        /// Reverses a lane change in progress: the indexes are swapped, the spline being entered
        /// becomes current, and a change in the opposite direction starts from it. _isBouncing
        /// ignores further bounces until that change ends.
        /// </summary>
        public void Bounce(Vector3 pPoint)
        {
            if (_isBouncing) return;

            int otherIndex = _currentSplineIndex;

            _currentSplineIndex = _targetedSplineIndex;
            _targetedSplineIndex = otherIndex;

            if (_movingDirection == E_Direction.Left)
            {
                _currentSpline = _currentSpline.LeftSpline;
                _isBouncing = true;
                ChangeLane(E_Direction.Right);
            }
            else if (_movingDirection == E_Direction.Right)
            {
                _currentSpline = _currentSpline.RightSpline;
                _isBouncing = true;
                ChangeLane(E_Direction.Left);
            }
        }

		/// <summary>
		/// Adds pValue to the free offset and clamps it to half a lane width on either side of
		/// world x 0, expressed relative to the current spline's x. For example, width 6 with the
		/// spline at x 2 gives the range -5 to 1.
		/// </summary>
		public void FreeMove(float pValue, float pLaneWidth)
		{
			float currentXPosition = _currentSpline.transform.position.x;
			float laneOffset = pLaneWidth / 2;
			float min = -laneOffset; laneOffset -= currentXPosition;
			min -= currentXPosition;
			_freeLaneOffset += pValue;
            _freeLaneOffset = Mathf.Clamp(_freeLaneOffset, min, laneOffset);
		}


		public void SnapToClosestSpline(float pSnapDuration)
		{
            float snapTo = 0;
            EsSpline targetSpline = null;
            int splineIndex = GetClosestSpline(ref snapTo, ref targetSpline);

            StartCoroutine(Snap(splineIndex, snapTo, pSnapDuration));

            if (_onSnap != null)
                _onSnap(targetSpline);
        }

        /// <summary>
        /// Compares the mover's position with each spline transform of the current track and keeps
        /// the first closest on ties. The refs receive that spline's x and the spline itself, and
        /// stay as passed if the list is empty. The list index is mapped through GetRealSplineIndex
        /// before it is returned.
        /// </summary>
        public int GetClosestSpline(ref float rpTo, ref EsSpline pTargetSpline)
        {
            Vector3 position = transform.position;
            List<EsSpline> splines = KoSingletonComponent<EsLevelManager>.Instance.Path.CurrentTrack.Splines;
            int iClosestSplineIndex = 0;
            float closestDistance = float.MaxValue;
            for (int i = 0; i < splines.Count; ++i)
            {
                EsSpline iSpline = splines[i];
                Vector3 currentSplinePosition = iSpline.transform.position;
                float distance = Vector3.Distance(currentSplinePosition, position);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    iClosestSplineIndex = i;
                    rpTo = currentSplinePosition.x;
                    pTargetSpline = iSpline;
                }
            }

            return KoSingletonComponent<EsLevelManager>.Instance.GetRealSplineIndex(iClosestSplineIndex);
        }

		/// <summary>
		/// Input stays disabled for the whole snap. The target x becomes an offset from the current
		/// spline, and _freeLaneOffset eases toward it once per fixed step over pSnapDuration; then
		/// the chosen spline becomes current and the free offset drops to 0. A zero duration skips
		/// the loop.
		/// </summary>
		IEnumerator Snap(int pClosestSplineIndex, float pTo, float pSnapDuration)
		{
            KoSingleton<EsInputManager>.Instance.Enabled = false;

            pTo -= _currentSpline.transform.position.x;
			float totalTime = pSnapDuration;
			float time = totalTime;
			float from = _freeLaneOffset;
			while (time > 0.0f) 
			{
				yield return new WaitForFixedUpdate();
                _freeLaneOffset = Mathf.Lerp(from, pTo, 1 - time / totalTime);
				time -= Time.deltaTime;
			}

            _currentSpline = KoSingletonComponent<EsLevelManager>.Instance.GetSpline(pClosestSplineIndex);
            _currentSplineIndex = pClosestSplineIndex;
			_freeLaneOffset = 0.0f;

			foreach(EsSplineMoverFollower iFollower in _followers)
			{
				if (!iFollower.enabled) continue;

				iFollower.transform.position = transform.position;
				iFollower.transform.rotation = transform.rotation;
				iFollower.Move(transform.position, transform.rotation, _freeLaneOffset);
				iFollower.UpdateOffset(_freeLaneOffset);
			}

            KoSingleton<EsInputManager>.Instance.Enabled = true;
        }
    }
}
