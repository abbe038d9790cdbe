/*
 * Button subclass that can tint its child Graphics with the colour of the current selection state,
 * and raises an event when interactable changes. Children are gathered in Awake and whenever the
 * transform's children change. The button's own object and any child carrying
 * KoIgnoreButtonColorChanges are skipped. After the base transition, DoStateTransition gives each
 * gathered child the matching ColorBlock colour.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Quavarel.UI
{
    public class KoButton : UnityEngine.UI.Button
	{
		// Events
		[System.Serializable]
		public class InteractabilityChangedEvent : UnityEngine.Events.UnityEvent<bool> {}


		//Private varables
		[SerializeField]
		[ContextMenuItem ("Refresh Children", "RefreshChildrenGraphics")]
		bool applyColorToChildren = false;
		
		// Protected variables
		protected List<UnityEngine.UI.Graphic> childrenGraphics { get; private set; }


		// Events
		public InteractabilityChangedEvent                          OnInteractabilityChanged                           = new InteractabilityChangedEvent();

		
		// Properties
		public virtual bool                                         ApplyColorToChildren
		{
			get	{ return applyColorToChildren; }
			set	
			{ 
				applyColorToChildren = value;

				// Turning the option on reapplies the current state at once, so children take the
				// colour without waiting for the next transition; turning it off leaves their
				// colours as they are.
				if(applyColorToChildren)
				{
					DoStateTransition(currentSelectionState, true);
				}
			}
		}
		
		
		/// <summary>
		/// This property hides base.interactable rather than overriding it, so
		/// OnInteractabilityChanged fires only when it is set through a KoButton-typed reference,
		/// and only on an actual change.
		/// </summary>
		public virtual bool                                         interactable
		{
			get	{ return base.interactable; }
			set	
			{ 
				if (base.interactable != value)
				{
					base.interactable = value;
			
					if(OnInteractabilityChanged != null)
					{
						OnInteractabilityChanged.Invoke(base.interactable);
					}
				}
			}
		}
		
		public virtual UnityEngine.UI.ColorBlock                    colors
		{
			get { return base.colors; }
			set { base.colors = value; }
		}
		
		// Functions

		protected override void Awake()
		{
			base.Awake();

			RefreshChildrenGraphics();
		}

		protected void                  OnTransformChildrenChanged()
		{
			// The list is rebuilt and the colour reapplied at once, so newly added children match
			// the current state.
			RefreshChildrenGraphics();

			DoStateTransition(currentSelectionState, true);
		}
		
		protected override void         OnDestroy()
		{
			base.OnDestroy();

			if(childrenGraphics != null)
			{
				childrenGraphics.Clear();
				childrenGraphics = null;
			}
		}
			
		protected override void         DoStateTransition(SelectionState state, bool instant)
		{
			base.DoStateTransition(state, instant);

			if(ApplyColorToChildren && childrenGraphics != null)
			{
				// Starting from normalColor means any state not listed below keeps the normal
				// tint.
				Color color = colors.normalColor;
			
				switch (state)
				{
				case SelectionState.Disabled:
					color = colors.disabledColor;
					break;
				case SelectionState.Highlighted:
					color = colors.highlightedColor;
					break;
				case SelectionState.Normal:
					color = colors.normalColor;
					break;
				case SelectionState.Pressed:
					color = colors.pressedColor;
					break;

				}
			
				for(int i = 0; i < childrenGraphics.Count; ++i)
				{
					UnityEngine.UI.Graphic graphic = childrenGraphics[i];

					// Unity's bool conversion skips entries whose object was destroyed after the
					// last refresh.
					if(graphic)
					{
						graphic.color = color;
					}
				}
			}
		}
		
		protected virtual void          RefreshChildrenGraphics()
		{
			if(childrenGraphics != null)
			{
				childrenGraphics.Clear();
			}
			else
			{
				childrenGraphics = new List<UnityEngine.UI.Graphic>();
			}
			
			
			// Inactive children are not returned by default, and this object's own Graphic is
			// included, which the check below excludes so the base transition alone drives it.
			UnityEngine.UI.Graphic[] graphis  = GetComponentsInChildren<UnityEngine.UI.Graphic>();
			
			if (graphis != null)
			{
				for(int i = 0; i < graphis.Length; ++i)
				{
					UnityEngine.UI.Graphic graphic = graphis[i];
					
					if(graphic != null && graphic.gameObject != gameObject && graphic.GetComponent<KoIgnoreButtonColorChanges>() == null)
					{
						childrenGraphics.Add(graphic);
					}
				}
			}
		}
	}
}
