using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Whitens the coffee in a cup: every frame each particle in the cup gets the cup's milk share as
/// extra milk, so mostly-coffee particles are drawn lighter the more milk the cup holds.
/// </summary>
public class CoffeeWhitener : MonoBehaviour
{
    public void UpdateLiquids(List<LiquidBase> particles)
    {
        float coffee = 0f;
        float milk = 0f;
        foreach (LiquidBase particle in particles)
        {
            coffee += particle.GetLiquidPcts().GetPercent(LiquidType.liquid_type.COFFEE);
            milk += particle.GetLiquidPcts().GetPercent(LiquidType.liquid_type.MILK);
        }
        if (coffee + milk <= 0f)
        {
            return;
        }

        // LiquidBase uses the extra milk only in the frame it is given, so this runs every frame.
        float milkShare = milk / (coffee + milk);
        foreach (LiquidBase particle in particles)
        {
            particle.AddExtraMilk(milkShare);
        }
    }
}
