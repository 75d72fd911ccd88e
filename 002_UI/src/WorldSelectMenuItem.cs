using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One world in the world list: its name, picture and lock. A click opens the world's level select,
/// locked or not; the level select shows the stars the world needs.
/// </summary>
public class WorldSelectMenuItem : MonoBehaviour
{
    [SerializeField]
    Text m_Name;

    [SerializeField]
    Image m_Image;

    [SerializeField]
    GameObject m_LockObject;

    WorldData m_World;

    public void Init(WorldData world)
    {
        m_World = world;
        m_Name.text = LocUtil.Localize(world.Name).ToUpper();
        m_Image.sprite = Resources.Load<Sprite>("World/" + world.WorldImage);
        // Locked while the player's total stars are below the world's PreReq.
        m_LockObject.SetActive(world.PreReq > Player.UserWallet.GetStarCount());
        gameObject.SetActive(true);
    }

    public void WorldSelected()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
        LevelSelectData data = new LevelSelectData();
        data.m_WorldID = m_World.WorldIndex;
        StaticManager<MenuManager>.Instance.OpenMenu<MenuLevelSelect, LevelSelectData>(data);
    }
}
