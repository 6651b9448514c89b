/*
 * Defines a serializable asset that lists enemies, each with an index, ID, name, points, weight,
 * category, object and image.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WaveEnemyPool: ScriptableObject
{
	[System.Serializable]
	public class Enemy
	{
		public int index;
		public string ID;
		public string name;
		public int points;
		public int weight;
		public enemyType type;
		public GameObject go;
		public Texture2D image;
	}
	public enum enemyType
	{
		weak, normal, special, boss
	}
	public List<Enemy> enemies = new List<Enemy>();
}
