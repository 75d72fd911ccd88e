/*
 * Closes whichever menu is on top when Click is called.
 */
using UnityEngine;

public class PopupBG : MonoBehaviour
{
  public PopupBG()
  {
  }

  public void Click()
  {
    MenuManager.Instance.CloseTop();
  }
}
