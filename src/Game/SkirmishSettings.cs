/*
 * A plain data holder with public fields; the only constructor sets every field, in declaration
 * order.
 */
using System;
using System.Collections.Generic;

// The setup of a skirmish game, kept as JSON presets ("Last Game.json") under the persistent data path.
[Serializable]
public class SkirmishSettings
{
	public enum GameMode
	{
		wave,
		outbreak,
		survival,
		risk,
		defense
	}

	/// <summary>
	/// One id with an integer weight; the list of them is ordered as given.
	/// </summary>
	[Serializable]
	public class Weights
	{
		public string id;
		public int weight;

		public Weights(string id, int weight)
		{
			this.id = id;
			this.weight = weight;
		}
	}

	public GameMode gameMode;
	public int seed;
	public int mass;
	public int crew;
	/// <summary>
	/// minGroupCount and maxGroupCount are stored as given; nothing here checks that min ≤ max.
	/// </summary>
	public int minGroupCount;
	public int maxGroupCount;
	public int enemyCount;
	public int hubCount;
	public int maxTimeBetweenWaves;
	/// <summary>
	/// The constructor overwrites this default with the caller's list reference, so null stays
	/// null.
	/// </summary>
	public List<Weights> weights = new List<Weights>();
	public int numberOfPaths;
	public string dlc;
	public string levelID;
	public int levelIndex;
	public bool userGenerated;

	/// <summary>
	/// No parameterless constructor exists, so code building a SkirmishSettings must pass every
	/// value.
	/// </summary>
	public SkirmishSettings(GameMode gameMode, int seed, int mass, int crew, int minGroupCount, int maxGroupCount, int enemyCount, int hubCount, int maxTimeBetweenWaves, List<Weights> weights, int numberOfPaths, string dlc, string levelID, int levelIndex, bool userGenerated)
	{
		this.gameMode = gameMode;
		this.seed = seed;
		this.mass = mass;
		this.crew = crew;
		this.minGroupCount = minGroupCount;
		this.maxGroupCount = maxGroupCount;
		this.enemyCount = enemyCount;
		this.hubCount = hubCount;
		this.maxTimeBetweenWaves = maxTimeBetweenWaves;
		this.weights = weights;
		this.numberOfPaths = numberOfPaths;
		this.dlc = dlc;
		this.levelID = levelID;
		this.levelIndex = levelIndex;
		this.userGenerated = userGenerated;
	}
}
