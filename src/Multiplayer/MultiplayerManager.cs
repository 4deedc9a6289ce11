/*
 * Holds the session menu actions: storing and showing the join code, copying it to the clipboard,
 * leaving to the Housing scene, and quitting.
 */
using UI;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Multiplayer
{
    public class MultiplayerManager : MonoBehaviour
    {
        private static string _code;
        
        // The session menu shows and hides with the menu key.
        private void Update()
        {
            if (Input.GetKeyDown(CustomInputManager.menuKey))
            {
                // XOR with true flips the canvas between shown and hidden.
                GetComponent<Canvas>().enabled ^= true;
            }
        }

        public static void SetCode(string code)
        {
            _code = code;
            GameObject.Find("CodeBtn").GetComponentInChildren<TMPro.TextMeshProUGUI>().text = code;
        }

        public static void CopyCode()
        {
            GUIUtility.systemCopyBuffer = _code;
        }

        public static void Leave()
        {
            // LoadScene takes effect on the next frame, so the network shuts down before the scene
            // actually changes.
            DontDestroyOnLoadManager.DestroyAll();
            SceneManager.LoadScene("Housing");
            NetworkManager.Singleton.Shutdown();
        }

        public static void Quit()
        {
            Application.Quit();
        }
    }
}
