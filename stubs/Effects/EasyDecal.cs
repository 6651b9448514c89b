// Stand-in for the Easy Decal package (ch.sycoforge.Decal; a renderer, not rebuilt): a decal is an
// object placed where it is projected, holding its material.
using UnityEngine;

namespace ch.sycoforge.Decal
{
	public class EasyDecal : MonoBehaviour
	{
		public Material DecalMaterial;

		public static EasyDecal Project(GameObject decalPrefab, Vector3 position, Quaternion rotation)
		{
			GameObject go = (GameObject)Object.Instantiate(decalPrefab, position, rotation);
			EasyDecal decal = go.GetComponent<EasyDecal>();
			return decal != null ? decal : go.AddComponent<EasyDecal>();
		}

		public static EasyDecal ProjectAt(GameObject decalPrefab, GameObject receiver, Vector3 position, Quaternion rotation)
		{
			EasyDecal decal = Project(decalPrefab, position, rotation);
			if (decal.DecalMaterial == null) decal.DecalMaterial = new Material((Shader)null);
			return decal;
		}
	}
}
