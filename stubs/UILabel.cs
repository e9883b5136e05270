// Replaces NGUI's UILabel, a UI renderer: a plain label that keeps its text and colour.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text;
	public Color color;
}
