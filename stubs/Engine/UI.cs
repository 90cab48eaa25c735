// Stand-in for Unity's UI: graphics hold the colour, text or sprite they would show.
namespace UnityEngine.UI {

	public class Graphic : Behaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		public string text = string.Empty;
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public class Selectable : Behaviour {
		public bool interactable = true;
		public Graphic targetGraphic;

		public Image image {
			get { return targetGraphic as Image ?? GetComponent<Image> (); }
		}
	}

	public class Button : Selectable {
	}

	public class ScrollRect : Behaviour {
	}
}
