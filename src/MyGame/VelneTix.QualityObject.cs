/*
 * Activates only the entry of go whose index equals the quality level, clamped to the last entry.
 */
using UnityEngine;

namespace MyGame
{
  public class QualityObject : MonoBehaviour {
  public GameObject[] go;

  void Awake(){
    int setting = Mathf.Clamp(QualitySettings.GetQualityLevel(),0,go.Length-1);
    for(int i=0;i<go.Length;i++){
      if(i!=setting)go[i].SetActive(false);
      else go[i].SetActive(true);
    }
  }


}

}
