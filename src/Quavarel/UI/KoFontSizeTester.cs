using UnityEngine;
using UnityEngine.UI;
using System.Text;

namespace Quavarel.UI
{
	//------------------------------------------------------------------------------------------------------------------
	[RequireComponent(typeof(Text))]
	[ExecuteInEditMode]
	/// <summary>
	/// Display many text size (in Editor mode also). Usefull to test if a font is the same size on different device ressolution.
	/// </summary>
	public class KoFontSizeTester : KoBaseMonoBehaviour 
	{
		//--------------------------------------------------------------------------------------------------------------
		protected Text text;

		/// <summary>
		/// Adds Refresh to the field's right-click menu in the inspector, so edits to the label or
		/// sizes can be applied by hand.
		/// </summary>
		[ContextMenuItem("Refresh","Refresh")]
		public string label = "Size {0}";
		/// <summary>
		/// Custom sizes to test
		/// </summary>
		public int[] fontSizes = new int[]{8,10,12,14,16,18,20,22,24,28,32,36,40,42,48};

		//--------------------------------------------------------------------------------------------------------------
		protected override void Awake() 
		{
			base.Awake();
			text = GetComponent<Text>();

			// ExecuteInEditMode makes Awake run in the editor too, so the preview shows without
			// entering play mode.
			Refresh();
		}
		
		//--------------------------------------------------------------------------------------------------------------
		public void Refresh()
		{
			// Rich text must be on, or the size tags appear as plain text.
			text.supportRichText = true;

			StringBuilder lTextBuilder = new StringBuilder();
			for(int i=0;i<fontSizes.Length; ++i)
			{
				lTextBuilder.AppendFormat("<size={0}>",fontSizes[i]);
				// The label is a format string where {0} gets the size; stray braces in it make
				// AppendFormat throw.
				lTextBuilder.AppendFormat(label,fontSizes[i]);
				lTextBuilder.AppendLine("</size>");
			}

			text.text = lTextBuilder.ToString();
		}
	}
}
