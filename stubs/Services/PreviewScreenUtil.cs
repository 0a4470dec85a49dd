// Stand-in for the screen-preview helper's object bounds; a plain stand-in: the screen rect, in
// pixels, of the object's sprite (texture size at 100 pixels per unit, times the object's world
// scale) seen through Camera.main (orthographic). Two opposite corners are projected, so an
// object turned within the screen plane is not measured exactly.
using UnityEngine;

public static class PreviewScreenUtil
{
	const float PixelsPerUnit = 100;

	public static Rect getObjectBounds(GameObject obj)
	{
		Transform t = obj.transform;
		Texture2D tex = obj.GetComponent<SpriteRenderer>().sprite.texture;
		Vector3 half = Vector3.Mul(new Vector3(tex.width, tex.height, 0) / (2 * PixelsPerUnit), t.lossyScale);
		Vector3 a = ToScreen(t.position - t.rotation * half), b = ToScreen(t.position + t.rotation * half);
		return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), System.Math.Abs(b.x - a.x), System.Math.Abs(b.y - a.y));
	}

	// The inverse of Camera.ScreenToWorldPoint.
	static Vector3 ToScreen(Vector3 p)
	{
		Camera cam = Camera.main;
		Vector3 local = Quaternion.Inverse(cam.transform.rotation) * (p - cam.transform.position);
		float perUnit = Screen.height / (2 * cam.orthographicSize);
		return new Vector3(Screen.width / 2f + local.x * perUnit, Screen.height / 2f + local.y * perUnit, local.z);
	}
}
