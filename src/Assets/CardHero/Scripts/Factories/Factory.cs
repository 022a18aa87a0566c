/*
 * Gives each subclass a static singleton that its Init registers through SetSingleton.
 */
using UnityEngine;

namespace NowhereProphet
{
    public abstract class Factory<T> where T : class
    {
        // Instance of singleton
        private static T _instance;

        public static T Instance
        {

            get
            {

                // Reading Instance before Init logs an error and returns null rather than
                // throwing.
                if (Factory<T>._instance == null)
                {

                    Debug.LogError(("[Singleton] " + typeof(T) + " was not found!"));
                }

                return Factory<T>._instance;
            }
        }

        public abstract void Init();

        protected void SetSingleton(T newInstance)
        {

            Factory<T>._instance = newInstance;
        }
    }
}
