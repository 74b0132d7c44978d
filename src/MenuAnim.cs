/*
 * Sets the zoomed flag on the MainMenu on this object or a parent.
 */
using UnityEngine;

public class MenuAnim : MonoBehaviour {

    private void SetZoomed ()
    {
        GetComponentInParent<MainMenu>().zoomed = true;
	}
}
