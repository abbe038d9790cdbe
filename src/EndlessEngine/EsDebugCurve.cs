/*
 * Editor gizmo that previews jump and fall arcs from this object's position by stepping simple
 * physics in fixed time slices. The blue jump arc starts with an upward speed of _jumpForce and
 * the red fall arc starts with none; both use the same gravity. Each arc is drawn twice along Z:
 * once moving at _moveSpeed.x (the min path) and once at _moveSpeed.y (the max path). Spheres mark
 * each step and lines join each one to the previous step.
 */
namespace EndlessEngine {
  using UnityEngine;

  public class EsDebugCurve : MonoBehaviour {
#region EDITORVARIABLES
    [SerializeField] private float _duration = 5;
    [SerializeField] private float _step = 0.16f;

    [SerializeField] private float _jumpForce = 1;
    [SerializeField] private float _gravity = 1;
    [SerializeField] private Vector2 _moveSpeed = Vector2.zero;
    
    [SerializeField] private bool _showMin = true;
    [SerializeField] private bool _showMax = true;
    [SerializeField] private bool _showJump = true;
    [SerializeField] private bool _showFall = true;

    [SerializeField] float _sphereRadius = 0.25f;
    [SerializeField] Vector3 _offset = Vector3.zero;
#endregion

#region UNITY_CALLBACKS
    private void OnDrawGizmos() {
      // A step of zero or less would never advance startTime, so the loop below would not end.
      if(_step <= 0 || _duration <= 0) {
        return;
      }

      // Physics.gravity.y is normally negative, so this adds its size to the extra _gravity; with
      // _gravity 1 and the default -9.81 it gives 10.81.
      float gravity = _gravity - Physics.gravity.y;

      float startTime = 0;
      float jumpVelocity = _jumpForce;
      float fallVelocity = 0;

      Vector3 startPos = transform.position + _offset;
      float startXPos = startPos.x;

      float jumpStartYPos = startPos.y;
      float fallMaxHeight = startPos.y;
      
      float jumpStartZPos = startPos.z;
      float jumpMaxZPos = startPos.z;

      // Previous point of each path, so every new sphere can be joined by a line to the one before
      // it.
      float jumpLastYPos = jumpStartYPos;
      float fallLastYPos = fallMaxHeight;

      float jumpLastZPos = jumpStartZPos;
      float jumpMaxLastZPos = jumpMaxZPos;

      if(_showJump) {
        Gizmos.color = Color.blue;

        if(_showMin) {
          Gizmos.DrawSphere(new Vector3(startXPos, jumpStartYPos, jumpStartZPos), _sphereRadius);
        }

        if(_showMax) {
          Gizmos.DrawSphere(new Vector3(startXPos, jumpStartYPos, jumpMaxZPos), _sphereRadius);
        }
      }

      if(_showFall) {
        Gizmos.color = Color.red;

        if(_showMin) {
          Gizmos.DrawSphere(new Vector3(startXPos, fallMaxHeight, jumpStartZPos), _sphereRadius);
        }

        if(_showMax) {
          Gizmos.DrawSphere(new Vector3(startXPos, fallMaxHeight, jumpMaxZPos), _sphereRadius);
        }
      }

      // after initalized draw however many points we need
      startTime += _step;
      // With _duration 5 and _step 0.16, this runs for times 0.16 through 4.96 and draws 31 points
      // after the start.
      while(startTime < _duration) {
        jumpStartZPos += _step * _moveSpeed.x;
        jumpMaxZPos += _step * _moveSpeed.y;

        // Velocity is updated before position, so the first step already feels gravity: with
        // _jumpForce 1, gravity 10.81 and _step 0.16, velocity becomes about -0.73 and the height
        // drops about 0.12.
        jumpVelocity -= _step * gravity;
        fallVelocity -= _step * gravity;

        jumpStartYPos += jumpVelocity * _step;
        fallMaxHeight += fallVelocity * _step;

        if(_showJump) {
          Gizmos.color = Color.blue;

          Vector3 jumpStartPosition = new Vector3(0.0f, jumpStartYPos, jumpStartZPos);
          Vector3 jumpMaxPosition = new Vector3(0.0f, jumpStartYPos, jumpMaxZPos);

          if(_showMin) {
            Gizmos.DrawSphere(jumpStartPosition, _sphereRadius);
            Gizmos.DrawLine(jumpStartPosition, new Vector3(0.0f, jumpLastYPos, jumpLastZPos));
          }

          if(_showMax) {
            Gizmos.DrawSphere(jumpMaxPosition, _sphereRadius);
            Gizmos.DrawLine(jumpMaxPosition, new Vector3(0.0f, jumpLastYPos, jumpMaxLastZPos));
          }
        }

        if(_showFall) {
          Gizmos.color = Color.red;

          Vector3 fallMinPosition = new Vector3(0.0f, fallMaxHeight, jumpStartZPos);
          Vector3 fallMaxPosition = new Vector3(0.0f, fallMaxHeight, jumpMaxZPos);

          if(_showMin) {
            Gizmos.DrawSphere(fallMinPosition, _sphereRadius);
            Gizmos.DrawLine(fallMinPosition, new Vector3(0.0f, fallLastYPos, jumpLastZPos));
          }

          if(_showMax) {
            Gizmos.DrawSphere(fallMaxPosition, _sphereRadius);
            Gizmos.DrawLine(fallMaxPosition, new Vector3(0.0f, fallLastYPos, jumpMaxLastZPos));
          }
        }

        // Must run after drawing, since the lines above read the previous values.
        jumpLastYPos = jumpStartYPos;
        fallLastYPos = fallMaxHeight;
        jumpLastZPos = jumpStartZPos;
        jumpMaxLastZPos = jumpMaxZPos;

        startTime += _step;
      }
    }
#endregion
  }
}
