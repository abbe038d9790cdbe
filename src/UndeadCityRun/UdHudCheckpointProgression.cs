/*
 * Fills the HUD bar toward the next checkpoint as the player runs along spline tiles. Once added
 * as a progression follower, each new tile advances the target by a step of 1 /
 * ZonesBeforeCheckpoint, and Progress lerps the fill between _from and _to within the tile. A turn
 * tile (more than two nodes) splits its step in two: step / 2.6666667 up to the turn node and step
 * / 1.6 after it, that is 37.5% and 62.5%. Updates stop while on a checkpoint or in the MurderVan
 * state, and _needReset restarts the bar from 0 on the next tile.
 */
using UnityEngine;
using UnityEngine.UI;
using EndlessEngine;
using PrideLin;


namespace UndeadCityRun
{
	public class UdHudCheckpointProgression : MonoBehaviour, EsISplineProgressionFollower
	{
		/// <summary>
		/// 15/40 and 25/40 equal 1/2.6666667 and 1/1.6, the split used for turn tiles.
		/// </summary>
		public const float TURN_LENGTH = 40f;
		public const float TURN_FIRST_PART = 15f;
		public const float TURN_SECOND_PART = 25f;
		public const float TURN_FIRST_PERCENTAGE = 2.6666667f;
		public const float TURN_SECOND_PERCENTAGE = 1.6f;
		
		[SerializeField]
		private Image _progressBar;
		
		private bool _isOnCheckpoint;
		private float _from;
		private float _to;
		private float _step;
		private bool _needReset;
		private bool _isTurn;
		private bool _hasTurn;


		public bool IsOnCheckpoint
		{
			set
			{
				_isOnCheckpoint = value;

				// Arriving at a checkpoint shows a full bar; leaving it empties the bar until the
				// next Progress call.
				_progressBar.fillAmount = _isOnCheckpoint ? 1f : 0f;
		
				if(_isOnCheckpoint){
					ChasingZombiesManager.Instance.PullbackZombies();
					_needReset = true;
				}
			}
		}


		public void Reset()
		{
			_needReset = true;
		}


		public void StartRun()
		{
			KoSingletonComponent<EndlessEngine.EsLevelManager>.Instance.SplineMover.ProgressionFollowers.Add(this);
			
			StartProgress();
		}


		public void EndTutorial()
		{
			KoSingletonComponent<EndlessEngine.EsLevelManager>.Instance.SplineMover.ProgressionFollowers.Add(this);
			
			_needReset = true;
		}


		private void StartProgress()
		{
			float percentage = _isTurn ? TURN_FIRST_PERCENTAGE : 1f;
			
			_from = 0f;
			// With 4 zones the step is 0.25; a turn tile then adds 0.09375 before its turn node
			// and 0.15625 after, still 0.25 in total.
			_step = 1f / KoSingletonPrefab<UdGameManager>.Instance.ZonesBeforeCheckpoint;
			_to = _step / percentage;
		}


		public void NextNode(EsSplineNode pNewNode)
		{
			if (!_isTurn || KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.MurderVan)
			{
				return;
			}
			
			if (!_hasTurn)
			{
				// The first node change on a turn tile moves into its second part; later ones keep
				// _to and restart from the current fill.
				_from = _to;
				
				_to += _step / TURN_SECOND_PERCENTAGE;
			}
			else
			{
				_from = _progressBar.fillAmount;
			}
			
			_hasTurn = true;
		}


		public void NextTile(EsSpline pNewSpline, EsSplineNode pNewNode)
		{
			if (_isOnCheckpoint || KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.MurderVan)
			{
				return;
			}
			
			_isTurn = pNewSpline.Nodes.Count > 2;
			_hasTurn = false;
			
			// Starts the bar from 0 for this tile instead of adding a step to the previous target.
			if (_needReset)
			{
				StartProgress();
				
				_needReset = false;
				return;
			}
			
			float percentage = _isTurn ? TURN_FIRST_PERCENTAGE : 1f;
			
			_from = _to;
			
			_to += _step / percentage;
		}


		public void Progress(float pPercentage, EsSplineNode pCurrentNode)
		{
			if (_isOnCheckpoint || KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.MurderVan)
			{
				return;
			}
			
			_progressBar.fillAmount = Mathf.Lerp(_from, _to, pPercentage);
		}
	}
}
