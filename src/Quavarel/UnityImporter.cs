/*
 * Collects objects for a calling type from two sources, and ImportAll returns the scene ones first
 * and then the created ones. ImportInstances takes MonoBehaviours of type T from the scene, while
 * CreateAndImportInstances constructs non-MonoBehaviour types found in every loaded assembly. Both
 * keep only types that carry AutoImport and that AutoImport.CanSystemImportClass accepts for the
 * caller.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

namespace Quavarel
{
    public class UnityImporter:IImporter
    {
		public UnityImporter ()
		{
		}

		#region IImporter implementation
		public List<T> ImportInstances<T> (System.Type callingType)
		{
			List<T> sceneExports = new List<T>();
			
			//Add all instances
			var instances = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>();
			
			foreach (MonoBehaviour behaviour in instances)
			{ 
				
				System.Type behaviourType = behaviour.GetType();
				if(behaviour is T && typeof(T).IsAssignableFrom(behaviourType) && IsAutoImport(callingType, behaviourType))
				{
					sceneExports.Add((T)(System.Object)behaviour);
				}
			}
			
			return sceneExports;
		}

		bool IsAutoImport (System.Type callingType, System.Type type)
	    {
			// Inherit is true, so a subclass passes this check through an AutoImport on its base
			// class, and only the first attribute found is used.
			var attributes = type.GetCustomAttributes(typeof(AutoImport), true);
			AutoImport attrib = null;
			if(attributes != null && attributes.Length > 0)
			{
				attrib = attributes[0] as AutoImport;
			}

			if(attrib != null && AutoImport.CanSystemImportClass(callingType, type))
			{
				return true;
			}

			return false;
		}

		public List<T> CreateAndImportInstances<T> (System.Type callingType)
		{
			List<T> instances = new List<T> ();
			foreach(Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type type in assembly.GetTypes ())
				{		
				
					if (IsAutoImport (callingType, type))
					{
						

						// MonoBehaviours are skipped here, because only the scene search supplies
						// them.
						bool IsMono = typeof(MonoBehaviour).IsAssignableFrom(type);
						
						if(!IsMono)
						{
							// This needs a public parameterless constructor, and the cast to T
							// throws if the type is not a T.
							object newInstance = Activator.CreateInstance(type);
							instances.Add( (T)newInstance);
						}
					}
				}
			}

			
			return instances;
		}

		public List<T> ImportAll<T> (System.Type callingType)
		{
			List<T> behaviours = new List<T>();
			behaviours.AddRange(ImportInstances<T>(callingType));
			behaviours.AddRange(CreateAndImportInstances<T>(callingType));
			
			
			
			return behaviours;
		}
		#endregion
    }
}
