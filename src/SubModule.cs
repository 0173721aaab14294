/*
 * Registers four hotkeys when the module loads. On each application tick while the game is
 * Running, it advances the cheer logic and then the yell logic. The key classes only set a pending
 * flag on Cheer or Yell, and the effect happens when the next tick reads that flag. Each key
 * responds only while a mission exists.
 */
using System;
using System.Security.Policy;
using BannerLib.Input;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace AnotherCheerMod
{
    public class MySubModule : MBSubModuleBase
    {
        protected override void OnSubModuleLoad()
        {
            RegisterHotKeys();
        }

        /// <summary>
        /// Returning early outside the Running state leaves Cheer and Yell untouched. Their state
        /// and any pending flags wait until the game runs again.
        /// </summary>
        protected override void OnApplicationTick(float dt)
        {
            var game = Game.Current;

            if (game == null)
                return;

            if (game.CurrentState != Game.State.Running)
                return;

            Cheer.Tick();
            Yell.Tick();
        }

        private void RegisterHotKeys()
        {
            // All four keys go into one manager named for the module and are built together once.
            HotKeyManager hkm = HotKeyManager.Create("AnotherCheerMod");
            hkm.Add<YellKey>();
            hkm.Add<CheerKey>();
            hkm.Add<TeamCheerKey>();
            hkm.Add<ProximityCheerKey>();
            hkm.Build();
        }
    }

    /// <summary>
    /// If left Shift is held when Yell next ticks, the press toggles intimidation instead of making
    /// the player yell.
    /// </summary>
    public class YellKey : HotKeyBase
    {
        public YellKey() : base("YellKey")
        {
            DisplayName = "Yell";
            Description = "Rage out!";
            DefaultKey = InputKey.K;
            Category = HotKeyManager.Categories[HotKeyCategory.Local];
            // The predicate keeps the key from firing when no mission is loaded, so that a press
            // between missions is not left to fire once the next one starts.
            Predicate = IsKeyActive;
        }

        private bool IsKeyActive()
        {
            if (Mission.Current == null)
                return false;

            return true;
        }

        protected override void OnPressed()
        {
            Yell.SetYellPressed();
        }
    }

    /// <summary>
    /// Starts the player's 3-second cheer, or ends a running one early.
    /// </summary>
    public class CheerKey : HotKeyBase
    {
        public CheerKey() : base("CheerKey")
        {
            DisplayName = "Cheer";
            Description = "Cel-e-brate good times! Come on! Let's celebrate!";
            DefaultKey = InputKey.L;
            Category = HotKeyManager.Categories[HotKeyCategory.Local];
            Predicate = IsKeyActive;
        }

        private bool IsKeyActive()
        {
            if (Mission.Current == null)
                return false;

            return true;
        }

        protected override void OnPressed()
        {
            Cheer.SetCheerPressed();
        }
    }

    /// <summary>
    /// Starts a team cheer, or cancels a team or proximity cheer that is already running.
    /// </summary>
    public class TeamCheerKey : HotKeyBase
    {
        public TeamCheerKey() : base("TeamCheerKey")
        {
            DisplayName = "Team Cheer";
            Description = "Party time!";
            DefaultKey = InputKey.SemiColon;
            Category = HotKeyManager.Categories[HotKeyCategory.Local];
            Predicate = IsKeyActive;
        }

        private bool IsKeyActive()
        {
            if (Mission.Current == null)
                return false;

            return true;
        }

        protected override void OnPressed()
        {
            Cheer.SetTeamPressed();
        }
    }

    /// <summary>
    /// Turns proximity mode on when no group cheer is running, and off again when pressed while the
    /// mode is on.
    /// </summary>
    public class ProximityCheerKey : HotKeyBase
    {
        public ProximityCheerKey() : base("ProximityCheerKey")
        {
            DisplayName = "Proximity Cheer";
            Description = "Inspire those around you!";
            DefaultKey = InputKey.Apostrophe;
            Category = HotKeyManager.Categories[HotKeyCategory.Local];
            Predicate = IsKeyActive;
        }

        private bool IsKeyActive()
        {
            if (Mission.Current == null)
                return false;

            return true;
        }

        protected override void OnPressed()
        {
            Cheer.SetProximityPressed();
        }
    }
}
