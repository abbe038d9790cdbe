/*
 * Marker component: KoButton leaves any child Graphic on an object carrying it out of its colour
 * tinting.
 */
using UnityEngine;

namespace Quavarel.UI
{
	public class KoIgnoreButtonColorChanges : KoBaseMonoBehaviour 
	{

	}
}
