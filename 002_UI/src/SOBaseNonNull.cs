/*
 * Empty ScriptableObject base type that adds no members of its own.
 */
using UnityEngine;

public class SOBaseNonNull : ScriptableObject
{

}
