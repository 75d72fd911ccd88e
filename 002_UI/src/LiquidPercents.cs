using UnityEngine;

/// <summary>
/// Liquid percents.
/// </summary>
public class LiquidPercents
{
	/// <summary>
	/// The percentages
	/// </summary>
	private float[] m_Percents = new float[LiquidType.NUMBER_OF_LIQUIDS];

	/// <summary>
	/// Initializes a new instance of the <see cref="LiquidPercents"/> class.
	/// </summary>
	public LiquidPercents()
	{
		// Starts at zero for every liquid.
		Clear();
	}

	/// <summary>
	/// Add the specified key and percent.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="percent">Percent.</param>
	public void Add(LiquidType.liquid_type key, float percent)
	{
		// Accumulates; values are raw amounts until Normalize is called.
		m_Percents[(int)key] += percent;
	}

	/// <summary>
	/// Add the specified liquid percents.
	/// </summary>
	/// <param name="add">Liquid percents.</param>
	public void Add(LiquidPercents add)
	{
		for (var i = 0; i < LiquidType.NUMBER_OF_LIQUIDS; i++)
		{
			m_Percents[i] += add.m_Percents[i];
		}
	}

	/// <summary>
	/// Set the specified liquid percents.
	/// </summary>
	/// <param name="set">Liquid percents.</param>
	public void Set(LiquidPercents set)
	{
		for (var i = 0; i < LiquidType.NUMBER_OF_LIQUIDS; i++)
		{
			m_Percents[i] = set.m_Percents[i];
		}
	}

	/// <summary>
	/// Normalize
	/// </summary>
	public void Normalize()
	{
		//run magnitude
		float mag = 0;
		// A plain sum, not a vector length, so afterwards the entries add up to 1.
		for (int i = 0; i < LiquidType.NUMBER_OF_LIQUIDS; ++i)
		{
			mag += m_Percents[i];
		}
		//divide by magnitude
		for (int i = 0; i < LiquidType.NUMBER_OF_LIQUIDS; ++i)
		{
			// An all-zero sum divides 0 by 0 and leaves every entry NaN.
			m_Percents[i] /= mag;
		}
	}

	/// <summary>
	/// Gets the percent.
	/// </summary>
	/// <returns>The percent.</returns>
	/// <param name="key">Key.</param>
	public float GetPercent(LiquidType.liquid_type key)
	{
		return m_Percents[(int)key];
	}

	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear()
	{
		for (int i = 0; i < m_Percents.Length; ++i)
		{
			m_Percents[i] = 0;
		}
	}
}
