// Stand-in for the Standard Assets camera image effect ScreenSpaceAmbientOcclusion: only its
// enabled flag, which FadeGUI.ChangeAO switches; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ScreenSpaceAmbientOcclusion : MonoBehaviour { }
}
