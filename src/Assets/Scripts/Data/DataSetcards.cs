/*
 * Asset that lists setcards by ID. Each card has a foldout flag and a list of images indexed by
 * level.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable] public class DataSetcards : ScriptableObject
{
    public List<Setcard> setcards = new List<Setcard>();

    [System.Serializable]
    public class Setcard
    {
        public string ID;
        public bool foldout;
        public List<Texture2D> image = new List<Texture2D>();
    }
}
