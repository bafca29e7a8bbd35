// A plain stand-in for the NGUI widgets that the HUD uses: a label keeps its text, a sprite is only
// its game object, which StatsManager shows and hides. Nothing is drawn.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text;
}

public class UISprite : MonoBehaviour
{
}
