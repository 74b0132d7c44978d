/*
 * In Awake, adds a DetailSetting to each LODGroup object that lacks one; Update does nothing.
 */
using UnityEngine;

public class SettingMaker : MonoBehaviour {

    void Awake ()
    {
        //set objects for detailsettings
        foreach(LODGroup l in FindObjectsOfType<LODGroup>())
        {
            if(!l.GetComponent<DetailSetting>())
            {
                l.gameObject.AddComponent<DetailSetting>();
            }
        }

    }


    void Update ()
    {
	
	}
}
