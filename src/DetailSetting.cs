/*
 * Rebuilds the LODGroup from the saved "Detail" preference by moving coarser levels' renderers
 * into the finer slots and hiding the finer child meshes. Awake snapshots the original LODs, and
 * ApplyDetail restores them first so it can run again after the setting changes.
 */
using UnityEngine;

public class DetailSetting : MonoBehaviour
{
  LOD[] LODs;
  GameObject[] LOD123;
  LOD[] startLOD;

  void Awake()
  {
    startLOD = GetComponent<LODGroup>().GetLODs();
    LOD123 = new GameObject[GetComponent<LODGroup>().GetLODs().Length];
    for(int i = 0; i < LOD123.Length; i++)
    {
      // Child i is taken to be the mesh for LOD level i, so the group's children must be in LOD
      // order.
      LOD123[i] = transform.GetChild(i).gameObject;
    }
  }

  void Start()
  {
    ApplyDetail();
  }

  public void ApplyDetail()
  {
    // Start by making it so all are active.
    LOD123[0].SetActive(true);
    LOD123[1].SetActive(true);
    
    GetComponent<LODGroup>().SetLODs(startLOD);

    // Then make the changes.
    if(PlayerPrefs.GetString("Detail") == "High" || !PlayerPrefs.HasKey("Detail"))
    {
      return; // If we have high or we don't have this set (by default as "High"), leave it alone.
    }
    else if(PlayerPrefs.GetString("Detail") == "Med")
    {
      LODs = GetComponent<LODGroup>().GetLODs();
      LOD[] LOD12 = new LOD[LODs.Length];
      for(int i = 0; i < LOD12.Length; i++)
      {
        LOD12[i] = LODs[i];
      }
      LOD tempLod = LOD12[0];
      LOD12[0] = LOD12[1];
      // LOD is a struct, so this changes only the copy in slot 0. For example, with level 0 at 0.6
      // and level 1 at 0.3, slot 0 gets level 1's renderers but still switches at 0.6.
      LOD12[0].screenRelativeTransitionHeight = tempLod.screenRelativeTransitionHeight;
      LOD123[0].SetActive(false);
      
      GetComponent<LODGroup>().SetLODs(LOD12);
    }
    else if(PlayerPrefs.GetString("Detail") == "Low")
    {
      LODs = GetComponent<LODGroup>().GetLODs();
      LOD[] LOD12 = new LOD[LODs.Length];
      for(int i = 0; i < LOD12.Length; i++)
      {
        LOD12[i] = LODs[i];
      }
      LOD[] tempLod = new LOD[] { LOD12[0], LOD12[1] };
      LOD12[0] = LOD12[2];
      LOD12[0].screenRelativeTransitionHeight = tempLod[0].screenRelativeTransitionHeight;
      LOD12[1] = LOD12[2];
      LOD12[1].screenRelativeTransitionHeight = tempLod[1].screenRelativeTransitionHeight;
      LOD123[0].SetActive(false);
      LOD123[1].SetActive(false);
      
      GetComponent<LODGroup>().SetLODs(LOD12);
    }
  }
}
