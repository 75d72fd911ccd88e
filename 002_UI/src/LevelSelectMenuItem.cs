/*
 * One level button on the level select screen. Init looks up the level and its world, colors the
 * stars and border from the stars earned, and shows a lock. The lock applies when the world needs
 * more total stars than the player has, or when the prerequisite level has no stars. The unlock
 * effect and sound play once per level, remembered in PlayerPrefs. LevelSelected repeats the lock
 * test before closing menus and loading the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectMenuItem : MonoBehaviour
{
    [SerializeField]
    Image[] m_Stars;

    [SerializeField]
    Text m_Lable;

	[SerializeField]
    GameObject m_LockObject;

	[SerializeField]
	SpriteColorer m_BGColorer;
	[SerializeField]
	SpriteColorer m_BorderColorer;

	[SerializeField]
	ParticleSystem m_UnlockFX;

    LevelData m_LevelData;

    int m_LevelIndex = -1;

	public void Init(int levelIndex)
    {
		m_LevelData = LevelDataDB.ByLevelIndex(levelIndex);
        m_LevelIndex = levelIndex;
		m_Lable.text = m_LevelIndex.ToString();


		int starCount = Player.CurrentUser.GetStarsForLevel(levelIndex);

		WorldData worldData = WorldDataDB.Get(m_LevelData.WorldID);
		// World lock: the player's total stars are below the world's requirement. For example, a
		// requirement of 30 with 29 stars locks it.
		bool locked = worldData.PreReq > Player.CurrentUser.Wallet.GetStarCount();

		for (int i = 0; i < m_Stars.Length; ++i)
        {
			// Locked worlds grey every star. Otherwise the first starCount stars are active; with
			// 2 earned out of 4, stars 0 and 1 are active and 2 and 3 inactive.
			m_Stars[i].color = ColorManager.GetColor(locked ? "LockedGrey": i < starCount ? "StarActive" : "StarInactive");
        }

		bool has4Star = starCount >= 4;
		bool has3Star = starCount >= 3;


        // The fourth star appears only from the FirstBonusStarLevel index on, so m_Stars needs at
        // least four entries.
        m_Stars[3].gameObject.SetActive((levelIndex >= (int)FloatPropertyDB.GetFloat("FirstBonusStarLevel")));

		gameObject.SetActive(true);


		m_BorderColorer.ChangeColor(has4Star ? "4StarGold": has3Star ? "3StarGold" : "White");

		//Decide if the level is locked
		bool isLocked = (Player.CurrentUser.GetStarsForLevel(m_LevelData.PreReque) <= 0 && m_LevelData.PreReque > 0) || locked;
		// PreReque of 0 or less means there is no prerequisite level.
		m_LockObject.SetActive(isLocked);

		// The key is the level ID plus "_Unlocked", so the effect plays only the first time an
		// unlocked level with a prerequisite is shown.
		if(!isLocked && m_LevelData.PreReque > 0)
		{
			string key = Core.Str.Build(m_LevelData.ID, "_Unlocked");
			var val = PlayerPrefs.GetInt(key, 0);
			if (val == 0)
			{
				PlayerPrefs.SetInt(key, 1);
				m_UnlockFX.Play();//Plays the unlock animation

                Singleton<AudioManager>.Instance.PlaySound("ui_level_unlock");
            }

		}

		DifficultyData difficultyData = DifficultyDataDB.Get(m_LevelData.Difficulty);
		// Only the world lock greys the background. A level locked by its prerequisite keeps its
		// difficulty color.
		m_BGColorer.ChangeColor(locked ? "LockedGrey" : difficultyData.DifficultyColor);
	}

    public void LevelSelected()
    {
        // m_LevelIndex stays -1 until Init runs, which marks an item that was never set up.
        if(m_LevelIndex < 0)
        {
            Debug.LogError("UnInitialized LevelSelectMenuItem Clicked");
            return;
        }


		WorldData worldData = WorldDataDB.Get(m_LevelData.WorldID);
		bool isLocked = (Player.CurrentUser.GetStarsForLevel(m_LevelData.PreReque) <= 0 && m_LevelData.PreReque > 0) || worldData.PreReq > Player.UserWallet.GetStarCount();
		if (!isLocked)
        {
            Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
            StaticManager<MenuManager>.Instance.CloseAll();
            GameStateManager.Instance.ChangeLevel(m_LevelIndex);
        }
    }
}
