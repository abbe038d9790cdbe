using UnityEngine;
using UnityEngine.UI;

// Converts the UI elements to a grayscale material
public class UIGrayscaleButton : MonoBehaviour {


    // Public fields ==============================================
    [SerializeField]
	private Material _mat;

	[SerializeField]
	private Image[] _img;


    // Private fields ================================================
    private Button _self;


    // Private methods ===============================================
    // Use this for initialization
    void Start () {
        // Requires a Button on the same GameObject.
        _self = gameObject.GetComponent<Button>();
    }
    
    // Update is called once per frame
    void Update () {
		
        // Checked every frame, so the material follows interactable without any event.
        if (_self.interactable == false)
        {
            for (int i = 0; i < _img.Length; i++)
            { 
                _img[i].material = _mat;
            }
        }
        else
        {
            for (int i = 0; i < _img.Length; i++)
            { 
                // Setting null returns each Image to its default material.
                _img[i].material = null;
            }
        }
	}
}
