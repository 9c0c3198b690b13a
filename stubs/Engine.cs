// Stand-in for the game's engine (UnityEngine, Futile), its helpers (RWCustom), its mod menu
// (Menu.Remix.MixedUI, MachineConnector) and the mod loader (BepInEx): plain members the mod
// calls, keeping what it hands them; nothing is drawn.
using System;
using System.Collections.Generic;
using BepInEx.Logging;
using UnityEngine;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

        public override string ToString() => $"({x}, {y})";
    }

    public struct Color
    {
        /// <summary>
        /// Unity's Color also has an alpha channel a, which its three-argument constructor sets to
        /// 1; this stub keeps only r, g and b.
        /// </summary>
        public float r, g, b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public class MonoBehaviour
    {
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so max itself never comes back here, unlike Unity's float
        /// Range, which can return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }
}

namespace RWCustom
{
    public struct IntVector2
    {
        public int x, y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static IntVector2 operator +(IntVector2 a, IntVector2 b) => new IntVector2(a.x + b.x, a.y + b.y);
    }

    public static class Custom
    {
        public static string GetFont() => "font";
    }
}

public class FNode
{
    public Color color;
    public bool isVisible = true;
}

public class FSprite : FNode
{
    public string element;
    public float scale = 1f;

    public FSprite(string element, bool quadType)
    {
        // quadType is ignored and the name is only stored; Futile looks the element up in its
        // atlas manager.
        this.element = element;
    }
}

public class FLabel : FNode
{
    public string font, text;

    public FLabel(string font, string text)
    {
        this.font = font;
        this.text = text;
    }
}

public class FStage
{
    public List<FNode> children = new List<FNode>();

    public void AddChild(FNode node) => children.Add(node);
}

public static class Futile
{
    public static FStage stage = new FStage();
}

public static class MachineConnector
{
    private static readonly Dictionary<string, Menu.Remix.MixedUI.OptionInterface> registered = new Dictionary<string, Menu.Remix.MixedUI.OptionInterface>();

    public static void SetRegisteredOI(string modID, Menu.Remix.MixedUI.OptionInterface oi) => registered[modID] = oi;

    public static Menu.Remix.MixedUI.OptionInterface GetRegisteredOI(string modID) => registered.TryGetValue(modID, out var oi) ? oi : null;
}

namespace Menu.Remix.MixedUI
{
    public class Configurable<T>
    {
        public readonly string key;
        public readonly T defaultValue;
        public T Value;

        public Configurable(string key, T defaultValue)
        {
            this.key = key;
            this.defaultValue = defaultValue;
            Value = defaultValue;
        }
    }

    public class OptionConfig
    {
        public Configurable<T> Bind<T>(string key, T defaultValue) => new Configurable<T>(key, defaultValue);
    }

    public class OptionInterface
    {
        public OptionConfig config = new OptionConfig();
        public OpTab[] Tabs;

        public virtual void Initialize()
        {
        }

        public virtual void Update()
        {
        }
    }

    public class UIelement
    {
        public Vector2 pos;
    }

    public class OpTab
    {
        public OptionInterface owner;
        public string name;
        public List<UIelement> items = new List<UIelement>();

        public OpTab(OptionInterface owner, string name)
        {
            this.owner = owner;
            this.name = name;
        }

        public void AddItems(params UIelement[] elements) => items.AddRange(elements);
    }

    public class OpLabel : UIelement
    {
        public string text;
        public bool bigText;

        public OpLabel(float x, float y, string text, bool bigText = false)
        {
            pos = new Vector2(x, y);
            this.text = text;
            this.bigText = bigText;
        }
    }

    public class OpCheckBox : UIelement
    {
        public Configurable<bool> config;

        public OpCheckBox(Configurable<bool> config, float x, float y)
        {
            pos = new Vector2(x, y);
            this.config = config;
        }
    }
}

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The arguments are dropped here; BepInEx keeps them as the plugin's GUID, name and
        /// version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
        }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        // Set before the plugin's own constructor body runs.
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            // The source is named after the plugin's class here; BepInEx names it after the Name
            // in the plugin's BepInPlugin attribute.
            Logger = new ManualLogSource(GetType().Name);
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string name;

        public ManualLogSource(string name)
        {
            this.name = name;
        }

        public void LogError(object data) => Console.Error.WriteLine($"[Error:{name}] {data}");
    }
}
