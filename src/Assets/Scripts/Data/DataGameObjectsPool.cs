/*
 * Asset that lists entries keyed by string id. Each entry has a normal and a damaged GameObject,
 * an editor foldout flag and a list of thumbnail textures.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable] public class DataGameObjectsPool : ScriptableObject
{
	public List<Go> objects = new List<Go>();

    [System.Serializable]
    public class Go
    {
        public string id = string.Empty;
        public GameObject obj;
        public GameObject objDamaged;
        public bool foldoutOpen;
        public List<Texture2D> thumbimage= new List<Texture2D>();
    }
}
