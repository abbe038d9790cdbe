/*
 * Editor gizmo that previews where the sibling EsJumpArcSpawner would place its instances. It
 * works out the flat-ground range of a launch built from _speed and _jumpSpeed and centres that
 * range on the object along its forward axis. It then draws one sphere per instance at heights
 * taken from GetPosition.
 */
namespace EndlessEngine {
  using UnityEngine;

  public class EsDebugJumpArcSpawner : MonoBehaviour {
#region EDITOR VARIABLES
    [SerializeField] private float _speed;
    [SerializeField] private float _gravity;
    [SerializeField] private float _jumpSpeed;
    
    [SerializeField] private float _sphereRadius = 1;
#endregion

#region VARIABLES
    private EsJumpArcSpawner _jumpArcSpawner;
#endregion

#region UNITY_CALLBACKS
    private void OnDrawGizmos() {
      // Cached on the first draw; if no EsJumpArcSpawner is attached, the calls below fail.
      if(_jumpArcSpawner == null) {
        _jumpArcSpawner = GetComponent<EsJumpArcSpawner>();
      }

      Vector3 position = transform.position + (Vector3.up * 0.5f) + transform.InverseTransformVector(_jumpArcSpawner.Offset);
      Vector3 forward = transform.forward;
      Vector3 up = transform.up;

      Vector2 vector = new Vector2(_speed, _jumpSpeed);
      
      float    v0   = vector.magnitude;
      float    g    = _gravity - Physics.gravity.y;
      Vector2  dir  = vector.normalized;
      // The dot product is the sine of the launch angle; its arc sine gives the angle in radians.
      float    fi   = Mathf.Asin(Vector2.Dot(Vector2.up, dir));
      
      // Range v0² sin(2φ) / g: with _speed 3, _jumpSpeed 4 and g 9.81, v0 is 5, sin(2φ) is 0.96
      // and maxX is about 2.45.
      float maxX = Mathf.Pow(v0, 2) * Mathf.Sin(2 * fi) / (g);
      
      position -= forward * maxX/2;
      
      // Spacing that puts the first and last spheres on the arc's two ends, so at least two
      // instances are needed; with 5 instances and maxX 2.45 the step is about 0.61 and half is 2.
      float step = maxX / (_jumpArcSpawner.NumberOfInstances - 1);
      int half = _jumpArcSpawner.NumberOfInstances / 2;

      Gizmos.DrawLine(position, position + forward * maxX);

      // The three ranges together cover indices 0 to NumberOfInstances - 1.
      DrawGizmos(position, 0, half, step, v0, g, fi);
      DrawGizmos(position, half, half + 1, step, v0, g, fi);
      DrawGizmos(position, half + 1, _jumpArcSpawner.NumberOfInstances, step, v0, g, fi);

      Vector3 nextPos = forward * half * step;
      Vector3 curvePos = _jumpArcSpawner.GetPosition(half * step, vector.magnitude, fi, g) * up;

      Gizmos.DrawLine(position + nextPos, position + nextPos + curvePos);
    }

    private void DrawGizmos(Vector3 pPosition, int pFrom, int pTo, float pStep, float pSpeed, float pGravity, float pAngle) {
      // Spheres get another half unit of lift on top of the one already in position, so they sit
      // half a unit above the lines OnDrawGizmos draws.
      pPosition += Vector3.up * 0.5f;

      Vector3 forward = transform.forward;
      Vector3 up = transform.up;

      for(int i = pFrom; i < pTo; i++) {
        Vector3 nextPosition = forward * i * pStep;

        Vector3 curvePosition = _jumpArcSpawner.GetPosition(i * pStep, pSpeed, pAngle, pGravity) * up;
        Gizmos.DrawSphere(pPosition + nextPosition + curvePosition, _sphereRadius);
      }
    }
#endregion
  }
}
