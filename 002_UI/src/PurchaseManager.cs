/*
 * Sends a store purchase down one of two paths. Items with a cash cost complete locally through
 * CompleteCash. Items with an IAP id go through IAPPurchaseManager and then a server receipt check
 * before the success callback runs. Each path keeps its latest callback in one field, so a later
 * purchase on the same path replaces the earlier callback. m_IAPLock blocks new IAP attempts from
 * the moment a store purchase starts until verification finishes or IAPFailed runs.
 */
using System;
using Core;
using TALDAVIO;

public class PurchaseManager : Singleton<PurchaseManager>
{
	private Action PurchaseIAPSuccess;
	private Action PurchaseCashSuccess;
	private bool m_IAPLock;

	public bool PurchaseItem(StoreData data, Action callback, bool ignoreConfirm, string source)
	{
		// Items with no description skip the confirmation menu.
		ignoreConfirm = ignoreConfirm || string.IsNullOrEmpty(data.Description);
		// A cash cost takes priority, so an item with both a cost and an IAP id takes the cash
		// path.
		if (data.CostCash > 0)
		{
			PurchaseCashSuccess = callback;
			PurchaseCashItem(data, ignoreConfirm, source);
		}
		else if (!string.IsNullOrEmpty(data.IAPID))
		{
			// The wrapper releases the lock before it runs the caller's callback.
			PurchaseIAPSuccess = ()=>
			{
				m_IAPLock = false;
				callback();
			};
			PurchaseIAPItem(data, ignoreConfirm, source);
		}
		return false;
	}

	private void CompleteIAP(string id, string source, string receipt)
	{

		ServerMessage message = null;

		message = new ServerMessage("iap.verify_gp");
		message.AddField("receipt", receipt);

		// The lock is released after any response. On a null payload neither branch runs and
		// nothing is shown.
		ServerManager.Instance.Send<ServerReceiptValidationPayload>(message, (payload)=>
			{
				if (payload != null && payload.iap_success)
				{
					IAPData iapData = IAPDataDB.Get(id);
					StoreData storeData = StoreDataDB.ByIAPID(iapData.ID);
					PurchaseIAPSuccess();
					AnalyticsManager.Instance.SendIAPPurchaseSuccessEvent(source, storeData);
				}
				else if (payload != null)
				{
					OkayPopupData data = new OkayPopupData();
					data.m_Desc = "Purchase";
					data.m_Header = "PurchaseError";
					data.m_Image = "Ico_NoConnection";

					// A response that reports failure sets m_BannedUser and adds the
					// "levelShifted" key to the wallet before the error popup opens.
					Player.UserWallet.m_BannedUser = true;

					Player.UserWallet.AddKey("levelShifted");

					StaticManager<MenuManager>.Instance.OpenMenu<MenuOkayPopup, OkayPopupData>(data);
				}
				m_IAPLock = false;
			});
	}

	private void IAPFailed(string id)
	{
		m_IAPLock = false;
	}

	private void CompleteCash(string id, string source)
	{
		PurchaseCashSuccess();
		StoreData data = StoreDataDB.ByID(id);
		AnalyticsManager.Instance.SendPurchaseSuccessEvent(source, data);
	}

	private void PurchaseIAPItem(StoreData data, bool ignoreConfirm, string source)
	{
		// While the lock is held, the request is dropped without a message and no attempt event is
		// sent.
		if (!m_IAPLock)
		{
			Action callback = ()=>
				{
					// The lock is taken only when the purchase actually starts, so closing the
					// confirmation menu without confirming leaves it free.
					m_IAPLock = true;
					IAPData iapData = IAPDataDB.Get(data.IAPID);
					IAPPurchaseManager.Instance.PurchaseProduct(iapData.ProductID, (receipt) => { CompleteIAP(data.IAPID, source, receipt); }, IAPFailed);
				};


			AnalyticsManager.Instance.SendIAPPurchaseAttemptEvent(source, data);

			if(ignoreConfirm)
				callback();
			else
			{
				PurchaseConfirmationData confirmData = new PurchaseConfirmationData();
				confirmData.m_Data = data;
				confirmData.m_Callback = callback;
				StaticManager<MenuManager>.Instance.OpenMenu<MenuPurchaseConfirmation, PurchaseConfirmationData>(confirmData);
			}
		}
	}

	private void PurchaseCashItem(StoreData data, bool ignoreConfirm, string source)
	{
		// With confirmation skipped, CompleteCash runs the stored callback right away.
		if (ignoreConfirm)
			CompleteCash(data.ID, source);
		else
		{
			PurchaseConfirmationData confirmData = new PurchaseConfirmationData();
			confirmData.m_Data = data;
			confirmData.m_Callback = () => { CompleteCash(data.ID, source); };
			ItemData item = ItemDataDB.Get(data.GiveItems[0]);
			// The temporary-item confirmation is used only for a single customization item whose
			// TempItemTime is above zero.
			if (data.GiveItems.Count == 1 && item.Type == ItemType.Customization && Player.UserWallet.TempItemTime(data.ID) > 0)
				StaticManager<MenuManager>.Instance.OpenMenu<MenuTempItemPurchaseConfirmation, PurchaseConfirmationData>(confirmData);
			else
				StaticManager<MenuManager>.Instance.OpenMenu<MenuPurchaseConfirmation, PurchaseConfirmationData>(confirmData);
		}
	}
}
