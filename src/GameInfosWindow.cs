/*
 * A window type that adds no members of its own.
 */
using RenneVan;
using DaltaZo;
using UnityEngine;

public class GameInfosWindow : DaltaZo.Window {
}
