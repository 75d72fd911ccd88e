/*
 * An empty popup, so its content comes entirely from the menu base and its prefab.
 */
using UnityEngine;

public class MenuNotConnected : PopupMenu<NullMenuData> {

}
