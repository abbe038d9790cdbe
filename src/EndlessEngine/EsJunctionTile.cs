/*
 * A serializable tile that also lists the zones that can follow it.
 */
using UnityEngine;
using PrideLin;
using System;
using System.Collections.Generic;

namespace EndlessEngine
{
	[Serializable]
	public class EsJunctionTile : EsTile
	{
		[SerializeField] private List<EsNextZone> _nextZones;

		public EsJunctionTile() : this(string.Empty)
		{

		}

		public EsJunctionTile(string pName) : base(pName)
		{

		}

		/// <summary>
		/// The copy gets its own list holding the same elements, so adding or removing zones later
		/// leaves the original unchanged; a null original or a null list gives an empty list.
		/// </summary>
		public EsJunctionTile(EsJunctionTile pOriginal) : base(pOriginal)
		{
			if(pOriginal == null || pOriginal.NextZones == null)
			{
				_nextZones = new List<EsNextZone>();
				return;
			}
			
			_nextZones = new List<EsNextZone>(pOriginal.NextZones);
		}
		
		public List<EsNextZone> NextZones
		{
			get{ return _nextZones; } 
			set{ _nextZones = value; }
		}
	}
}
