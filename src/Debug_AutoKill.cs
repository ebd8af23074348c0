using UnityEngine;

public class Debug_AutoKill : MonoBehaviour { //Нужен для того, чтобы не удалялось всё содержимое в ресурсах при работе билдера
	void Awake() {
		if (!Constants.DEBUG) DestroyImmediate(gameObject);
	}
}
