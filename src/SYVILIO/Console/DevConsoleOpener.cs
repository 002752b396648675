using UnityEngine;

namespace SYVILIO.Console
{
    public class DevConsoleOpener : MonoBehaviour
    {
        public DevConsole console;

        void Start()
        {
            // Hidden at start; the backquote key toggles it on and off.
            console.gameObject.SetActive(false);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.BackQuote))
            {
                console.gameObject.SetActive(!console.gameObject.activeSelf);
            }
        }
    }
}
