/// <summary>
/// A Star chest opens after a number of stars, a Time chest after a number of hours.
/// </summary>
public enum ChestType
{
    Star,
    Time
}
