// Small working replacement for the hotkey library BannerLib.Input, which cannot be had here:
// the members that the module calls, and the library's own part that checks the keys each frame.
using System;
using System.Collections.Generic;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;

namespace BannerLib.Input
{
    public enum HotKeyCategory
    {
        Local,
    }

    public class HotKeyManager
    {
        private static readonly List<HotKeyBase> built = new List<HotKeyBase>();
        private readonly List<Func<HotKeyBase>> added = new List<Func<HotKeyBase>>();

        private HotKeyManager(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static IReadOnlyDictionary<HotKeyCategory, string> Categories { get; } =
            new Dictionary<HotKeyCategory, string> { [HotKeyCategory.Local] = "Local" };

        /// <summary>
        /// Every key built since the library was loaded, for a host to list as the key options would.
        /// </summary>
        public static IReadOnlyList<HotKeyBase> BuiltKeys => built;

        public static HotKeyManager Create(string name)
        {
            return new HotKeyManager(name);
        }

        /// <summary>
        /// Only records the key; Build creates it.
        /// </summary>
        public void Add<T>() where T : HotKeyBase, new()
        {
            added.Add(() => new T());
        }

        /// <summary>
        /// Creates each recorded key and binds it to its DefaultKey.
        /// </summary>
        public void Build()
        {
            foreach (var create in added)
            {
                HotKeyBase key = create();
                key.Manager = this;
                key.Key = key.DefaultKey;
                built.Add(key);
            }

            added.Clear();
        }

        /// <summary>
        /// Fires each key whose bound key went down in this frame, where its Predicate, if any,
        /// allows it.
        /// </summary>
        internal static void CheckKeys()
        {
            foreach (var key in built)
            {
                if (TaleWorlds.InputSystem.Input.IsKeyPressed(key.Key) && (key.Predicate == null || key.Predicate()))
                    key.OnPressed();
            }
        }

        internal static void Clear()
        {
            built.Clear();
        }
    }

    public abstract class HotKeyBase
    {
        protected HotKeyBase(string id)
        {
            Id = id;
        }

        public string Id { get; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public InputKey DefaultKey { get; set; }
        public string Category { get; set; }
        public Func<bool> Predicate { get; set; }
        public HotKeyManager Manager { get; internal set; }

        /// <summary>
        /// The key that fires it, bound by Build.
        /// </summary>
        public InputKey Key { get; internal set; }

        protected internal virtual void OnPressed()
        {
        }
    }

    /// <summary>
    /// The library's own part. A host loads it before the modules that depend on it, so that it
    /// starts with no keys and checks them each frame before those modules tick.
    /// </summary>
    public class HotKeySubModule : MBSubModuleBase
    {
        protected override void OnSubModuleLoad()
        {
            HotKeyManager.Clear();
        }

        protected override void OnApplicationTick(float dt)
        {
            HotKeyManager.CheckKeys();
        }
    }
}
