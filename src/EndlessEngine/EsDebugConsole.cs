/*
 * Base behaviour for in-game debug panels. Each frame, Update watches the back-quote key, flips
 * one static flag shared by every instance, and calls the matching virtual hook. Subclasses draw
 * their own controls in OnGUI, using QuickButton for fixed-size buttons.
 */
namespace EndlessEngine {
  using UnityEngine;

  public class EsDebugConsole : MonoBehaviour {
#region CONSTANTS
    protected const float BUTTON_WIDTH = 200f;
    protected const float BUTTON_HIEGHT = 50f;
#endregion

#region VARIABLES
    /// <summary>
    /// Static, so each instance's Update toggles this same flag; with two instances in a scene, one
    /// key press flips it twice.
    /// </summary>
    protected static bool consoleActive = false;
#endregion

#region PROPERTIES
    private static bool godMode = false;
    public static bool GodMode {
      // Reads true whenever the console is open, whatever godMode holds.
      get { return godMode || EsDebugConsole.consoleActive; }
    }
    
    public static bool ConsoleActive {
      get { return consoleActive; }
    }
#endregion

    #region PUBLIC_FUNCTIONS
    protected bool QuickButton(string buttonText) {
      return QuickButton(buttonText, EsDebugConsole.BUTTON_WIDTH, EsDebugConsole.BUTTON_HIEGHT);
    }
    
    protected bool QuickButton(string buttonText, float width, float height) {
      return GUILayout.Button(buttonText, GUILayout.Width(width), GUILayout.Height(height));
    }

    protected virtual void OnConsoleBecameActive() {
    }

    protected virtual void OnConsoleBecameInActive() {
    }
#endregion

#region UNITY_CALLBACKS  
    private void Update() {
      if (Input.GetKeyDown(KeyCode.BackQuote)) {
        consoleActive = !consoleActive;
        if (consoleActive) { this.OnConsoleBecameActive(); } else { this.OnConsoleBecameInActive(); }
      }
    }

    protected virtual void OnGUI() {
    }
#endregion
  }
}
