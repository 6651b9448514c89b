using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
#if MASTERAUDIO
#endif

public class MainSceneManager : MonoBehaviour {
    public GameObject tornado;
    public Material videoMaterial;
    int count = 0;

    void Start() {
    }

    void Awake() {
        videoMaterial.SetColor("_Color", Color.black);
    }

    public void SetVideoMaterialWhite() {
        videoMaterial.SetColor("_Color", Color.white);
    }

    private void OnApplicationQuit() {
        videoMaterial.SetColor("_Color", Color.black);
    }
}
