using System.Collections;
using System.Linq;
using Entities;
using Items;
using TMPro;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Shared helpers of the scenes: the session state, the key prompt, messages, the loading screen, the
/// local player and inventory, and the minimap's shared parts.
/// </summary>
public static class Tools
{
    private static BoundsInt _mapBounds;

    /// <summary>
    /// True while no network session runs, as in the Housing scene.
    /// </summary>
    public static bool IsSolo => NetworkManager.Singleton == null || !NetworkManager.Singleton.IsListening;

    /// <summary>
    /// Shows the key prompt, e.g. "E  Workbench".
    /// </summary>
    public static void DisplayKey(string key, string action, bool show)
    {
        Text("KeyPrompt").text = show ? $"{key}  {action}" : "";
    }

    public static void HideKey(string key)
    {
        TextMeshProUGUI prompt = Text("KeyPrompt");
        if (prompt.text.StartsWith(key)) prompt.text = "";
    }

    public static void DisplayMessage(string text, float seconds)
    {
        TextMeshProUGUI message = Text("Message");
        message.text = text;
        message.StopAllCoroutines();
        message.StartCoroutine(ClearAfter(message, seconds));
    }

    private static IEnumerator ClearAfter(TextMeshProUGUI message, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        message.text = "";
    }

    public static void SetLoadingScreen(bool shown)
    {
        GameObject.Find("LoadingScreen").GetComponent<Canvas>().enabled = shown;
    }

    public static Inventory GetInventory() => Object.FindObjectOfType<Inventory>();

    public static Player GetLocalPlayer() => Object.FindObjectsOfType<Player>().FirstOrDefault(p => p.IsLocalPlayer);

    public static void SetMapBounds(BoundsInt bounds) => _mapBounds = bounds;

    public static BoundsInt GetMapBounds() => _mapBounds;

    public static GameObject GetMapDotContainer() => GameObject.Find("MapDots");

    public static GameObject GetMapDotPrefab() => Resources.Load<GameObject>("Prefabs/UI/MapDot");

    private static TextMeshProUGUI Text(string objectName) =>
        GameObject.Find(objectName).GetComponent<TextMeshProUGUI>();
}
