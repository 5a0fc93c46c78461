using UnityEngine;
using System.Collections.Generic;

namespace ObraNor {
	public class Util {

		/// <summary>
		/// Stretches rect over its parent, with these margins from the parent's edges.
		/// </summary>
		public static void setRectTranform (RectTransform rect, float left, float top, float right, float bottom) {
			rect.anchorMin = new Vector2 (0f, 0f);
			rect.anchorMax = new Vector2 (1f, 1f);
			rect.offsetMin = new Vector2 (left, bottom);
			rect.offsetMax = new Vector2 (-right, -top);
		}

		/// <summary>
		/// The url of a Graph API picture object ({"data": {"url": ...}}), or null where it has none.
		/// </summary>
		public static string DeserializePictureURLObject (Dictionary<string, object> pictureDict) {
			if (pictureDict != null && pictureDict.TryGetValue ("data", out object data) && data is Dictionary<string, object> dataDict && dataDict.TryGetValue ("url", out object url)) {
				return url as string;
			}
			return null;
		}
	}
}
