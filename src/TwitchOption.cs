/*
 * Holds Inspector-assigned UI references only, with no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using TwitchChatter;

public class TwitchOption : MonoBehaviour
{
    public GameObject progressObjects;

    public Text txtTitle;
    public Text txtVotes;

    public RectTransform progressImage;
}
