/*
 * Lays pawns along a parabola built from the player's jump force, dive force and gravity, which it
 * reads from the level manager. Spawn turns those values into a launch speed, an angle and a
 * horizontal range, and shifts the start back half that range so the arc is centered on the
 * spawner. The private Spawn then places pawn i at i steps forward, with a height taken from
 * GetPosition.
 */
using System.Collections.Generic;
using PrideLin;
using UnityEngine;

namespace EndlessEngine
{
    public class EsJumpArcSpawner : EsSpawnerBase
    {
        protected override void Spawn(List<GameObject> pPawns)
        {
            float jumpForce = 0f;
            float diveForce = 0f;
            float gravity = 0f;
            
            KoSingletonComponent<EsLevelManager>.Instance.GetPlayerSettings(ref jumpForce, ref diveForce, ref gravity);

            // The jump force is the x component and the dive force the y component. The angle is
            // the arc sine of the normalized y. For example, 3 and 4 give a speed of 5 and an
            // angle of about 0.927 rad.
            Vector2 velocity = new Vector2(jumpForce, diveForce);
            float speed = velocity.magnitude;
            Vector2 velDir = velocity.normalized;
            // The dot product is the sine of the launch angle; its arc sine gives the angle in radians.
            float angle = Mathf.Asin(Vector2.Dot(Vector2.up, velDir));

            Vector3 position = transform.position + transform.InverseTransformVector(_offset);
            Vector3 forward = transform.forward;

            // This is the projectile range, v² · sin 2θ / g. With speed 5, an angle of 0.927 rad
            // and a gravity of 10, it is 25 · 0.96 / 10 = 2.4. With 5 instances the step between
            // pawns is 2.4 / 4 = 0.6.
            float distanceEnd = Mathf.Pow(velocity.magnitude, 2f) * Mathf.Sin(2f * angle) / gravity;
            position -= forward * distanceEnd / 2f;
            float step = distanceEnd / (_numberOfInstances - 1);

            int middle = _numberOfInstances / 2;
            
            // Together the three ranges cover indices 0 to _numberOfInstances − 1, so every pawn
            // is placed once. pPawns must hold at least that many entries.
            Spawn(pPawns, position, 0 , middle, step, speed, gravity, angle);
            Spawn(pPawns, position, middle, middle + 1, step, speed, gravity, angle);
            Spawn(pPawns, position, middle + 1, _numberOfInstances, step, speed, gravity, angle);
        }

        /// <summary>
        /// Each pawn's rotation is the spawner's Euler angles plus i times _rotationToAdd.
        /// _onSpawnPawn, when set, runs after the pawn is moved.
        /// </summary>
        private void Spawn(List<GameObject> pPawns, Vector3 pPosition, int pFrom, int pTo, float pStep, float pSpeed, float pGravity, float pAngle)
        {
            Vector3 euler = transform.eulerAngles;
            Vector3 forward = transform.forward;
            Vector3 up = transform.up;
            
            for (int i = pFrom; i < pTo; i++)
            {
                Vector3 posForward = forward * i * pStep;
                Vector3 posUp = GetPosition((i * pStep), pSpeed, pAngle, pGravity) * up;
                GameObject instance = pPawns[i];
                Transform instanceTransform = instance.transform;
                
                instanceTransform.position = pPosition + posForward + posUp;
                instanceTransform.eulerAngles = euler + (i * _rotationToAdd);
                if (_onSpawnPawn != null)
                    _onSpawnPawn(instance);
            }
        }

        /// <summary>
        /// This is the trajectory height x · tanθ − g · x² / (2 (v cosθ)²). It is 0 at distance 0
        /// and again at the range computed in Spawn, so the first and last pawns sit at the
        /// spawner's height.
        /// </summary>
        public float GetPosition(float pDistance, float pSpeed, float pAngle, float pGravity)
        {
            return pDistance * Mathf.Tan(pAngle) - pGravity * Mathf.Pow(pDistance, 2f) /
                (2 * Mathf.Pow(pSpeed * Mathf.Cos(pAngle), 2f));
        }
    }
}
