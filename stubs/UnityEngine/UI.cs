// Plain stand-in of the Unity engine for building and running the game's scripts on .NET:
// the UI components (text, image, button) as plain data. Nothing is drawn.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
		public Color color = new Color(0.196f, 0.196f, 0.196f);
		public int fontSize = 14;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
	}
}
