/*
 * Base for singleton managers that register themselves with the loader on Start, at a priority
 * subclasses may override, and expose a settable loaded flag.
 */
using UnityEngine;
namespace Quavarel.Managers
{
	public abstract class KoLoadableManager<T>:KoSingletonManager<T> where T : KoBaseMonoBehaviour, ILoadable
	{
		protected bool isLoaded = false;

		protected KoLoadableManager ()
		{
		}

		public bool IsLoaded
		{
			get {return isLoaded;}
			set {isLoaded = value;}
		}
		
		protected override void Start()
		{
			base.Start ();
			
			KoLoader.Get.Register(this as ILoadable, LoadPrority);
		}
		
		public virtual int LoadPrority
		{
			get{return 0;}
		}
	}
}
