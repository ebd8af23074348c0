// Level objects as a level's data would hold them: an actor is an object with its main child (the
// AnimationMovieClipController) and parts 1 and 2 under it, its animation groups set as the inspector
// would, and its sequences registered as the placeholder TextAsset "animjk_" + name.
using System.Linq;
using UnityEngine;

public static class ObjectsKit
{
	/// <summary>Sequences "name:frames"; frame i puts part 1 at x = 10 * (index of the sequence + 1) + i.</summary>
	public static void Sequences(string actor, params string[] seqs)
	{
		string Frame(int x) => "{\"parts\":[{\"name\":1,\"x\":" + x + ",\"a\":1},{\"name\":2,\"a\":1,\"ord\":1}]}";
		string Seq(string s, int k) => "{\"frames\":[" + string.Join(",", Enumerable.Range(0, int.Parse(s.Split(':')[1])).Select(i => Frame(10 * (k + 1) + i))) + "]}";
		Resources.Register(Constants.ANIM_FILES_PREFIX + actor, new TextAsset("{\"names\":[" + string.Join(",", seqs.Select(s => "\"" + s.Split(':')[0] + "\""))
			+ "],\"sequences\":[" + string.Join(",", seqs.Select(Seq)) + "]}"));
	}

	/// <summary>An actor, inactive until the caller sets its fields; unic: its final animations ("name" or "name=sequence"), each playing its sequence once.</summary>
	public static T Actor<T>(string name, string[] unic, params AnimationFinal[] idle) where T : MonoBehaviour
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		GameObject main = Child(go, name);
		main.AddComponent<AnimationMovieClipController>();
		Child(main, "1").AddComponent<SpriteRenderer>();
		Child(main, "2").AddComponent<SpriteRenderer>();
		T actor = go.AddComponent<T>();
		if (actor is JKAnimation anim)
			anim.groupsFinalAnimations = new[] {
				new GroupsAnimations("unic", 0, unic.Select(u => Final(u.Split('=')[0], 1, u.Split('=').Last())).ToArray()),
				new GroupsAnimations("regular", 0, idle.Length > 0 ? idle : new[] { Final("idle", 1, "first") }) };
		return actor;
	}

	public static AnimationFinal Final(string name, short random, string sequence, short times = 1) =>
		new AnimationFinal(name, random, 0, new[] { new SysAnimation(sequence, times) });

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	public static T Body<T>(string name, string layer, Vector2 at, string tag = "Untagged") where T : Collider2D
	{
		GameObject go = new GameObject(name) { layer = LayerMask.NameToLayer(layer), tag = tag };
		go.transform.position = at;
		go.AddComponent<Rigidbody2D>();
		return go.AddComponent<T>();
	}

	public static void Hit(Component target, Collider2D by, Vector2 point, float speed = 5f) =>
		target.SendMessage("OnCollisionEnter2D", new Collision2D { collider = by, relativeVelocity = new Vector2(0, -speed), contacts = new[] { new ContactPoint2D { point = point } } });

	/// <summary>Opens a level through "adScene" as the level selector does, with objects laid out by the caller in its scene.</summary>
	public static LevelControllerCO2 Level(System.Action<LevelControllerCO2> lay, string level = "level_1-2")
	{
		LevelScene.Hook();
		LevelScene.BeforeAwake = lay;
		return LevelScene.Open(level);
	}

	public static GameObject Prefab(string name, System.Action<GameObject> fill) => LevelScene.Prefab(name, fill);

	public static float X(MonoBehaviour actor) => actor.transform.GetChild(0).GetChild(0).localPosition.x;

	/// <summary>A kaka of the cloud's prefab: dying frames, body and collider.</summary>
	public static JKKaka Kaka(Vector2 at)
	{
		CircleCollider2D c = Body<CircleCollider2D>("kaka", "kaka", at, "kaka");
		JKKaka kaka = c.gameObject.AddComponent<JKKaka>();
		kaka.kakaSR = c.gameObject.AddComponent<SpriteRenderer>();
		kaka.kakaFrames = new[] { new Sprite(), new Sprite(), new Sprite() };
		kaka.kakaRigidBody = c.GetComponent<Rigidbody2D>();
		kaka.colliderKaka = c;
		kaka.timeLive = 600;
		kaka.Init();
		return kaka;
	}
}
