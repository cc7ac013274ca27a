// Stand-in for the Unity engine: UnityEngine.UI components (Graphic, Text, Image, Slider, Shadow, Outline), state only.
namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Slider : Behaviour
	{
		public float value;
	}

	public class Shadow : Behaviour { }

	public class Outline : Shadow { }
}
