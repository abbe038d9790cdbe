/*
 * Read-only record that ties a spawned tile GameObject to its track and theme name, all set once
 * in the constructor.
 */
using UnityEngine;

namespace EndlessEngine
{
	public class EsInstantiatedTile
	{
		private	GameObject	_tileGO;
		private	EsTrack		_track;
		private string		_theme;
		
		public EsInstantiatedTile(GameObject pTileGO, EsTrack pTrack, string pTheme)
		{
			_tileGO 	= pTileGO;
			_track		= pTrack;
			_theme		= pTheme;
		}
		
		public GameObject TileGO
		{ get{ return _tileGO; } }
		
		public EsTrack Track
		{ get{ return _track; } }
		
		public string Theme
		{ get{ return _theme; } }
	}
}
