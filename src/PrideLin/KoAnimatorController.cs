using UnityEngine;

namespace PrideLin
{
	/// <summary>
	/// Controller for Animator.
	/// </summary>
	public class KoAnimatorController : MonoBehaviour
	{
		/// <summary>
		/// Animator.
		/// </summary>
		[SerializeField]
		protected Animator _animator;

		/// <summary>
		/// Sub animators. A sub-animator move with the main animator (but the root motion state isn't sent)
		/// </summary>
		[SerializeField]
		protected Animator[] _subAnimators = new Animator[0];
		
		/// <summary>
		/// Previous animator speed.
		/// </summary>
		private float _previousAnimatorSpeed;
		
		/// <summary>
		/// Previous speeds of sub animators.
		/// </summary>
		private float[] _previousAnimatorSpeeds = new float[0];

		#region Every Animator Wrapper Method
		/// <summary>
		/// Sets the hashed parameter trigger to the specified value.
		/// </summary>
		/// <param name="pId">Id.</param>
		protected virtual void SetTrigger(int pId)
		{
			// The main animator always gets the value, while sub-animators get it only when
			// enabled, so a sub-animator enabled later misses earlier changes.
			_animator.SetTrigger(pId);

			for(int i = 0; i < _subAnimators.Length; ++i)
			{
				// A null entry in _subAnimators would throw here, so the array must hold only
				// assigned animators.
				if(!_subAnimators[i].enabled)
					continue;

				_subAnimators[i].SetTrigger(pId);
			}
		}

		/// <summary>
		/// Sets the named parameter trigger to the specified value.
		/// </summary>
		/// <param name="pName">Name.</param>
		protected virtual void SetTrigget(string pName)
		{
			_animator.SetTrigger(pName);

			for(int i = 0; i < _subAnimators.Length; ++i)
			{
				if(!_subAnimators[i].enabled)
					continue;

				_subAnimators[i].SetTrigger(pName);
			}
		}
		
		/// <summary>
		/// Sets the hashed parameter property to the specified value.
		/// </summary>
		/// <param name="pId">Id.</param>
		/// <param name="pValue">Value.</param>
		protected virtual void SetFloat(int pId, float pValue)
		{
			_animator.SetFloat(pId, pValue);

			for(int i = 0; i < _subAnimators.Length; ++i)
			{
				if(!_subAnimators[i].enabled)
					continue;

				_subAnimators[i].SetFloat(pId, pValue);
			}
		}
		
		/// <summary>
		/// Sets the named parameter property to the specified value.
		/// </summary>
		/// <param name="pName">Name.</param>
		/// <param name="pValue">Value.</param>
		protected virtual void SetFloat(string pName, float pValue)
		{
			_animator.SetFloat(pName, pValue);

			for(int i = 0; i < _subAnimators.Length; ++i)
			{
				if(!_subAnimators[i].enabled)
					continue;

				_subAnimators[i].SetFloat(pName, pValue);
			}
		}
		
		/// <summary>
		/// Sets the hashed parameter property to the specified value.
		/// </summary>
		/// <param name="pId">Id.</param>
		/// <param name="pValue">Value.</param>
		protected virtual void SetBool(int pId, bool pValue)
		{
			_animator.SetBool(pId, pValue);
			for(int i = 0; i < _subAnimators.Length; ++i)
			{
				if(!_subAnimators[i].enabled)
					continue;

				_subAnimators[i].SetBool(pId, pValue);
			}
		}
		
		/// <summary>
		/// Sets the named parameter property to the specified value.
		/// </summary>
		/// <param name="pName">Name.</param>
		/// <param name="pValue">Value.</param>
		protected virtual void SetBool(string pName, bool pValue)
		{
			_animator.SetBool(pName, pValue);
			for(int i = 0; i < _subAnimators.Length; ++i)
			{
				if(!_subAnimators[i].enabled)
					continue;

				_subAnimators[i].SetBool(pName, pValue);
			}
		}
		
		/// <summary>
		/// Gets the value of a bool parameter.
		/// </summary>
		/// <returns>The bool.</returns>
		/// <param name="pName">Name.</param>
		protected virtual bool GetBool(string pName)
		{
			// Reads the main animator only; sub-animators are assumed to mirror it.
			return _animator.GetBool(pName);
		}
		
		/// <summary>
		/// Gets the value of a bool parameter.
		/// </summary>
		/// <returns>The bool.</returns>
		/// <param name="pId">Id.</param>
		protected virtual bool GetBool(int pId)
		{
			return _animator.GetBool(pId);
		}
		#endregion

		#region Pausable implementation

		/// <summary>
		/// Method to pause animation (usefull when animation is related on physic).
		/// </summary>
		public virtual void Pause()
		{
			_animator.speed = 0;
			for(int i = 0; i < _subAnimators.Length; ++i)
			{
				// Pause and UnPause also reach disabled sub-animators, unlike the parameter
				// setters.
				_subAnimators[i].speed = 0;
			}
		}
		
		/// <summary>
		/// Called when unpausing.
		/// </summary>
		public virtual void UnPause()
		{
			// Always restores speed 1, whatever speed was in use before Pause.
			_animator.speed = 1;
			for(int i = 0; i < _subAnimators.Length; ++i)
			{
				_subAnimators[i].speed = 1;
			}
		}

		#endregion
	}
}
