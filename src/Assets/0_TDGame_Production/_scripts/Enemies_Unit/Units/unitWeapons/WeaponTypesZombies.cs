using UnityEngine;

// The attacks an enemy can be given in its AgentFSM, and the weapon component of each on the enemy.
public static class WeaponTypesZombies
{
	public enum weaponTypes { melee, crystal, shockwave }

	public static IWeaponZombies[] GetWeaponType(weaponTypes[] _types, GameObject _obj, int _count)
	{
		IWeaponZombies[] _weapons = new IWeaponZombies[_count];

		for (int i = 0; i < _count; i++)
		{
			switch (_types[i])
			{
				case weaponTypes.melee:
					_weapons[i] = Weapon<ZombieAttack>(_obj);
					break;
				case weaponTypes.crystal:
					_weapons[i] = Weapon<ZombieCrystalAttack>(_obj);
					break;
				case weaponTypes.shockwave:
					_weapons[i] = Weapon<ZombieShockwaveAttack>(_obj);
					break;
			}
		}

		return _weapons;
	}

	private static T Weapon<T>(GameObject _obj) where T : Component
	{
		T _weapon = _obj.GetComponent<T>();
		return _weapon != null ? _weapon : _obj.AddComponent<T>();
	}
}
