/*
 * This keeps one persistent GameObject per id across scene loads, with
 * SingletonRegister.singletons as the shared list of ids. Each Awake appends its id; a later
 * object whose id is then listed twice removes that entry and destroys itself. The first Singleton
 * of any id becomes the static instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class Singleton : MonoBehaviour
{

    public static Singleton instance = null;
    public string id = "";
    private bool counted = true;

    void Awake()
    {
        SingletonRegister.singletons.Add(id);

        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            int _c = 0;
            int index = 0;
            for (var i = 0; i < SingletonRegister.singletons.Count; i++)
            {
                if (SingletonRegister.singletons[i] == id)
                {
                    _c += 1;
                    index = i;
                }
            }

            // For example, with a list of [A, B], a new A makes it [A, B, A]. The count is 2, so
            // index 2 is removed, and setting counted to false stops OnDestroy from removing the
            // kept A's entry.
            if (_c > 1)
            {
                SingletonRegister.singletons.RemoveAt(index);
                counted = false;
                Destroy(this.gameObject);
            }
            else
            {
                DontDestroyOnLoad(this.gameObject);
            }
        }
    }

    //---an object that is gone drops its id, so the next one with that id is not taken for a copy---
    void OnDestroy()
    {
        if (counted) SingletonRegister.singletons.Remove(id);
    }

}

public static class SingletonRegister
{

    public static List<string> singletons = new List<string>();

}
