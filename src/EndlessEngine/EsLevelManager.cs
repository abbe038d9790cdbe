/*
 * A singleton that builds and runs the level. InitLevel clones the level data, makes the World and
 * Tiles objects, creates the main EsPath and spawns the player inactive. StartLevel spawns the
 * first tiles and loads the theme's render settings from an asset bundle. WaitForSpawn waits for
 * the tiles, the render settings and a minimum time, then LaunchLevel shows the player and raises
 * OnLevelStart. As the main mover leaves a tile, NextTile destroys one tile and spawns another. A
 * secondary path can be built ahead and swapped in. World translations add up and are applied only
 * when every registered check allows it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using PrideLin;

namespace EndlessEngine
{
	public class EsLevelManager : KoSingletonComponent<EsLevelManager> 
	{
		/// <summary>
		/// When false, TranslateWorld(Vector3) only adds up offsets, and a caller must call
		/// TranslateWorld() to apply them.
		/// </summary>
		[SerializeField]
		private bool _autoTranslateWorld;

		// Delegates.
		private Action<GameObject, EsSplineMover> _onPlayerCreated;
		private Action<EsLevelData> _onLevelStart;
		private Action _onWorldTranslate;

		public delegate void GetPlayerSettingsDelegate( ref float rpMovingSpeed, ref float rpJumpForce, ref float rpGravity );
		public GetPlayerSettingsDelegate GetPlayerSettings { get; set; }

		/// <summary>
		/// Cleared by each LoadRenderSettings call and set again when the bundle callback runs;
		/// WaitForSpawn blocks on it.
		/// </summary>
		private bool _hasLoadRenderSettings;

		private EsPath _path;
		private EsPath _secondaryPath;

		public EsPath Path
		{
			get
			{
				return _path;
			}
		}

		public EsPath SecondaryPath
		{
			get
			{
				return _secondaryPath;
			}
		}

		private EsSplineMover _splineMover;

		public EsSplineMover SplineMover
		{
			get
			{
				return _splineMover;
			}
		}

		private EsPlayerPhysic _playerPhysic;
		private Transform _tilesParent;
		private EsLevelData _levelData;
		private Transform _worldParent;

		/// <summary>
		/// Built in InitLevel over the zone indices 0 to Zones.Count - 1.
		/// </summary>
		private KoPlaylistedRandomNumber _randomZones;
		public KoPlaylistedRandomNumber RandomZones
		{
			get
			{
				return _randomZones;
			}
		}

		public EsPlayerPhysic PlayerPhysic
		{
			get
			{
				return _playerPhysic;
			}
			set
			{
				_playerPhysic = value;
			}
		}

		public Action<GameObject, EsSplineMover> OnPlayerCreated
		{
			get
			{
				return _onPlayerCreated;
			}
			set
			{
				_onPlayerCreated = value;
			}
		}

		public Action<EsLevelData> OnLevelStart
		{
			get
			{
				return _onLevelStart;
			}
			set
			{
				_onLevelStart = value;
			}
		}

		public Action OnTranslateWorld
		{
			get
			{
				return _onWorldTranslate;
			}
			set
			{
				_onWorldTranslate = value;
			}
		}

		private int _difficulty;

		public int Difficulty 
		{
			get
			{
				return _difficulty;
			}
			// Capped only from above at NB_DIFFICULTY_LEVELS - 1, which is 2. Raising it from 2 to
			// 3 stores 2. InitLevel writes the field directly and skips this cap.
			set
			{
				_difficulty = value;

				if( _difficulty >= EsUtils.NB_DIFFICULTY_LEVELS )
				{
					_difficulty = EsUtils.NB_DIFFICULTY_LEVELS - 1;
				}
			}
		}

		public Transform WorldParent
		{
			get
			{
				return _worldParent;
			}
		}

		public string CurrentBundle
		{
			get
			{
				// Not lowercased, unlike the bundle name built in LoadRenderSettings, and it needs
				// InitLevel to have run.
				return string.Format( 
				                    EsUtils.BUNDLE_THEME,
				                    _levelData.Environment,
				                    _path.GetTile( 0 ).Theme
				                    );
			}
		}

		public List<EsZone> Zones
		{
			get
			{
				return _levelData.Zones;
			}
		}

		private EsIZonePicker _zonePicker;
		public EsIZonePicker ZonePicker
		{
			get
			{
				return _zonePicker;
			}
			set
			{
				_zonePicker = value;
			}
		}

		/// <summary>
		/// Every check must return true for an automatic translation; the first false one cancels
		/// it.
		/// </summary>
		private List<System.Func<bool>> _canTranslateWorld = new List<System.Func<bool>>();

		public void AddCheck( System.Func<bool> pCheckFunc )
		{
			_canTranslateWorld.Add( pCheckFunc );
		}

		public void RemoveCheck( System.Func<bool> pCheckFunc )
		{
			_canTranslateWorld.Remove( pCheckFunc );
		}

		private void OnRenderSettingsLoaded( 
		                                GameObject pAsset, 
		                                bool pIsNewAsset, 
		                                AssetBundle pBundle,
		                                bool pIsNewBundle )
		{
			// Applies each EsIRenderSettings component on the loaded prefab, then lets
			// WaitForSpawn go on.
			EsIRenderSettings[] rpRenderSettings = pAsset.GetComponents<EsIRenderSettings>();
			foreach( EsIRenderSettings rSetting in rpRenderSettings )
			{
				rSetting.ApplySettings();
			}

			_hasLoadRenderSettings = true;
		}

		private void LoadRenderSettings( string pTheme )
		{
			// Example: environment "City" and theme "Night" give the bundle "city/night" and the
			// asset "Assets/Environments/City/Night/Render Settings.prefab".
			string rBundle = string.Format( 
			                                EsUtils.BUNDLE_THEME,
			                                 _levelData.Environment,
			                                 pTheme
			                                 ).ToLower();

			string rFilePath = string.Format(
				                EsUtils.PATH_RENDER_SETTINGS,
				                _levelData.Environment,
				                pTheme
				                );

			KoSingletonPrefab<KoAssetLoader>.Instance.LoadAsset<GameObject>(
				rBundle, 
				rFilePath,
				OnRenderSettingsLoaded
			);
		}

		/// <summary>
		/// Reads the Theme of the instantiated tile at pIndex. The private overload uses the
		/// current tile's WorldTheme instead.
		/// </summary>
		public void LoadRenderSettings( int pIndex )
		{
			_hasLoadRenderSettings = false;
			EsInstantiatedTile rTile = _path.GetTile( pIndex );
			LoadRenderSettings( rTile.Theme );
		}

		private void LoadRenderSettings()
		{
			_hasLoadRenderSettings = false;
			EsTile rTile = _path.CurrentTile;
			LoadRenderSettings( rTile.WorldTheme );
		}

		/// <summary>
		/// A negative value, which is the default, means the level data's StartIndex is used. It
		/// must be set before InitLevel.
		/// </summary>
		private int _startIndexOverride = -1;
		public int StartIndexOverride
		{
			set
			{
				_startIndexOverride = value;
			}
		}
		public void InitLevel( GameObject pPlayerPrefab, EsLevelData pLevelData, bool pStartLevel, int pStartDifficulty )
		{
			_difficulty = pStartDifficulty;
			
			// Works on a clone, so later changes to zones or counts do not touch the level data
			// asset.
			_levelData = GameObject.Instantiate( pLevelData );

			_randomZones = new KoPlaylistedRandomNumber( 0, _levelData.Zones.Count - 1 );

			_worldParent = new GameObject( "World" ).transform;
			_worldParent.gameObject.AddComponent<EsWorld>();

			_tilesParent = new GameObject( "Tiles" ).transform;
			_tilesParent.SetParent( _worldParent );
			_tilesParent.gameObject.isStatic = true;

			Transform rPathParent = _tilesParent.transform;

			// The path is built before the player spawns, and OnPlayerCreated handlers must be set
			// before this call to run.
			_path = new EsPath( _levelData.Zones, _startIndexOverride < 0 ? _levelData.StartIndex : _startIndexOverride, rPathParent, _zonePicker );

			SpawnPlayerPrefab( pPlayerPrefab );

			if( pStartLevel )
			{
				StartLevel();
			}
		}

		public void StartSecondaryPath()
		{
			if( _secondaryPath == null )
			{
				Transform rPathParent = _tilesParent.transform;
				// Built only when none exists yet, starting at index 2 and filled ahead with
				// StartTileCount tiles under the same parent.
				_secondaryPath = new EsPath( _levelData.Zones, 2, rPathParent, _zonePicker );

				for( int i = 0; i < _levelData.StartTileCount; ++i )
				{
					_secondaryPath.NextTile( _tilesParent, _levelData.Environment );
				}
			}
		}

		public void UseSecondaryPath()
		{
			if( _secondaryPath != null )
			{
				EsPath rCurrentPath = _path;
				EsPath rSecondaryPath = _secondaryPath;

				// The old path's tiles are cleared before the swap. Without a prepared secondary
				// path, nothing happens.
				rCurrentPath.ClearTiles();

				_path = rSecondaryPath;
				_secondaryPath = null;
			}
		}

		public void StartLevel()
		{
			for( int i = 0; i < _levelData.StartTileCount; ++i )
			{
				SpawnTile();
			}

			LoadRenderSettings();
			StartCoroutine( WaitForSpawn() );
		}

		public IEnumerator WaitForSpawn()
		{
			// Holds for about 2 seconds even when the tiles and render settings are ready sooner.
			float rMinTime = 2;
			while( KoSingletonComponent<EsTileSpawner>.Instance.InstantiatedTileCount < _levelData.StartTileCount
			      || !_hasLoadRenderSettings || rMinTime > 0 )
			{
				yield return null;
				rMinTime -= Time.deltaTime;
			}

			LaunchLevel();
		}

		public void SpawnPlayerPrefab( GameObject pPlayerPrefab )
		{
			GameObject rPlayer = GameObject.Instantiate( pPlayerPrefab );
			rPlayer.transform.SetParent( _worldParent );
			
			_splineMover = rPlayer.GetComponent<EsSplineMover>();

			if( _onPlayerCreated != null )
			{
				_onPlayerCreated( rPlayer, _splineMover );
			}
			
			rPlayer.SetActive( false );
		}

		private void LaunchLevel()
		{
			// set to false or splineMover will start directly
			// and some tiles aren't spawned yet
			_splineMover.enabled = false;

			_splineMover.gameObject.SetActive( true );
			
			if( _onLevelStart != null )
			{
				_onLevelStart( _levelData );
			}
		}

		public EsSpline NextTile( EsSpline pSpline, bool pIsOutNode, bool pIsMainMover )
		{
			// The next entry index is read before DestroyTile and SpawnTile move the path on. An
			// out node always enters at spline 0.
			int rNextEntryIndex = pIsOutNode ? 0 : _path.GetNextSplineIndex( pSpline );
			
			// Only the main mover recycles tiles; other movers just get the spline from the
			// current track.
			if( pIsMainMover )
			{
				_path.DestroyTile();
				SpawnTile();
			}

			return GetSpline( rNextEntryIndex );
		}

		public void SpawnTile()
		{
			_path.NextTile( _tilesParent, _levelData.Environment );
		}

		public EsSpline GetSpline( int pIndex )
		{
			return _path.CurrentTrack.GetSpline( pIndex );
		}

		public int GetRealSplineIndex( int pIndex )
		{
			return _path.CurrentTrack.GetRealSplineIndex( pIndex );
		}

		/// <summary>
		/// A linear scan by transform position. Ties keep the lower index, and an empty list
		/// returns 0.
		/// </summary>
		public int GetClosestSplineIndex( Vector3 pPosition )
		{
			List<EsSpline> rSplines = _path.CurrentTrack.Splines;
			int rClosestIndex = 0;
			float rClosestDist = float.MaxValue;

			for( int i = 0; i < rSplines.Count; ++i )
			{
				EsSpline rSpline = rSplines[ i ];
				Vector3 rPoint = rSpline.transform.position;
				float rDist = Vector3.Distance( rPoint, pPosition );
				if( rDist < rClosestDist )
				{
					rClosestDist = rDist;
					rClosestIndex = i;
				}
			}

			return rClosestIndex;
		}

		public void OnReachPath( EsPath pReachedPath )
		{
			EsPath rPreviousPath = _path;
			
			// The old path is told about the switch before it is replaced, and the zone picker
			// then comes from the new path.
			_path.SwitchPath( pReachedPath );

			_path = pReachedPath;

			_zonePicker = _path.ZonePicker;
		}

		public void Stop()
		{
			StopAllCoroutines();
			KoSingletonComponent<EsTileSpawner>.Instance.Stop();
			// Stops every coroutine on the shared asset loaders, including ones started by other
			// code.
			KoSingletonPrefab<KoAssetLoader>.Instance.StopAllCoroutines();
			KoSingletonPrefab<KoAssetBundleLoader>.Instance.StopAllCoroutines();
		}

		private Vector3 _worldTranslation = Vector3.zero;

		/// <summary>
		/// Listeners are told before the move. The summed offset is then applied once and reset to
		/// zero.
		/// </summary>
		public void TranslateWorld()
		{
			if( _onWorldTranslate != null )
			{
				_onWorldTranslate();
			}
			_worldParent.Translate( _worldTranslation );
			_worldTranslation = Vector3.zero;
		}

		public void TranslateWorld( Vector3 pTranslation )
		{
			// Example: two calls of (0, 0, -50) while a check returns false add up to (0, 0,
			// -100), applied together on the next allowed call.
			_worldTranslation += pTranslation;
			if( !_autoTranslateWorld )
			{
				return;
			}
			foreach( System.Func<bool> rCheck in _canTranslateWorld )
			{
				if( !rCheck() )
				{
					return;
				}
			}
			TranslateWorld();
		}

		public void CleanTiles()
		{
			_worldParent.GetComponent<EsWorld>().CleanWorld();
			for( int i = 0; i < _tilesParent.transform.childCount; ++i )
			{
				// Object.Destroy is delayed to the end of the frame, so childCount does not shrink
				// during this loop.
				GameObject.Destroy( _tilesParent.GetChild( i ).gameObject );
			}
		}

		public void CleanWorld()
		{
			_worldParent.GetComponent<EsWorld>().CleanWorld();
			// The player is parented under the world in SpawnPlayerPrefab, so it is destroyed as
			// well.
			GameObject.Destroy( _worldParent.gameObject );
		}

		public int GetZoneForName( string name )
		{
			// Returns the first zone whose name matches exactly, or NO_ZONE (-1) when none does.
			int index = EsUtils.NO_ZONE;
			for( int i = 0; i < Zones.Count; ++i )
			{
				if( Zones[i].Name == name )
				{
					index = i;
					break;
				}
			}

			return index;
		}
	}
}
