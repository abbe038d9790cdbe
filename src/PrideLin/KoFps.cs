using UnityEngine;

namespace PrideLin
{
	/// <summary>
	/// Display the current FPS (Frame per second).
	/// </summary>
	public class KoFps : MonoBehaviour
	{
		/// <summary>
		/// Interval (in sec) between two FPS average measure. default:0.5sec
		/// </summary>
		[SerializeField]
		private float _updateInterval = 0.5f;

		/// <summary>
		/// Accumulated FPS
		/// 
		/// Average FPS = _accumulatedFps/_frames
		/// </summary>
		private float _accumulatedFps;
		
		/// <summary>
		/// Amount of frames in interval
		/// 
		/// Average FPS = _accumulatedFps/_frames
		/// </summary>
		private int _frames;
		
		/// <summary>
		/// Left time (in sec) until next refresh (it cost a little performance to refresh one update, we avoid to refresh each update)
		/// </summary>
		private float _timeleft;
		
		/// <summary>
		/// FPS text DisplayI.
		/// </summary>
		private string _fpsDisplay = "0 FPS";
		
		/// <summary>
		/// FPS text color.
		/// </summary>
		private Color _color = Color.white;

		/// <summary>
		/// Called at start.
		/// Init the don't destroy option and the timeleft between two refresh.
		/// </summary>
		void Start()
		{
			DontDestroyOnLoad(gameObject);
			_timeleft = _updateInterval;
		}

		/// <summary>
		/// Called when update.
		/// Count the average FPS and store it into _fpsDisplay, each x seconds.
		/// </summary>
		void Update()
		{
			_timeleft -= Time.deltaTime;
			// Each frame adds its own rate scaled by timeScale; at deltaTime 0.02 and timeScale 1
			// this adds 50. When paused with timeScale 0, it adds 0.
			_accumulatedFps += Time.timeScale/Time.deltaTime;
			++_frames;
			
			// Interval ended - update GUI text and start new level
			if(_timeleft <= 0.0)
			{
			    // display two fractional digits (f2 format)
				float lFps = _accumulatedFps/_frames;
			    // The shown value is the mean of the per-frame rates over roughly _updateInterval
			    // seconds.
			    _fpsDisplay = string.Format("{0:F2} FPS",lFps);
				
				// Below 10 is red, from 10 up to 30 is yellow, and 30 or more is green.
				if(lFps < 10.0f)
				{
					_color = Color.red;
				}
				else if(lFps < 30.0f)
				{
					_color = Color.yellow;
				}
				else
				{
					_color = Color.green;
				}
				
				_timeleft = _updateInterval;
				_accumulatedFps = 0.0F;
				// All accumulators restart together, so each window is averaged on its own.
				_frames = 0;
			}
		}
		
		/// <summary>
		/// OnGUI is called for rendering and handling GUI events.
		/// This FPS is displayed in the top left of the screen
		/// </summary>
		void OnGUI()
		{
			GUI.color = _color;
			// Fixed 100x20 box at the top-left, so long text gets cut off.
			GUI.Label(new Rect(10, 10, 100, 20), _fpsDisplay);
		}
	}
}
