/*
 * Drives one store entry: Init fills its art, price, flag and name from a StoreData record, and
 * ClickItem routes a press to an in-app purchase, a cash purchase, a rewarded video or a free
 * grant. Each successful route reaches GiveItem, which adds the listed items to the wallet, plays
 * cash effects and updates limit and ad state, and then the post-purchase callback runs. Ad
 * entries re-check their daily limit and video availability every 2.5 seconds in Update, and cash
 * entries recolor their price when the wallet's cash changes.
 */
using System;
using Core;
using TALDAVIO;
using UnityEngine;
using UnityEngine.UI;

public class StoreItem : MonoBehaviour
{
  /// <summary>
  /// Flag color keys for ColorManager: limited offers use the magenta key, other bonus tags the red
  /// one.
  /// </summary>
  private const string LIMITCOLOR = "ShopMagenta";
  private const string DISCOUNTCOLOR = "ShopRed";
  public const string REWARDEDVIDEOID = "Reward";
  [SerializeField]
  protected Image m_Image;
  [SerializeField]
  private SpriteColorer m_BG;
  [SerializeField]
  protected Text m_NameText;
  [SerializeField]
  protected Text m_BonusText;
  [SerializeField]
  protected SpriteColorer m_Flag;
  [SerializeField]
  protected GameObject m_CashIcon;
  [SerializeField]
  protected GameObject m_AdIcon;
  [SerializeField]
  protected Text m_Cost;
  [SerializeField]
  private Shadow m_CostShadow;
  [SerializeField]
  protected GameObject m_PriceObject;
  [SerializeField]
  private ParticleSystem m_BuyParticle;
  [SerializeField]
  private UIDesaturater m_Desat;
  [SerializeField]
  protected UIButtonBloop m_Bloop;
  [SerializeField]
  protected Button m_Button;
  [SerializeField]
  private ParticleSystem m_AdParticle;
  /// <summary>
  /// Set by subclasses to suppress the ad particles in AdCallback.
  /// </summary>
  protected bool m_IgnoreParticles;
  protected StoreData m_Data;
  protected Action m_PostPurchaseAction;
  protected bool m_IgnoreConfirm;
  protected bool m_Inited;
  /// <summary>
  /// Countdown to the next CheckAds for ad entries; each check resets it to 2.5 seconds.
  /// </summary>
  private float m_AdTimer;
  private bool m_IsAd;
  private string m_Source;

  public StoreItem()
  {
  }

  public virtual void Init(StoreData data, Action action, string source, bool ignoreConfirm = false)
  {
    ((Behaviour) this.m_CostShadow).enabled = true;
    this.m_Source = source;
    this.m_Data = data;
    this.m_PostPurchaseAction = action;
    this.m_Inited = true;
    this.m_IgnoreConfirm = ignoreConfirm;
    // Limited entries at Index 0 or 1 that have reached their purchase limit stop here, neither
    // activated nor filled in.
    if (this.m_Data.Limit > 0 && this.m_Data.Index < 2 && !Player.UserWallet.NotAtPurchaseLimit(this.m_Data.ID, this.m_Data.Limit))
      return;
    this.gameObject.SetActive(true);
    if (!string.IsNullOrEmpty(this.m_Data.BGColor))
      this.m_BG.ChangeColor(this.m_Data.BGColor);
    // The sprite path is "Art/" plus the record's Image name; when no sprite loads, the Image
    // object is hidden instead of showing blank.
    this.m_Image.sprite = Resources.Load<Sprite>("Art/" + this.m_Data.Image);
    ((Component) this.m_Image).gameObject.SetActive((UnityEngine.Object) this.m_Image.sprite != (UnityEngine.Object) null);
    if (!Str.IsEmpty(this.m_Data.StoreFX))
    {
      // The effect prefab is parented under the image keeping its local transform, so it follows
      // the image's layout.
      GameObject original = Resources.Load<GameObject>("Art/StoreFX/" + this.m_Data.StoreFX);
      if ((UnityEngine.Object) original != (UnityEngine.Object) null)
        UnityEngine.Object.Instantiate<GameObject>(original).transform.SetParent(((Component) this.m_Image).transform, false);
    }
    // An ad entry shows the flag even when it has no bonus tag.
    this.m_IsAd = this.m_Data.GiveItems.Contains("Reward");
    bool flag = !string.IsNullOrEmpty(this.m_Data.BonusTag);
    ((Component) this.m_Flag).gameObject.SetActive(flag || this.m_IsAd);
    if (flag)
    {
      // A limited offer passes its limit as the tag's argument, e.g. a limit of 3 passes "3".
      this.m_Flag.ChangeColor(this.m_Data.Limit > 0 ? "ShopMagenta" : "ShopRed");
      if (this.m_Data.Limit > 0)
        this.m_BonusText.text = LocUtil.Localize(this.m_Data.BonusTag, this.m_Data.Limit.ToString());
      else
        this.m_BonusText.text = LocUtil.Localize(this.m_Data.BonusTag);
    }
    this.m_CashIcon.SetActive(this.m_Data.CostCash > 0);
    this.m_AdIcon.SetActive(this.m_IsAd);
    // The price text starts as the localized free label and is replaced by the cash amount or the
    // IAP price; being offline overrides all of these.
    string str = LocUtil.Localize("Sheet1/Free");
    // For ad entries this overwrites the flag color and bonus text set above and starts the 2.5
    // second timer.
    this.CheckAds();
    this.m_Cost.color = Color.white;
    if (this.m_Data.CostCash > 0)
    {
      str = this.m_Data.CostCash.ToString();
      // An unaffordable cash price is drawn in the reject color with its shadow off; ReInit
      // reverses this once the player can afford it.
      if (!Player.UserWallet.CanAffordItem(this.m_Data.CostCash))
      {
        this.m_Cost.color = ColorManager.GetColor("RejectRed");
        ((Behaviour) this.m_CostShadow).enabled = false;
      }
    }
    else if (!string.IsNullOrEmpty(this.m_Data.IAPID))
      str = IAPPurchaseManager.Instance.GetProductCost(this.m_Data.IAPID, string.Empty);
    if (Application.internetReachability == NetworkReachability.NotReachable)
      str = LocUtil.Localize("Offline");
    this.m_Cost.text = str;
    if (!((UnityEngine.Object) this.m_NameText != (UnityEngine.Object) null))
      return;
    string str1 = LocUtil.Localize(this.m_Data.Name);
    // Unnamed entries are labelled from the last GiveAmounts value, which must then exist, e.g.
    // amounts [100, 2] pass "2".
    if (string.IsNullOrEmpty(this.m_Data.Name))
      str1 = LocUtil.Localize("Sheet1/Multiplier", this.m_Data.GiveAmounts[this.m_Data.GiveAmounts.Count - 1].ToString());
    this.m_NameText.text = str1;
  }

  private void Update()
  {
    if (!this.m_IsAd)
      return;
    // Scaled deltaTime is used, so the recheck stalls while the time scale is zero.
    this.m_AdTimer -= Time.deltaTime;
    if ((double) this.m_AdTimer > 0.0)
      return;
    this.CheckAds();
  }

  public virtual void ClickItem()
  {
    AudioManager.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
    // Without Init there is no data, so a click only plays the buy particle.
    if (!this.m_Inited)
    {
      RealtimeFX.Play(this.m_BuyParticle);
    }
    else
    {
      // An IAP ID takes priority over a cash cost, and the rewarded video is reached only when the
      // entry has neither.
      if (!string.IsNullOrEmpty(this.m_Data.IAPID))
      {
        if (Application.internetReachability == NetworkReachability.NotReachable)
          MenuManager.Instance.OpenMenu<MenuNotConnected, NullMenuData>((NullMenuData) null);
        else
          PurchaseManager.Instance.PurchaseItem(this.m_Data, new Action(this.FinishPurchase), this.m_IgnoreConfirm, this.m_Source);
      }
      else if (this.m_Data.CostCash > 0)
        PurchaseManager.Instance.PurchaseItem(this.m_Data, new Action(this.FinishCashPurchase), this.m_IgnoreConfirm, this.m_Source);
      else if (this.m_Data.GiveItems.Contains("Reward"))
        this.WatchRewardedVideo();
      else
        this.FinishPurchase();
    }
  }

  private void FinishCashPurchase()
  {
    float num = 1f;
    // GiveItems[0] is read before the count check, so the list must not be empty; the discount
    // applies only to a single customization item the wallet reports temporary time for.
    ItemData itemData = DataBase<ItemData, ItemDataDB>.Get(this.m_Data.GiveItems[0]);
    if (this.m_Data.GiveItems.Count == 1 && itemData.Type == ItemType.Customization && Player.UserWallet.TempItemTime(itemData.ID) > 0L)
      num = FloatPropertyDB.GetFloat("TempItemDiscount");
    // Cash is removed only when PurchaseManager calls back, and the int cast truncates, e.g. a
    // cost of 333 at factor 0.5 removes 166.
    Player.UserWallet.RemoveCash((int) ((float) this.m_Data.CostCash * num), null);
    this.FinishPurchase();
  }

  private void FinishPurchase()
  {
    // RealtimeFX.Play then restarts the same system by simulation when it carries a RealtimeFX
    // component.
    if ((UnityEngine.Object) this.m_BuyParticle != (UnityEngine.Object) null)
    {
      this.m_BuyParticle.Play();
      RealtimeFX.Play(this.m_BuyParticle);
    }
    this.GiveItem();
    if (this.m_PostPurchaseAction == null)
      return;
    this.m_PostPurchaseAction();
  }

  private void GiveItem()
  {
    // GiveItems and GiveAmounts are parallel lists read by one index, so GiveAmounts needs at
    // least as many entries.
    for (int index = 0; index < this.m_Data.GiveItems.Count; ++index)
    {
      Player.UserWallet.AddItemToInventory(this.m_Data.GiveItems[index], this.m_Data.GiveAmounts[index], "store_item", (object) this.m_Data);
      if (this.m_Data.GiveItems[index] == PlayerWallet.CASHITEMID)
      {
        AudioManager.Instance.PlaySound("ui_collect_cash", -1f);
        // The coin count is the currency curve evaluated at the cash amount divided by 2000
        // (integer division), clamped to 3..100; e.g. 50000 cash evaluates at 25, and 1000 cash at
        // 3.
        int spawnCount = (int) CurrencyExplosionManager.Get().m_CurrencyCurve.Evaluate((float) Mathf.Min(Mathf.Max(3, this.m_Data.GiveAmounts[index] / 2000), 100));
        CurrencyExplosionManager.Get().SpawnCurrencyExplosion(((Graphic) this.m_Image).rectTransform, ((Graphic) CurrencyExplosionManager.Get().m_DefaultImageObj).rectTransform, CurrencyExplosionManager.Get().m_DefaultImageObj.sprite, spawnCount, new UnityEngine.Events.UnityAction(this.OnCurrencyFill), (UnityEngine.Events.UnityAction) null);
      }
      AudioManager.Instance.PlayItemCollectSound(this.m_Data.GiveItems[index]);
    }
    // Repeats the Init check, so a limited entry at Index 0 or 1 hides itself once the limit is
    // reached.
    if (this.m_Data.Limit > 0 && !Player.UserWallet.NotAtPurchaseLimit(this.m_Data.ID, this.m_Data.Limit) && this.m_Data.Index < 2)
      this.gameObject.SetActive(false);
    // Reward entries refresh greying, button and remaining count as CheckAds does, but keep the
    // flag color and timer as they are.
    if (!this.m_Data.GiveItems.Contains("Reward"))
      return;
    bool flag = Player.UserWallet.GetDailyActionCount(this.m_Data.ID) < this.m_Data.DailyLimit && AdManager.Instance.HasRewardedVideoLoaded();
    this.m_Desat.SetGreyscaled(!flag);
    ((Behaviour) this.m_Bloop).enabled = flag;
    ((Behaviour) this.m_Button).enabled = flag;
    // The remaining count is the limit minus today's uses, e.g. 1 of 3 used passes "2" and "3".
    this.m_BonusText.text = LocUtil.Localize("UI_Progress", (this.m_Data.DailyLimit - Player.UserWallet.GetDailyActionCount(this.m_Data.ID)).ToString(), this.m_Data.DailyLimit.ToString());
  }

  private void OnCurrencyFill()
  {
  }

  private void WatchRewardedVideo()
  {
    // In the editor the video is skipped and the item granted at once, without AdCallback's
    // analytics, daily claim or purchase record.
    if (Application.isEditor)
      this.FinishPurchase();
    else if (Application.internetReachability == NetworkReachability.NotReachable)
      MenuManager.Instance.OpenMenu<MenuNotConnected, NullMenuData>((NullMenuData) null);
    else
      CoffeeAdManager.ShowRewardedVideo(new Action<bool>(this.AdCallback));
  }

  private void CheckAds()
  {
    if (!this.m_IsAd)
      return;
    this.m_Flag.ChangeColor("ShopRed");
    // The entry stays pressable only while today's count is below DailyLimit and a rewarded video
    // is loaded; otherwise it is greyed and its button and bloop are disabled.
    bool flag = Player.UserWallet.GetDailyActionCount(this.m_Data.ID) < this.m_Data.DailyLimit && AdManager.Instance.HasRewardedVideoLoaded();
    this.m_Desat.SetGreyscaled(!flag);
    ((Behaviour) this.m_Bloop).enabled = flag;
    ((Behaviour) this.m_Button).enabled = flag;
    this.m_BonusText.text = LocUtil.Localize("UI_Progress", (this.m_Data.DailyLimit - Player.UserWallet.GetDailyActionCount(this.m_Data.ID)).ToString(), this.m_Data.DailyLimit.ToString());
    this.m_AdTimer = 2.5f;
  }

  private void AdCallback(bool success)
  {
    // Analytics is sent whatever the outcome; a false result grants nothing.
    AnalyticsManager.Instance.SendRewardedVideoWatchedEvent(this.m_Source, this.m_Data.ID, success);
    Debug.Log((object) Str.Build("Finished ad from store item"));
    if (!success)
      return;
    if (!this.m_IgnoreParticles)
    {
      if ((UnityEngine.Object) this.m_AdParticle != (UnityEngine.Object) null)
        this.m_AdParticle.Play();
      if ((UnityEngine.Object) this.m_AdParticle != (UnityEngine.Object) null)
        RealtimeFX.Play(this.m_AdParticle);
    }
    // Claimed and recorded before GiveItem, whose counter refresh and limit check read the wallet
    // afterwards.
    Player.UserWallet.ClaimDailyAction(this.m_Data.ID);
    Player.UserWallet.ItemPurchased(this.m_Data.ID);
    this.GiveItem();
    if (this.m_PostPurchaseAction == null)
      return;
    this.m_PostPurchaseAction();
  }

  public virtual void ReInit()
  {
    // Only cash-priced entries depend on the wallet balance, so others return at once.
    if (this.m_Data.CostCash <= 0)
      return;
    bool flag = Player.UserWallet.CanAffordItem(this.m_Data.CostCash);
    this.m_Cost.color = ColorManager.GetColor(flag ? "White" : "RejectRed");
    ((Behaviour) this.m_CostShadow).enabled = flag;
  }

  private void OnEnable()
  {
    // Entries enabled before Init skip the subscription; when Init activates an inactive entry,
    // m_Data is already set, so it subscribes then.
    if (this.m_Data == null)
      return;
    PlayerWallet.s_UpdateCash += new Action(this.ReInit);
    this.ReInit();
  }

  private void OnDisable()
  {
    if (this.m_Data == null)
      return;
    PlayerWallet.s_UpdateCash -= new Action(this.ReInit);
  }
}
