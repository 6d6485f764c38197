/*
 * On Awake, rewrites each runtime material from its retro, low or high variant for quality level
 * 0, 1 or any higher level, copying both the shader and the properties.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MyGame
{
  public class QualitySelector : MonoBehaviour {

  [System.Serializable]
  public struct MaterialData{
    public string name;
    public Material runtime;
    public Material high;
    public Material low;
    public Material retro;
  }
  public List<MaterialData> mats;

  void Awake(){
    SetQualityMaterial();
  }
  int quality;
  void SetQualityMaterial(){
    quality = QualitySettings.GetQualityLevel();
    for(int i=0;i<mats.Count;i++){
      switch(quality){
        case 0:
        // Entries whose shader already matches are left alone. The runtime material object itself
        // is changed, so every renderer that uses it follows.
        if(!mats[i].runtime.shader.Equals(mats[i].retro.shader)){
          mats[i].runtime.shader = mats[i].retro.shader;
          mats[i].runtime.CopyPropertiesFromMaterial(mats[i].retro);
        }
        break;
        case 1:
        if(!mats[i].runtime.shader.Equals(mats[i].low.shader)){
          mats[i].runtime.shader = mats[i].low.shader;
          mats[i].runtime.CopyPropertiesFromMaterial(mats[i].low);
        }
        break;
        default:
        if(!mats[i].runtime.shader.Equals(mats[i].high.shader)){
          mats[i].runtime.shader = mats[i].high.shader;
          mats[i].runtime.CopyPropertiesFromMaterial(mats[i].high);
        }
        break;
      }
    }
  }
}

}
