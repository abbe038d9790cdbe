/*
 * Shared constants for the engine: format strings for asset paths and bundle names, folder names,
 * a tag, layer names, the number of difficulty levels and the no-zone marker.
 */
using UnityEngine;
using System.Text;

namespace EndlessEngine
{
	public static class EsUtils
	{
		/** Match { environment, theme }. */
		public const string PATH_RENDER_SETTINGS = "Assets/Environments/{0}/{1}/Render Settings.prefab";

		public const string PATH_TRANSITION_EFFECT = "Assets/Environments/{0}/Transition Effect.prefab";

		public const string FOLDER_ART_WORLDS = "ArtTiles";

		public const string FOLDER_ART_ARCHETYPES = "Archetypes";

		/** Match { environment, theme, art world }. */
		public const string PATH_ART_THEME = "Assets/Environments/{0}/{1}/{2}/";

		/** Match { environment, archetype }. */
		public const string PATH_ART_ENVIRONMENT_SHARED = "Assets/Environments/{0}/Shared/{1}/";

		/** Match { archetype }. */
		public const string PATH_ART_SHARED = "Assets/Environments/Shared/{0}/";

		public const string PATH_DATA = "Assets/Data";

		public const string PATH_PATTERNS = "Assets/Data/Patterns";

		public const string PATH_JUNCTION_PATTERNS = "Assets/Data/Junction Patterns";

		public const string BUNDLE_SHARED = "shared";

		public const string BUNDLE_ENVIRONMENT_SHARED = "{0}/shared";

		/// <summary>
		/// Filled with an environment and a theme.
		/// </summary>
		public const string BUNDLE_THEME = "{0}/{1}";

		public const string BUNDLE_DATA = "data";

		public const string TAG_DUCK = "Duck";

		public const string NAME_ALL = "All";

		/// <summary>
		/// Valid difficulties are therefore 0 to 2, the cap used by the level manager's Difficulty
		/// setter.
		/// </summary>
		public const int NB_DIFFICULTY_LEVELS = 3;

		/// <summary>
		/// Returned by the level manager's GetZoneForName when no zone matches.
		/// </summary>
		public const int NO_ZONE = -1;

		/** The main character. */
		public const string LAYER_PLAYER = "Player";

		/** The obstacles blocking the player. */
		public const string LAYER_OBSTACLE = "Obstacle";

		/** The world is built with this layer. */
		public const string LAYER_GROUND = "Ground";

		/// <summary>
		/// Plain concatenation with no separator added, so the directory must end in "/" and the
		/// extension must include its dot. Example: ("Assets/Data/", "Level", ".asset") gives
		/// "Assets/Data/Level.asset".
		/// </summary>
		public static string CreatePath( string pDirectory, string pFile, string pExtension )
		{
			StringBuilder rBuilder = new StringBuilder( pDirectory );
			rBuilder.Append( pFile );
			rBuilder.Append( pExtension );
			return rBuilder.ToString();
		}
	}
}
