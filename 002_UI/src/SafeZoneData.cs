/*
 * Asset holding safe zones, edited as a list labeled by SafeZoneAspects; GetSafeZone returns null
 * for an index at or past the list's end.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;

[CreateAssetMenu(fileName = "SafeZoneData", menuName = "Coffee/SafeZone")]
public class SafeZoneData : ScriptableObject, ISafeZoneInfo
{
    [SerializeField][EnumList(typeof(SafeZoneAspects))]private List<SafeZone> m_SafeZones = new List<SafeZone>();	

	public SafeZone GetSafeZone(int index)
    {
        if (m_SafeZones.Count > index)
        {
            return m_SafeZones[index];
        }

        return null;
    }
}
