/*
 * The root holds one section object per concern, each a plain class with public fields. Every
 * section except CrystalData has an empty constructor and a filling one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Marsform
{
	// A Marsform map as saved to its .mform file (JSON): description, terrain heights, material and light presets,
	// fog of war, spawners with their waypoints, build grid size and resource fields (crystals).
	public class MarsformData
	{
		public GlobalData globalData;
		public TerrainData terrainData;
		public MaterialLightData materialLightData;
		public FogOfWarData fogOfWarData;
		public SpawnerData spawnerData;
		public CrystalData crystalData;

		public class GlobalData
		{
			public string description;
			public string version;

			/// <summary>
			/// Each section's empty constructor lets a reader create it before setting its fields;
			/// the other constructor fills every field at once.
			/// </summary>
			public GlobalData() { }
			public GlobalData(string _description, string _version)
			{
				description = _description;
				version = _version;
			}
		}

		public class TerrainData
		{
			/// <summary>
			/// Kept beside the heights so a loaded map can size its terrain before applying them.
			/// </summary>
			public Vector3 terrainSize;
			public float[,] heightData;

			public TerrainData() { }
			public TerrainData(Vector3 _terrainSize, float[,] _heightData)
			{
				terrainSize = _terrainSize;
				heightData = _heightData;
			}
		}

		public class MaterialLightData
		{
			public int materialPreset;
			public int lightPreset;

			public MaterialLightData() { }
			public MaterialLightData(int _materialPreset, int _lightPreset)
			{
				materialPreset = _materialPreset;
				lightPreset = _lightPreset;
			}
		}

		public class FogOfWarData
		{
			public Color32[] fog;
			public Vector3 fogSize;
			public float[] fogColor;

			public FogOfWarData() { }
			public FogOfWarData(Color32[] _fog, Vector3 _fogSize, float[] _fogColor)
			{
				fog = _fog;
				fogSize = _fogSize;
				fogColor = _fogColor;
			}
		}

		public class SpawnerData
		{
			/// <summary>
			/// Starts empty, so a map with no spawners still has a list to iterate.
			/// </summary>
			public List<Spawner> spawners = new List<Spawner>();
			public int gridSize;

			public class Spawner
			{
				public Vector3 spawnerPosition;
				public float spawnerRadius;
				/// <summary>
				/// Defaults to an empty list, but the filling constructor replaces it with the
				/// caller's list itself, not a copy.
				/// </summary>
				public List<Waypoint> waypoints = new List<Waypoint>();

				public class Waypoint
				{
					public Vector3 waypointPosition;
					public float waypointRadius;

					public Waypoint() { }
					public Waypoint(Vector3 _waypointPosition, float _waypointRadius)
					{
						waypointPosition = _waypointPosition;
						waypointRadius = _waypointRadius;
					}
				}

				public Spawner() { }
				/// <summary>
				/// Later changes to _waypoints by the caller show up in this spawner, since the
				/// reference is stored.
				/// </summary>
				public Spawner(Vector3 _spawnerPosition, float _spawnerRadius, List<Waypoint> _waypoints)
				{
					spawnerPosition = _spawnerPosition;
					spawnerRadius = _spawnerRadius;
					waypoints = _waypoints;
				}
			}
		}

		public class CrystalData
		{
			/// <summary>
			/// Crystal positions only; no per-crystal settings are stored.
			/// </summary>
			public List<Vector3> crystals = new List<Vector3>();
		}
	}
}
