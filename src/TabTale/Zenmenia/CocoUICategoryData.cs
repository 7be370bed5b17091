using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// One UI category of a scene: its name and where camera and character go when it opens.
	/// </summary>
	public class CocoUICategoryData
	{
		public string categoryName;
		public Vector3 cameraPos;
		public Vector3 characterPos;
	}
}
