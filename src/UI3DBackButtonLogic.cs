/*
 * Relays value changes on this object's UIButton3D to m_backButton as a synthetic tap, so pressing
 * it acts like pressing that button.
 */
using TelneTro;
using UnityEngine;

public class UI3DBackButtonLogic : MonoBehaviour
{
  public UIBtnChangePanel m_backButton;

  private void Start()
  {
    gameObject.GetComponent<UIButton3D>().AddValueChangedDelegate(new EZValueChangedDelegate(this.clickButton));
  }

  private void clickButton(IUIObject obj)
  {
    POINTER_INFO lInput; lInput = new POINTER_INFO();
    lInput.evt = POINTER_INFO.INPUT_EVENT.TAP;
    m_backButton.OnInput(lInput);
  }
}
