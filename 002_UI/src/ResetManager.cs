/*
 * Restores a level in place. LogResetables stores the level manager and every LevelObject found,
 * and Reset clears the liquid, resets the level and then resets each stored object. LogResetables
 * must run first, because Reset uses m_Level without checking it.
 */
using Core;

public class ResetManager : StaticManager<ResetManager> 
{
	private LevelObject[] m_Resetables;
	private LevelManager m_Level;

	public void LogResetables(LevelManager level)
	{
		m_Resetables = FindObjectsOfType<LevelObject>();
		m_Level = level;
	}

	public void Reset()
	{
		LiquidManager.Instance.ClearLiquid();

		m_Level.Reset();

		if (m_Resetables != null)
		{
			for (int i = 0; i < m_Resetables.Length; i++)
				m_Resetables[i].Reset();
		}
	} 
}
