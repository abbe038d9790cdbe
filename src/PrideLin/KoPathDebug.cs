using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PrideLin
{
	/// <summary>
	/// Draw the path (only position) of the Transform target.
	/// </summary>
	public class KoPathDebug : MonoBehaviour
	{
		/// <summary>
		/// Target to record path.
		/// </summary>
		[SerializeField]
		private Transform _target;
		
		/// <summary>
		/// Draws the path during execution.
		/// </summary>
		[SerializeField]
		private bool _drawOnPlay;
		
		/// <summary>
		/// Frequency of path recording (in second).
		/// </summary>
		[SerializeField]
		private float _frequency = 0.5f;
		
		/// <summary>
		/// Path color.
		/// </summary>
		[SerializeField]
		private Color _pathColor = Color.white;
		
		/// <summary>
		/// Size of sphere node.
		/// </summary>
		[SerializeField]
		private float _nodeRadius = 0.5f;
		
		/// <summary>
		/// Offset of path. Usefull to show terrain below path.
		/// </summary>
		[SerializeField]
		private Vector3 _offset = Vector3.zero;

		/// <summary>
		/// Recording state of the path.
		/// </summary>
		[SerializeField]
		private bool _isRecording = true;
		
		/// <summary>
		/// Set the recording state of the path.
		/// </summary>
		public bool IsRecording
		{
			// Recording stops or resumes at the next coroutine step; resuming records the current
			// position at once.
			set { this._isRecording = value; }
		}
		
		/// <summary>
		/// Store all Path points.
		/// </summary>
		static private List<Vector3> _path = new List<Vector3>();

		/// <summary>
		/// Init Path and start the recording coroutine.
		/// </summary>
		void Start()
		{
			// _path is static and shared by every instance, so each Start wipes the points
			// recorded by other instances.
			_path = new List<Vector3>();
			
			if(_target == null)
			{
				// With no target set, the object carrying this component is tracked.
				_target = this.transform;
			}

			StartCoroutine(RecordPath());
		}

		/// <summary>
		/// Record the position of the target at the specified frequency only if recording a true.
		/// </summary>
		/// <returns>The coroutine.</returns>
		IEnumerator RecordPath()
		{
			while(true)
			{
				if(this._isRecording)
				{
					_path.Add(this._target.position);
					yield return new WaitForSeconds(this._frequency);
				}
				else
				{
					// While paused, this polls every frame instead of waiting _frequency.
					yield return null;
				}
			}
		}

		/// <summary>
		/// Clears the recording.
		/// </summary>
		public void ClearRecord()
		{
			_path = new List<Vector3>();
		}

		/// <summary>
		/// Called when gizmos are drawn.
		/// Draws path.
		/// </summary>
		void OnDrawGizmos()
		{
			// Gizmos are drawn in edit mode always, and in play mode only when _drawOnPlay is set.
			if(Application.isPlaying && !_drawOnPlay)
				return;

			Gizmos.color = this._pathColor;
			for(int i=0; i<_path.Count; ++i)
			{
				Vector3 lPosition = _path[i] + _offset;
				Gizmos.DrawSphere(lPosition, _nodeRadius); //draw a node on the path
				
				//link node with line
				if(i>0)
				{
					Vector3 lPreviousPosition = _path[i-1] + _offset;
					Gizmos.DrawLine (lPreviousPosition, lPosition);
				}
			}
		}
	}
}
