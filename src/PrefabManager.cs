/*
 * Finds a prefab assigned in the inspector by its name, through the static instance; the first
 * match in the list wins, and an unknown name is logged and gives null.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabManager : MonoBehaviour {
	public static PrefabManager instance;
	public List<GameObject> prefabs = new List<GameObject>();

	void Awake() {
		instance = this;
	}

	public GameObject getPrefab(string name) {
		foreach (GameObject prefab in prefabs) {
			if (prefab.name == name) {
				return prefab;
			}
		}
		Debug.Log("prefab not found:" + name);
		return null;
	}
}
