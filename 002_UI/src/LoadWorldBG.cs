/*
 * Each time the object is enabled, sets its Image to the background of the world that holds the
 * last level played, treating anything below 1 as level 1. If any lookup returns null, the current
 * sprite is left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LoadWorldBG : MonoBehaviour
{
	Image m_Image;

	void Awake()
	{
		m_Image = GetComponent<Image>();
	}

	void OnEnable()
	{
		if (m_Image == null)
		{
			return;
		}

		int levelIndex = Mathf.Max(Player.CurrentUser.m_LastLevel, 1);

		LevelData data = LevelDataDB.ByLevelIndex(levelIndex);
		if(data == null)
			return;
		
		WorldData worldData = WorldDataDB.Get(data.WorldID);
		if(worldData == null)
			return;

		Sprite worldSprite = Resources.Load<Sprite>(Core.Str.Build("Machine_Background/", worldData.WorldBG));
		m_Image.sprite = worldSprite;
	}
}
