/*
 * Stores an animator controller path given where a field is marked and returns it through a
 * get-only property.
 */
using UnityEngine;

namespace PrideLin
{
    /// <summary>
    /// Attribute for animator state name field.
    /// </summary>
    public class KoStateNameAttribute : PropertyAttribute
    {
        string _animatorControllerPath = string.Empty;

        public KoStateNameAttribute(string pAnimatorControllerPath)
        {
            _animatorControllerPath = pAnimatorControllerPath;
        }

        public string AnimatorControllerPath
        {
            get { return _animatorControllerPath; }
        }
    }
}
