/*
 * Shows the gray sprite on this object's Button while it is not interactable and restores the
 * sprite it had at Awake once it is interactable again.
 */
using UnityEngine;
using UnityEngine.UI;

public class InactiveButton : MonoBehaviour {

    [SerializeField]
    Sprite grayButton;

    Sprite normButton;

    Button selfButton;

    void Awake()
    {
        selfButton = GetComponent<Button>();
        normButton = selfButton.image.sprite;
    }

    void Update()
    {
        // The sprite checks skip the assignment when the right sprite is already showing, so the
        // per-frame check usually writes nothing.
        if(selfButton.interactable == false && selfButton.image.sprite != grayButton)
        {
            selfButton.image.sprite = grayButton;
        }
        else if (selfButton.interactable == true && selfButton.image.sprite != normButton)
        {
            selfButton.image.sprite = normButton;
        }
    }
}
