/*
 * Spawns meteorite prefabs near the level's landing point at random intervals once the lander has
 * landed, until game over. Event listeners flip isEnabled, while isActive must be set from
 * outside. While both are true, LateUpdate rolls a chance once per interval and may start a
 * coroutine that drops one or two meteorites in sequence.
 */
using CodeControl;
using System.Collections;
using UnityEngine;

public class PerkMeteorite : MonoBehaviour
{
    public float globalRadius;
    public float radius;
    public float spawnHeight;
    public GameObject[] meteorites;
    public float interval;
    public float probability;

    public bool isActive;
    private bool isEnabled;

    /// <summary>
    /// Time of the last roll; a new roll happens only once Time.time passes nextTime + interval.
    /// </summary>
    private float nextTime;

    void OnEnable()
    {
        EventManager.instance.AddListener<LanderLandedEvent>(EnableMeteorPerk);
        EventManager.instance.AddListener<GameOverEvent>(GameOver);
    }

    void OnDisable()
    {
        EventManager.instance.RemoveListener<LanderLandedEvent>(EnableMeteorPerk);
        EventManager.instance.RemoveListener<GameOverEvent>(GameOver);
    }

    void EnableMeteorPerk(LanderLandedEvent _event)
    {
        isEnabled = true;
    }

    void GameOver(GameOverEvent _event)
    {
        isEnabled = false;
        isActive = false;
    }

    void Start()
    {
        nextTime = Time.time + interval;

        interval = DBSystemManager.Instance.ReturnFloatValue("DBPerks", "DUCKANDCOVER", "_Interval");
        probability= DBSystemManager.Instance.ReturnFloatValue("DBPerks", "DUCKANDCOVER", "_Probability");
    }

    void LateUpdate()
    {
        if (isActive && isEnabled)
        {
            if (Time.time > nextTime + interval)
            {
                nextTime = Time.time;

                // Example: probability 0.25 spawns on about one roll in four, and probability 0
                // never spawns.
                float _chance = Random.Range(0f, 1f);
                if (_chance < probability)
                {
                    StartCoroutine(StartMeteor());
                }
            }
        }
    }

    IEnumerator StartMeteor()
    {
        Vector3 _rndPoint = Vector3.zero;

        _rndPoint = LevelManager.Instance.landingPoint.position;
        // Integer Random.Range excludes its maximum, so x shifts by -20 to 19 units and z by 40 to
        // 99 units from the landing point.
        _rndPoint = new Vector3(_rndPoint.x + Random.Range(-20, 20), spawnHeight, _rndPoint.z + Random.Range(40, 100));
        // Yields 1 or 2, since the integer maximum 3 is excluded.
        int _spawnCount = Random.Range(1, 3);
        for (int i = 0; i < _spawnCount; i++)
        {
            Vector3 _spawnPoint = Random.insideUnitCircle * radius;
            _spawnPoint = new Vector3(_spawnPoint.x, 0, _spawnPoint.y) + _rndPoint;
            GameObject _meteor = Instantiate(meteorites[Random.Range(0, meteorites.Length)], _spawnPoint, Quaternion.Euler(35f, -180f, 0f));
            yield return new WaitForSeconds(Random.Range(0f, 1f));
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(Vector3.zero, globalRadius);
    }
}
