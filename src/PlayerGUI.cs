/*
 * Holds two labels, name and xps, that other code fills in.
 */
using UnityEngine;

public class PlayerGUI : MonoBehaviour 
{
	public UILabel name;
	public UILabel xps;
}
