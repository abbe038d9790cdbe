/*
 * Carries a folder name and a set of file extensions for a field it marks. Both are fixed in the
 * constructor and exposed read-only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrideLin
{
    /// <summary>
    /// Attribute for folder name field.
    /// </summary>
    public class KoAssetNameAttribute : PropertyAttribute
    {
        List<string> _extensions;
        string _assetFolder = string.Empty;

        public KoAssetNameAttribute(string pAssetFolder, params string[] pExtensions)
        {
            _assetFolder = pAssetFolder;
            // The params array is copied into a new list, so passing no extensions gives an empty
            // list rather than null.
            _extensions = new List<string>(pExtensions);
        }

        public string AssetFolder
        {
            get { return _assetFolder; }
        }

        public List<string> Extensions
        {
            get { return _extensions; }
        }
    }
}
