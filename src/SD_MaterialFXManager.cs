/*
 * Holds a list of game objects and an array of SD_MaterialFX components, which
 * initializeAllMaterialsFX initialises in order.
 */
using UnityEngine;

public class SD_MaterialFXManager : MonoBehaviour {

    [Header ("Materials")]
    public GameObject[] _GameObjects;


    private SD_MaterialFX[] _matFX;

    void Awake (){
    }

    void initializeAllMaterialsFX() {
        for (int i = 0; i < _matFX.Length; i++) {
            _matFX[i].Init();
        }
    }

    void OnEnable() {
    }
}
