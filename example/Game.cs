using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Entities;
using Items;
using Multiplayer;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The host's part: loads a scene, starts the network host in the multiplayer scene, feeds the input
    /// of each command, runs frames and tells what the game shows.
    /// </summary>
    public static class Game
    {
        private static GameObject _hovered;

        public static void Start(string scene)
        {
            EngineLoop.Reset();
            Prefabs.Register();
            EngineLoop.RegisterScene("Housing", Scenes.Housing);
            EngineLoop.RegisterScene("Multiplayer", Scenes.Multiplayer);
            Load(scene);
        }

        /// <summary>
        /// Loads the scene and runs its first frame; in the multiplayer scene the host then starts, with
        /// its player, the network's forge and a session code.
        /// </summary>
        public static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            EngineLoop.Frame();
            if (scene != "Multiplayer") return;
            NetworkManager.Singleton.StartHost();
            var forge = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Forge"), new Vector3(-4, -2, 22.25f),
                Quaternion.identity);
            forge.name = "Forge";
            forge.GetComponent<NetworkObject>().Spawn();
            var random = new System.Random();
            MultiplayerManager.SetCode(new string(Enumerable.Range(0, 6).Select(_ => (char) ('A' + random.Next(26))).ToArray()));
            EngineLoop.Frame();
        }

        /// <summary>
        /// Runs one command and returns the status line, or what `show` shows, or the slip in the command.
        /// </summary>
        public static string Run(string line)
        {
            try
            {
                return Command(line);
            }
            catch (ArgumentException slip)
            {
                return slip.Message;
            }
        }

        private static string Command(string line)
        {
            string[] words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
            switch (words[0])
            {
                case "hold":
                    Hold(Key(words[1]), int.Parse(words[2]));
                    break;
                case "press":
                    Hold(Key(words[1]), 1);
                    break;
                case "wait":
                    EngineLoop.Frames(int.Parse(words[1]));
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]));
                    break;
                case "click":
                    Click(Find(words[1]), words.Length > 2 && words[2] == "right");
                    EngineLoop.Frame();
                    break;
                case "drag":
                    Drag(Find(words[1]), Find(words[2]));
                    EngineLoop.Frame();
                    break;
                case "scene":
                    Load(words[1]);
                    break;
                case "show":
                    return Show(Find(words[1]).transform, "");
                default:
                    return "unknown command: " + line;
            }

            return Status();
        }

        private static KeyCode Key(string name) =>
            Enum.TryParse(name.Length == 1 && char.IsDigit(name[0]) ? "Alpha" + name : name, true, out KeyCode key)
                ? key
                : throw new ArgumentException("No key " + name);

        private static void Hold(KeyCode key, int frames)
        {
            Input.SetKey(key, true);
            EngineLoop.Frames(frames);
            Input.SetKey(key, false);
        }

        /// <summary>
        /// A path of names from a scene object (by name, else by tag) down its children; a number stands for
        /// the child at that index when no child has that name.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            Transform current = (GameObject.Find(names[0]) ?? GameObject.FindWithTag(names[0]))?.transform;
            foreach (string name in names.Skip(1))
            {
                if (current == null) break;
                current = current.Find(name) ??
                          (int.TryParse(name, out int index) && index < current.childCount ? current.GetChild(index) : null);
            }

            return current != null ? current.gameObject : throw new ArgumentException("No object at " + path);
        }

        /// <summary>
        /// Moves the pointer onto the object and presses it; an object under a hidden canvas can't be
        /// clicked.
        /// </summary>
        public static void Click(GameObject target, bool right = false)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
                if (t.TryGetComponent(out Canvas canvas) && !canvas.enabled) return;
            var data = new PointerEventData
            {
                button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left,
                position = Input.mousePosition
            };
            if (_hovered && _hovered != target)
                foreach (var handler in _hovered.GetComponents<IPointerExitHandler>()) handler.OnPointerExit(data);
            _hovered = target;
            foreach (var handler in target.GetComponents<IPointerEnterHandler>()) handler.OnPointerEnter(data);
            foreach (var handler in target.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(data);
            if (!right && target.TryGetComponent(out Button button)) button.onClick.Invoke();
        }

        public static void Drag(GameObject source, GameObject target)
        {
            var data = new PointerEventData { position = Input.mousePosition, pointerEnter = target };
            foreach (var handler in source.GetComponents<IBeginDragHandler>()) handler.OnBeginDrag(data);
            foreach (var handler in source.GetComponents<IDragHandler>()) handler.OnDrag(data);
            foreach (var handler in source.GetComponents<IEndDragHandler>()) handler.OnEndDrag(data);
        }

        /// <summary>
        /// One line of what the game shows: scene, player, progress, items, equipment, spell bar, boss,
        /// key prompt and message.
        /// </summary>
        public static string Status()
        {
            var player = Tools.GetLocalPlayer() ?? Object.FindObjectOfType<Player>();
            var inventory = Tools.GetInventory();
            var boss = Object.FindObjectOfType<Boss>();
            string Stat(string stat) => $"{player.CurrentStats[stat]:0.#}/{player.BaseStats[stat]:0.#}";
            string Names(System.Collections.Generic.IEnumerable<Item> items) =>
                string.Join(", ", items.Select(item => item == null ? "-" : item.Name));
            return $"scene={SceneManager.GetActiveScene().name}" +
                   (player == null ? "" : $" pos=({player.transform.position.x:0.00}, {player.transform.position.y:0.00})" +
                                          $" hp={Stat("hp")} mp={Stat("mp")}") +
                   $" level={inventory.Level} xp={inventory.Xp} skillPoints={inventory.SkillPoints}" +
                   $" items=[{string.Join(", ", inventory.Stacks.Select(s => $"{s.item.Name} x{s.amount}"))}]" +
                   $" equipment=[{Names(inventory.GetEquipments().Take(3))}] bar=[{Names(inventory.Spells)}]" +
                   (boss ? $" boss={boss.CurrentStats["hp"]:0.#}/{boss.BaseStats["hp"]:0.#}" : "") +
                   $" prompt=\"{Shown("KeyPrompt")}\" message=\"{Shown("Message")}\"" +
                   (string.IsNullOrEmpty(GUIUtility.systemCopyBuffer) ? "" : $" clipboard=\"{GUIUtility.systemCopyBuffer}\"");
        }

        /// <summary>
        /// The object and each object under it, one line each, indented two spaces a level: its name, then
        /// what applies of inactive, hidden, world position, text, sprite, fill, slider value, clips playing
        /// and the animator's parameters set true.
        /// </summary>
        public static string Show(Transform transform, string indent)
        {
            GameObject obj = transform.gameObject;
            var parts = new List<string> { indent + obj.name };
            if (!obj.activeSelf) parts.Add("inactive");
            if (obj.TryGetComponent(out Canvas canvas) && !canvas.enabled) parts.Add("hidden");
            parts.Add($"pos=({transform.position.x:0.00}, {transform.position.y:0.00})");
            if (obj.TryGetComponent(out TextMeshProUGUI text)) parts.Add($"text=\"{text.text}\"");
            Sprite sprite = obj.TryGetComponent(out Image image) ? image.sprite : obj.GetComponent<SpriteRenderer>()?.sprite;
            if (sprite) parts.Add("sprite=" + sprite.name);
            if (image && image.fillAmount < 1) parts.Add($"fill={image.fillAmount:0.##}");
            if (obj.TryGetComponent(out Slider slider)) parts.Add($"value={slider.value:0.##}");
            parts.AddRange(obj.GetComponents<AudioSource>().Where(source => source.isPlaying).Select(source => "playing=" + source.clip.name));
            string[] on = obj.TryGetComponent(out Animator animator) ? EngineLoop.ParametersOn(animator) : new string[0];
            if (on.Length > 0) parts.Add("on=" + string.Join(",", on));
            return string.Join(" ", parts) +
                   string.Concat(transform.Cast<Transform>().Select(child => "\n" + Show(child, indent + "  ")));
        }

        private static string Shown(string name) => GameObject.Find(name)?.GetComponent<TextMeshProUGUI>().text;
    }
}
