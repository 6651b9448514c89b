using UnityEngine;

// Manager of a turret sound test; RocketBullet keeps a field for it that nothing reads.
public class TowerSoundTestManager : MonoBehaviour
{
}
