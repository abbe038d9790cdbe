/*
 * Holds the inspector-assigned references for one character prefab: attachment transforms, the
 * mesh renderer, foot transforms, arrays of animation indices and a zombie material. All of them
 * are exposed through getter-only properties, so nothing here changes them at runtime.
 */
using UnityEngine;

namespace UndeadCityRun
{
    public class UdCharacterInfo : MonoBehaviour
    {
        #region Inspector Attributes
        [SerializeField]
        private Transform _gunCannon;
        [SerializeField]
        private Renderer _meshRenderer;
        [SerializeField]
        private Transform _hand;
        [SerializeField]
        private Transform _menuHand;
        [SerializeField]
        private Transform _leftFoot;
        [SerializeField]
        private Transform _rightFoot;
        [SerializeField]
        private int[] _jumpAnimations;
        [SerializeField]
        private int[] _runAnimations;
        [SerializeField]
        private Material _zombieSkin;
        #endregion

        #region Properties
        public Transform GunCannon
        {
            get { return _gunCannon; }
        }

        public Renderer MeshRenderer
        {
            get { return _meshRenderer; }
        }

        public Transform Hand
        {
            get { return _hand; }
        }

        public Transform MenuHand
        {
            get { return _menuHand; }
        }

        public Transform LeftFoot
        {
            get { return _leftFoot; }
        }

        public Transform RightFoot
        {
            get { return _rightFoot; }
        }

        /// <summary>
        /// Both animation arrays are returned by reference. A caller that writes to their elements
        /// therefore changes the values stored on this component.
        /// </summary>
        public int[] JumpAnimations
        {
            get { return _jumpAnimations; }
        }

        public int[] RunAnimations
        {
            get { return _runAnimations; }
        }

        public Material ZombieSkin
        {
            get
            {
                return _zombieSkin;
            }
        }

        #endregion
    }
}
