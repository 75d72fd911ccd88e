/*
 * Resolves the player's equipped customization items to Resources assets and equips owned items.
 * Both methods read and write the equipped ids in the user's wallet. Equipping raises the static
 * m_EquipmentChanged event and sends an analytics update.
 */
using System;
using UnityEngine;
using TMPro;
using Core;

public class CustomizationManager : Singleton<CustomizationManager>
{
	// Public Types

	public enum CustomizationType
	{
		NONE,
		Pen,
        Ink,
        PenFxIn,
        PenFxOut,
        PenModel,
		Cup,
        CupFace,
	}

    public static event EventHandler m_EquipmentChanged;
	// Public Methods

	public T GetCustomizationAsset<T>( CustomizationType type ) where T : UnityEngine.Object
	{
        // An equipped id with no database entry falls back to the type's default item. If the
        // default is missing too, data.AssetName throws.
        CustomizationData data = CustomizationDataDb.Get(Player.UserWallet.GetCustomizationItem(type));
        if (data == null )
        {
            data = CustomizationDataDb.Get(PlayerWallet.GetDefaultCustomizationItem(type));
        }
        string path = data.AssetName;
		T item = (T)null;
		string extraPath = string.Empty;
		// The subfolder comes from the type. NONE gets no subfolder, so its path becomes
		// "Customization/" followed by the asset name.
		switch( type )
		{
			case CustomizationType.Cup:
			{
				extraPath = "Cup/";
			}
			break;
			case CustomizationType.Pen:
            case CustomizationType.Ink:
            case CustomizationType.PenFxIn:
            case CustomizationType.PenFxOut:
            case CustomizationType.PenModel:
            {
				extraPath = "Drawing/";
			}
			break;
            case CustomizationType.CupFace:
                {
                    extraPath = "Face/";
                }
                break;
		}		

		// An empty asset name returns null without loading anything.
		if( !string.IsNullOrEmpty( path ) )
		{
			item = (T)Resources.Load<T>( Str.Build( "Customization/", extraPath, path ) );
		}

		return item;
	}

    public void TryEquip(CustomizationData data)
    {
		// An item can be equipped if the player owns at least one or still has temporary time on
		// it. Equipping the item that is already equipped does nothing.
		bool isvalid = (Player.UserWallet.GetItemCount(data.ID) > 0) || (Player.UserWallet.TempItemTime(data.ID) > 0);

		if (isvalid && !Player.UserWallet.IsItemEquiped(data))
		{
			var oldEquipped = Player.UserWallet.GetCustomizationItem(data.Type);

			Player.UserWallet.SetCustomizationItem(data.Type, data.ID);

            // A pen model also equips its linked ink and in/out effects, when link data exists for
            // it.
            if (data.Type == CustomizationType.PenModel)
            {
                PenLinksData linkData = PenLinkDB.Get(data.ID);
                if (linkData != null)
                {
                    Player.UserWallet.SetCustomizationItem(CustomizationType.Ink, linkData.Ink);
                    Player.UserWallet.SetCustomizationItem(CustomizationType.PenFxIn, linkData.InFX);
                    Player.UserWallet.SetCustomizationItem(CustomizationType.PenFxOut, linkData.OutFX);
                }
            }

            if (m_EquipmentChanged != null)
            {
                m_EquipmentChanged.Invoke(this, null);
            }

			// The analytics event gets the previous id, read before the wallet was changed.
			AnalyticsManager.Instance.SendCustomizationUpdatedEvent(data.Type.ToString(), oldEquipped, data.ID);
		}
    }
}
