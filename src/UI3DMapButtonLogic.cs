/*
 * Relays button actions on this object's UIButton3D to m_mapButton as a synthetic tap, and lets
 * callers dismiss that button's panel manager directly.
 */
using TelneTro;
using UnityEngine;

public class UI3DMapButtonLogic : MonoBehaviour
{
  public UIBtnChangePanel m_mapButton;

  private void Start()
  {
    gameObject.GetComponent<UIButton3D>().AddButtonActionDelegate(new EZButtonActionDelegate(this.toggleButton));
  }

  private void toggleButton(IUIObject obj)
  {
    POINTER_INFO lInput = new POINTER_INFO();
    lInput.evt = POINTER_INFO.INPUT_EVENT.TAP;
    m_mapButton.OnInput(lInput);
  }

  public void DismissMap()
  {
    m_mapButton.panelManager.Dismiss();
  }
}
