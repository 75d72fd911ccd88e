/*
 * Declares a popup menu for CheatData that adds no behaviour of its own.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class MenuCheat : PopupMenu<CheatData>
{
}
