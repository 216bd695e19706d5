// Stand-in for the part of Unity's 2D physics that raises trigger messages: after each fixed step,
// two enabled box colliders on active objects whose world rectangles overlap, one of them a
// trigger and one of them with a Rigidbody2D (on its object or a parent), are in contact;
// OnTriggerEnter2D goes to both objects when a contact begins and OnTriggerExit2D when it ends
// (a collider disabled, deactivated or destroyed ends it). Nothing moves; other shapes are not
// tested.
using System.Collections.Generic;

namespace UnityEngine
{
	static class Triggers2D
	{
		static readonly HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

		internal static void Step(List<GameObject> gameObjects)
		{
			var colliders = new List<BoxCollider2D>();
			foreach (GameObject go in gameObjects)
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (BoxCollider2D c in go.GetComponents<BoxCollider2D>())
					if (c.enabled) colliders.Add(c);
			}

			var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					BoxCollider2D a = colliders[i], b = colliders[j];
					if ((a.isTrigger || b.isTrigger) && (HasBody(a) || HasBody(b)) && Overlap(a, b))
						now.Add(contacts.Contains((b, a)) ? (b, a) : (a, b));
				}

			foreach (var pair in now)
				if (!contacts.Contains(pair)) Send(pair, "OnTriggerEnter2D");
			foreach (var pair in contacts)
				if (!now.Contains(pair)) Send(pair, "OnTriggerExit2D");
			contacts.Clear();
			contacts.UnionWith(now);
		}

		internal static void Reset()
		{
			contacts.Clear();
		}

		static void Send((BoxCollider2D a, BoxCollider2D b) pair, string message)
		{
			if (pair.a != null && pair.b != null)
			{
				Host.SendMessageTo(pair.a.gameObject, message, pair.b);
				Host.SendMessageTo(pair.b.gameObject, message, pair.a);
			}
		}

		static bool HasBody(Collider2D c)
		{
			return c.GetComponentInParent<Rigidbody2D>() != null;
		}

		static bool Overlap(BoxCollider2D a, BoxCollider2D b)
		{
			Rect ra = WorldRect(a), rb = WorldRect(b);
			return ra.xMin < rb.xMax && rb.xMin < ra.xMax && ra.yMin < rb.yMax && rb.yMin < ra.yMax;
		}

		static Rect WorldRect(BoxCollider2D c)
		{
			Vector3 scale = c.transform.lossyScale;
			Vector2 size = new Vector2(Mathf.Abs(c.size.x * scale.x), Mathf.Abs(c.size.y * scale.y));
			Vector3 center = c.transform.position + new Vector3(c.offset.x * scale.x, c.offset.y * scale.y, 0f);
			return new Rect(center.x - size.x / 2f, center.y - size.y / 2f, size.x, size.y);
		}
	}
}
