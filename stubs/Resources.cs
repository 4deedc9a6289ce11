// Stand-in for the Unity engine: Resources, TextAsset, Texture2D, Sprite, Application, GUIUtility, Debug,
// ScriptableObject, UnityException and SerializeField. Not the engine's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Application
    {
        private static string _persistentDataPath;

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static string persistentDataPath
        {
            get
            {
                string path = _persistentDataPath ?? Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                Directory.CreateDirectory(path);
                return path;
            }
            set => _persistentDataPath = value;
        }

        public static void Quit() => EngineLoop.QuitRequested = true;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class TextAsset : Object
    {
        internal TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    // Pixels row by row from the bottom-left corner.
    public class Texture2D : Object
    {
        private readonly Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        public Color[] GetPixels() => (Color[])_pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (var row = 0; row < blockHeight; row++)
            {
                Array.Copy(_pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            }

            return block;
        }

        // Coordinates outside the texture wrap around (the default repeat mode).
        public void SetPixel(int x, int y, Color color) =>
            _pixels[(y % height + height) % height * width + (x % width + width) % width] = color;

        public void SetPixels(Color[] colors) => Array.Copy(colors, _pixels, _pixels.Length);

        /// <summary>
        /// Empty, because the pixels live only in the array here. Unity uploads the changed pixels
        /// to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            PngBuilder builder = PngBuilder.Create(width, height, true);
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    Color c = _pixels[y * width + x];
                    builder.SetPixel(new Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a), false), x, height - 1 - y);
                }
            }

            return builder.Save();
        }

        private static byte ToByte(float value) => (byte)Math.Round(Math.Clamp(value, 0, 1) * 255);

        internal static Texture2D Decode(byte[] bytes)
        {
            Png png = Png.Open(bytes);
            var texture = new Texture2D(png.Width, png.Height);
            for (var y = 0; y < png.Height; y++)
            {
                for (var x = 0; x < png.Width; x++)
                {
                    Pixel p = png.GetPixel(x, png.Height - 1 - y);
                    texture._pixels[y * png.Width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            }

            return texture;
        }
    }

    public class Sprite : Object
    {
        internal Sprite(Texture2D texture)
        {
            this.texture = texture;
            textureRect = new Rect(0, 0, texture.width, texture.height);
        }

        public Texture2D texture { get; }
        public Rect textureRect { get; }
    }

    // Registered assets first, then files under dataPath/Resources: PNG files as sprites, JSON or text
    // files as text assets.
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Files = new Dictionary<string, Object>();

        private static string Folder => Application.dataPath + "/Resources/";

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        private static Object Load(string path, Type type)
        {
            if (EngineLoop.Assets.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset))
            {
                return asset;
            }

            string file = Folder + path;
            if (type.IsAssignableFrom(typeof(Sprite)) && File.Exists(file + ".png"))
            {
                return LoadSprite(file + ".png");
            }

            // Only .json and .txt files become text assets here, while Unity also imports other
            // extensions, such as .xml, .csv and .bytes, as TextAsset.
            string text = new[] { ".json", ".txt" }.Select(e => file + e).FirstOrDefault(File.Exists);
            if (type.IsAssignableFrom(typeof(TextAsset)) && text != null)
            {
                return Cached(text, () => new TextAsset(File.ReadAllText(text)));
            }

            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Folder + path;
            // Only PNG files are returned, as sprites in ordinal file-name order, and a type that
            // Sprite does not fit gives an empty array. Unity loads every asset of the type under
            // the folder.
            if (!typeof(T).IsAssignableFrom(typeof(Sprite)) || !Directory.Exists(folder))
            {
                return new T[0];
            }

            return Directory.GetFiles(folder, "*.png").OrderBy(Path.GetFileName, StringComparer.Ordinal)
                .Select(f => (T)LoadSprite(f)).ToArray();
        }

        private static Object LoadSprite(string file) =>
            Cached(file, () => new Sprite(Texture2D.Decode(File.ReadAllBytes(file))) { name = Path.GetFileNameWithoutExtension(file) });

        private static Object Cached(string file, Func<Object> load) =>
            Files.TryGetValue(file, out Object loaded) ? loaded : Files[file] = load();
    }
}
