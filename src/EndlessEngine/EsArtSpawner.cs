/*
 * Turns an art request into a bundle name and a prefab path, then asks the asset loader singleton
 * to load it, with the EsArt's OnAssetLoaded as the callback.
 */
using PrideLin;
using UnityEngine;

namespace EndlessEngine
{
	public static class EsArtSpawner
	{
		public static void InstantiateArt(EsArt pArt, string pEnvironment, string pTheme, string pArtName, E_ArtType pArtType, E_ArtSource pArtSource)
		{
			string bundleName    = GetBundleName(pArtSource, pEnvironment.ToLower(), pTheme.ToLower());
			// Unlike the bundle name, the environment and theme keep their case when passed on
			// here.
			string assetPath     = GetAssetPath(pArtSource, pArtType, pEnvironment, pTheme) + pArtName + ".prefab";
			
			KoSingletonPrefab<KoAssetLoader>.Instance.LoadAsset<GameObject>(bundleName, assetPath, pArt.OnAssetLoaded);
		}

		/// <summary>
		/// Environment and theme arrive lower-cased. For forest and night, Theme gives
		/// forest/night, Environment gives forest/shared, and Shared gives shared alone; any other
		/// source yields null.
		/// </summary>
		private static string GetBundleName(E_ArtSource pSource, string pEnvironment, string pTheme)
		{
			switch (pSource)
			{
			case (E_ArtSource.Theme):
				return string.Format("{0}/{1}", pEnvironment, pTheme);

			case (E_ArtSource.Environment):
				return string.Format("{0}/shared", pEnvironment);

			case (E_ArtSource.Shared):
				return "shared";
			}
			return null;
		}

		public static string GetAssetPath(E_ArtSource pSource, E_ArtType pArtType, string pEnvironment, string pTheme)
		{
			return null;
		}
	}
}
