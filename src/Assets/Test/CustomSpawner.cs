/*
 * Test panel for Apex unit groups. Each spawn press instantiates 50 copies of obj at this
 * transform, wraps them in a transient unit group and sends the group to the world origin. Other
 * buttons toggle the time scale between 1 and 3 and move the most recent group to a random point.
 */
using Apex;
using UnityEngine;

public class CustomSpawner : MonoBehaviour
{
    public GameObject obj;
    public bool spawnGroup;
    private int spawnedUnits;

    /// <summary>
    /// Holds only the most recently spawned group and is null until the first spawn.
    /// </summary>
    Apex.Units.DefaultTransientUnitGroup groupTransient;

    void OnGUI()
    {
        spawnGroup = GUILayout.Toggle(spawnGroup, "spawn group");
        GUILayout.TextField(spawnedUnits.ToString());
        if (GUILayout.Button("spawn"))
        {
            Spawn();
        }

        if (GUILayout.Button("change time"))
        {
            // Toggles between normal and triple speed; any other current scale is set back to 1.
            if (Time.timeScale == 1)
                Time.timeScale = 3;
            else Time.timeScale = 1;
        }

        if (GUILayout.Button("change position"))
        {
            groupTransient.MoveTo(new Vector3(Random.Range(-10, 10), 0, Random.Range(-10, 10)));
        }
    }

    private void Spawn()
    {
        // Counter shown in the text field, raised by the batch size before spawning.
        spawnedUnits += 50;

        if (spawnGroup)
        {
            // Steering variant, used when the toggle is on; its units are tinted red.
            var group = new Apex.Units.DefaultSteeringTransientUnitGroup(50);
            for (int i = 0; i < 50; i++)
            {
                var go = Instantiate(obj, transform.position, Quaternion.identity);
                go.SetActive(true);
                // Renderer.material returns a per-renderer instance, so only this copy turns red,
                // not the shared material.
                go.GetComponent<Renderer>().material.SetColor("_Color", Color.red);

                group.Add(go.GetUnitFacade(true));
            }
            Debug.Log(group.modelUnit.attributes.value);
            group.MoveTo(new Vector3(0, 0, 0), false);
            groupTransient = group;
        }
        else
        {
            var group = new Apex.Units.DefaultTransientUnitGroup(50);
            for (int i = 0; i < 50; i++)
            {
                var go = Instantiate(obj, transform.position, Quaternion.identity);
                go.SetActive(true);
                group.Add(go.GetUnitFacade(true));
            }
            group.MoveTo(new Vector3(0, 0, 0));
            groupTransient = group;
        }
    }
}
