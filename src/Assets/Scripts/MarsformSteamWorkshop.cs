/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using System.IO.Compression;
using Marsform;
using DG.Tweening;
using I2.Loc;
using I2.Loc.SimpleJSON;
using TorsaNex.Steam.Data;
using TorsaNex.uMyGUI;
using TorsaNex.Steam;
using TorsaNex.Steam.UI;
using TMPro;

public class MarsformSteamWorkshop : MonoBehaviour
{

}
