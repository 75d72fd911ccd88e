/*
 * Shows the player's cash and star totals in two optional text fields, filling both on enable and
 * then refreshing only the cash count while subscribed to the wallet's cash-change event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ResourceReadouts : MonoBehaviour
{
  [SerializeField]
  private Text m_StarCounter;
  [SerializeField]
  private Text m_CashCounter;
  private int m_Cash;

  public ResourceReadouts()
  {
  }

  private void OnEnable()
  {
    this.m_Cash = Player.UserWallet.GetCashAmount();
    if ((Object) this.m_CashCounter != (Object) null)
      this.m_CashCounter.text = this.m_Cash.ToString();
    if ((Object) this.m_StarCounter != (Object) null)
      this.m_StarCounter.text = Player.UserWallet.GetStarCount().ToString();
    PlayerWallet.s_UpdateCash += new Action(this.UpdateCash);
  }

  private void OnDisable()
  {
    // Unsubscribing here keeps a disabled readout from receiving cash updates.
    PlayerWallet.s_UpdateCash -= new Action(this.UpdateCash);
  }

  private void UpdateCash()
  {
    // Skips the text write when the wallet's cash equals the last value shown.
    if (this.m_Cash == Player.UserWallet.GetCashAmount())
      return;
    this.m_Cash = Player.UserWallet.GetCashAmount();
    if ((Object) this.m_CashCounter != (Object) null)
      this.m_CashCounter.text = this.m_Cash.ToString();
  }
}
