using UnityEngine;

/// <summary>
/// Singleton object that lives between scenes
/// This object handles events from the level scripts to connected reactors
/// Monobehaviour is created to get life cycle events
/// </summary>
public class FlowReactorEvents : MonoBehaviour
{
    private static FlowReactorEvents instance;
    public static FlowReactorEvents Instance {
        get
        {
            if (instance == null)
            {
                instance = (FlowReactorEvents)FindObjectOfType(typeof(FlowReactorEvents));
                if (instance == null && !isDisabling)
                {
                    GameObject go = new GameObject("FlowReactorEvents");
                    instance = go.AddComponent<FlowReactorEvents>();
                }                
                return instance;
            } else
            {
                return instance;
            }
        }
    }

    public delegate void FlowReactorEvent(string _eventID);
    public static event FlowReactorEvent NewEvent;

    public static void DoEvent(string _eventID)
    {
        if (NewEvent != null)
        {
            NewEvent(_eventID);
        }
    }

    static bool isDisabling;
    public void OnDisable()
    {
        isDisabling = true;
    }

    public void OnEnable()
    {
        DontDestroyOnLoad(this);
    }
}
