/*
 * Scrolls this RectTransform up or down by speed units per second and snaps it back to the reset
 * transform's local position, or its own starting one, once it passes the limit transform.
 */
using UnityEngine;
using UnityEngine.UI;
using Quavarel;

public class UdCreditText : KoBaseMonoBehaviour 
{
	[SerializeField]
	protected Transform limit;

	[SerializeField]
	protected Transform resetPosition;
	
	protected Vector3 initialPosition;

	[SerializeField]
	protected bool upwards = true;

	[SerializeField]
	protected float speed = 5f;
	
	protected override void Start ()
	{
		base.Start ();

		if(resetPosition) initialPosition = resetPosition.localPosition;
		else initialPosition = transform.localPosition;
	}
	
	protected void Update () 
	{
		Vector3 displacement = speed * Time.deltaTime * ( (upwards) ? Vector3.up : Vector3.down );

		transform.Translate(displacement);

		RectTransform maskTrans = transform as RectTransform;
		
		Vector3[] worldPosition = new Vector3[4];
		maskTrans.GetWorldCorners (worldPosition);
		
		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so indexes 1 and 3
		// are both top corners and both directions test the top edge against the limit.
		Vector3 bottomMarker = worldPosition [1];
		Vector3 topMarker = worldPosition [3];

		if( (upwards && topMarker.y > limit.position.y) || (!upwards && bottomMarker.y < limit.position.y) )
		{
			transform.localPosition = initialPosition;
		}
	}
}
