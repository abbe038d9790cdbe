/*
 * Copies the CurvedWorld controller's three bend values into the same-named float properties of
 * every material on this renderer. This happens once in Start, so later changes on the controller
 * are not picked up.
 */
using UnityEngine;
using PrideLin;
using VacuumShaders.CurvedWorld;

namespace EndlessEngine
{
	public class EsCurvedObject : MonoBehaviour
	{
		void Start()
		{
			Material[] rpMaterials = GetComponent<Renderer>().materials;
			CurvedWorld_Controller rCurvedController = CurvedWorld_Controller.get;
			float rX = rCurvedController._V_CW_Bend_X;
			float rY = rCurvedController._V_CW_Bend_Y;
			float rZ = rCurvedController._V_CW_Bend_Z;
			foreach( Material rMaterial in rpMaterials )
			{
				rMaterial.SetFloat( "_V_CW_Bend_X", rX );
				rMaterial.SetFloat( "_V_CW_Bend_Y", rY );
				rMaterial.SetFloat( "_V_CW_Bend_Z", rZ );
			}
		}
	}
}
