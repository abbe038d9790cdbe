/*
 * Inspector references for one shop category: its title text and container object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UdShopCategory : MonoBehaviour
{
    public Text categoryTitle;
    public GameObject container;
}
