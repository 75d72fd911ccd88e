/*
 * Declares an empty menu data type with no fields for a menu's setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheatData : IMenuData
{
	
}
