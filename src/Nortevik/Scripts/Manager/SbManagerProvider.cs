/*
 * Finds or creates one manager component per type and caches it under the type's short name. The
 * provider lives on a named GameObject, which is created on first access if needed and kept across
 * scene loads. A requested manager is searched for among that object's children. If none is found,
 * it is instantiated from the prefab Resources/Managers/<type name>, or else created as an empty
 * child with the component added. Init is called before the manager is cached, and later calls
 * return the cached one.
 */
using System.Collections.Generic;
using UnityEngine;

public class SbManagerProvider : MonoBehaviour {
	private const string GAMEOBJECT_NAME = "GaldavoManagers";

	private static SbManagerProvider _instance;
	private static SbManagerProvider Instance {
		get {
			if (_instance == null) {
				GameObject managerGo = GameObject.Find(GAMEOBJECT_NAME);
				if (!managerGo) {
					managerGo = new GameObject(GAMEOBJECT_NAME);
				}

				_instance = managerGo.GetComponent<SbManagerProvider>();
				if (_instance == null) {
					_instance = managerGo.AddComponent<SbManagerProvider>();
				}
			}
			return _instance;
		}
	}

	private Dictionary<string,SbAbstractManager> managers = new Dictionary<string, SbAbstractManager>();

	private void Awake() {
		DontDestroyOnLoad(this);
	}

	public static T Get<T>() where T : SbAbstractManager, new() {
		return Instance.GetInternal<T>();
	}

	private T GetInternal<T>() where T : SbAbstractManager, new() {
		SbAbstractManager manager;
		string name = typeof(T).Name;

		if (managers.TryGetValue(name, out manager)) {
			return (T)manager;
		}

		// GetComponentInChildren also checks the provider's own GameObject.
		manager = gameObject.GetComponentInChildren<T>();
		if (manager == null) {
			GameObject prefab = Resources.Load("Managers/" + name) as GameObject;

			GameObject go;
			if (prefab != null) {
				go = Instantiate(prefab, transform);
				go.name = name;
			}
			else {
				go = new GameObject(name);
				go.transform.parent = transform;
			}

			manager = go.GetComponent<T>();
			if (manager == null) {
				manager = go.AddComponent<T>();
			}
		}

		manager.Init();		
		managers[name] = manager;
		return (T)manager;
	}
}
