/*
 * Holds an inspector-set array of shaders; the class has no behaviour.
 */
using UnityEngine;

namespace PrideLin
{
    public class KoShaderList : MonoBehaviour
    {
        [SerializeField]
        private Shader[] _shadersToInclude;
    }
}
