// Stand-in for a projected-shadow component the game's art uses: keeps its opacity and its dummy shadow object.
using UnityEngine;

public class ShadowProjector : MonoBehaviour
{
    public Transform _ShadowDummy;

    [SerializeField]
    private float shadowOpacity = 1f;

    public float ShadowOpacity
    {
        get { return shadowOpacity; }
        set { shadowOpacity = Mathf.Clamp01(value); }
    }
}
