// Replacement for a pool manager's SpawnPool, written from the game's calls (not the maker's code): the pool's children are its prefabs, by name; Spawn makes an active copy under the pool and Despawn destroys it.
using System.Collections.Generic;
using UnityEngine;

public class SpawnPool : MonoBehaviour {
	public Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

	void Awake() {
		foreach (Transform child in transform) {
			prefabs[child.name] = child;
			child.gameObject.SetActive(false);
		}
	}

	public Transform Spawn(Transform prefab) {
		Transform t = Instantiate(prefab);
		t.parent = transform;
		t.gameObject.SetActive(true);
		return t;
	}

	public void Despawn(Transform instance) {
		Destroy(instance.gameObject);
	}
}
