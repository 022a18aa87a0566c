/*
 * Reuses instantiated prefabs instead of creating new ones for each request. A scene singleton
 * holds one Pool per prefab object, created on first request. A Pool hands out any of its
 * instances that is inactive, or else instantiates a new inactive one. Callers get objects that
 * are still inactive and must activate them; deactivating an object makes it available again, and
 * Unregister drops it from its pool's list. FX requests go through an FXDictionary that maps an
 * FXname to its prefab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet{
    public class PrefabPoolManager : MonoBehaviour
    {

        /// <summary>
        /// Set in Awake; the Instance getter falls back to FindObjectOfType while it is still null,
        /// covering calls made before Awake.
        /// </summary>
        private static PrefabPoolManager instance;

        /// <summary>
        /// Keyed by the prefab object itself, so two different assets with equal names still get
        /// separate pools.
        /// </summary>
        private Dictionary<Object, Pool> poolDict = new Dictionary<Object, Pool>();

        /// <summary>
        /// Singleton Instance of PrefabPoolManager
        /// </summary>
        public static PrefabPoolManager Instance {
            get {
                if(instance == null) {
                    instance = FindObjectOfType<PrefabPoolManager>();
                }
                return instance;
            }
        }

        FXDictionary fxDict;

        // Awake function from Unity's MonoBehavior
        void Awake()
        {
            instance = this;
            fxDict = new FXDictionary();
            fxDict.Init();
        }

        /// <summary>
        /// Dictionary.Add throws on an existing key; GetPool checks ContainsKey before calling
        /// this.
        /// </summary>
        void AddPool(Object prefab, int prewarm){
            poolDict.Add(prefab, new Pool(prefab, prewarm));
        }

        // *** PARTICLE POOLING *** //

        /// <summary>
        /// Spawn a ParticleSystem FX effect at a given position
        /// </summary>
        /// <param name="position">Desired FX effect position in the world.</param>
        /// <param name="fxName">Name of the FX effect to be spawned from the FX Dictionary.</param>
        public static GameObject Get(FXDictionary.FXname fxName, Vector3? position = null)
        {
            return Instance.GetFreeObject(Instance.fxDict.GetFXPrefab(fxName), position);
        }

        public static GameObject Get(Object prefab, Vector3? position = null){
            return Instance.GetFreeObject(prefab, position);
        }
        /// <summary>
        /// Loads from a Resources path on every call and returns null when nothing loads, without
        /// creating a pool.
        /// </summary>
        public static GameObject Get(string prefabName, Vector3? position = null){
            GameObject obj = Resources.Load<GameObject>(prefabName);
            if(obj != null){
                return Instance.GetFreeObject(obj, position);
            }
            return null;
        }

        GameObject GetFreeObject(Object prefab, Vector3? position = null){
             Pool pool = GetPool(prefab);
             if(pool == null){
                 return null;
             }
             return pool.GetFreeObject(position);
        }

        /// <summary>
        /// Creates an empty pool on first use, so a pool is always returned.
        /// </summary>
        Pool GetPool(Object prefab){
            if(!poolDict.ContainsKey(prefab)){
                AddPool(prefab, 0);
            }
            return poolDict[prefab];
        }



        public static void Unregister(FXDictionary.FXname fxName, GameObject obj){
            Instance.UnregisterObject(Instance.fxDict.GetFXPrefab(fxName), obj);
        }

        public static void Unregister(Object prefab, GameObject obj){
            Instance.UnregisterObject(prefab, obj);
        }

        /// <summary>
        /// Goes through GetPool, so unregistering with an unknown prefab creates an empty pool for
        /// it.
        /// </summary>
        void UnregisterObject(Object prefab, GameObject obj){
            Pool pool = GetPool(prefab);
            if(pool!= null){
                pool.RemoveObject(obj);
            }
        }
        
        class Pool{
            Object prefab;
            List<GameObject> objects = new List<GameObject>();

            public Pool(Object prefab){
                this.prefab = prefab;
            }

            /// <summary>
            /// Instantiates prewarm inactive objects at the origin and parents them under the
            /// manager's transform. GetPool passes 0, so pools created there start empty.
            /// </summary>
            public Pool(Object prefab, int prewarm){
                this.prefab = prefab;
                if(prewarm > 0){
                    GameObject obj;
                    for(int i = 0; i < prewarm; i++){
                        obj = AddNewObject(Vector3.zero);
                        obj.transform.SetParent(instance.transform);
                    }
                }
            }

            /// <summary>
            /// Removes entries whose objects were destroyed, which compare equal to null in Unity,
            /// without advancing i, and skips active objects. Returns the first inactive one, moved
            /// to position if given. If none is free a new one is added; with three active objects,
            /// for example, a fourth is instantiated.
            /// </summary>
            public GameObject GetFreeObject(Vector3? position = null){
                int i = 0;
                while(i < objects.Count){
                    if(objects[i] == null){
                        Debug.LogWarning("[PrefabPoolManager] Trying to get a free Object but encountered Null, removing entry from list! Prefab: " + prefab.name);
                        objects.RemoveAt(i);
                    }else{
                        //skip active objects until we find a non-active one
                        if(objects[i].activeSelf == true) { i++; continue;}

                        if(position.HasValue){
                            objects[i].transform.position = position.Value;
                        }
                        return objects[i];
                    }
                    
                }
                return AddNewObject(position);
            }

            /// <summary>
            /// New objects are left inactive and unparented, so the caller must call
            /// SetActive(true).
            /// </summary>
            private GameObject AddNewObject(Vector3? position){
                GameObject obj = Instantiate(prefab) as GameObject;

                //Set position
                if(position.HasValue){
                    obj.transform.position = position.Value;
                }
                obj.SetActive(false);
                
                //Add new particle/FX to the list of all particles created previously
                objects.Add(obj);

                return obj;
            }

            /// <summary>
            /// Only stops tracking the object; it is neither destroyed nor deactivated.
            /// </summary>
            public void RemoveObject(GameObject obj){
                if(objects.Contains(obj)){
                    objects.Remove(obj);
                }
            }
        }
    }
}
