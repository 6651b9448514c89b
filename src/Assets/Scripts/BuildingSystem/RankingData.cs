/*
 * Serializable record of a crew rank: rank, accumulated points and the health carried with it. The
 * copy constructor duplicates all four fields so a record can move between owners without being
 * shared.
 */
using PathologicalGames;
using UnityEngine;

[System.Serializable]
public class RankingData
{
    public int currentRank;
    public int rankPoints;
    public float health;
    public float maxHealth;

    public RankingData(RankingData _data)
    {
        currentRank = _data.currentRank;
        rankPoints = _data.rankPoints;
        health = _data.health;
        maxHealth = _data.maxHealth;
    }

    public RankingData(int _currentRank, int _rankPoints, float _health, float _maxHealth)
    {
        currentRank = _currentRank;
        rankPoints = _rankPoints;
        health = _health;
        maxHealth = _maxHealth;
    }
}
