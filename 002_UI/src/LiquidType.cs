using UnityEngine;

/// <summary>
/// Liquid type.  This will more likely be expanded rather than converted to a bit field as this is intended to
/// implement mixing a liquid of any number using a path multiplication algorithm.
/// </summary>
public class LiquidType
{
	/// <summary>
	/// The liquid type
	/// </summary>
	public enum liquid_type
	{
		COFFEE,
		MILK,
		/// <summary>
		/// A count sentinel, not a liquid; new types go above it so NUMBER_OF_LIQUIDS stays right.
		/// </summary>
		LAST
	}

	public static readonly int NUMBER_OF_LIQUIDS = (int)liquid_type.LAST;
}
