/*
 * Plain singleton: the static constructor creates one T with Activator.CreateInstance, so T needs
 * a public parameterless constructor, and Instance returns that object.
 */
using System;
using UnityEngine;

namespace PrideLin
{
	public class KoSingleton<T>
	{
		private static T _instance = default(T);

		static KoSingleton() { _instance = Activator.CreateInstance<T>(); }

		public static T Instance
		{
			get { return _instance; }
		}
	}	
}
