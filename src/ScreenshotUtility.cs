/*
 * Carries a serialized integer superSize, defaulting to 2, on a component.
 */
using UnityEngine;

public class ScreenshotUtility : MonoBehaviour
{
    private void TakeScreenshot()
    {

    }

    public int superSize = 2;
}
