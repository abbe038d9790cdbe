/*
 * Forwards Unity's visibility messages for this object's renderer to two assignable actions, so
 * other code can react without subclassing.
 */
using UnityEngine;

namespace PrideLin
{
  public class KoVisibleChecker : MonoBehaviour
  {
    private System.Action _becameVisible;

    private System.Action _becameInvisible;

    public System.Action BecameVisible
    {
      get { return _becameVisible; }
      set { _becameVisible = value; }
    }

    public System.Action BecameInvisible
    {
      get { return _becameInvisible; }
      set { _becameInvisible = value; }
    }

    void OnBecameVisible()
    {
      // With no action assigned, the message is simply ignored.
      if (_becameVisible != null)
      {
        _becameVisible();
      }
    }

    void OnBecameInvisible()
    {
      if (_becameInvisible != null)
      {
        _becameInvisible();
      }
    }
  }
}
