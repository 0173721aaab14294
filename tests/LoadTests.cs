/*
 * Checks that loading the module builds four keys under one manager named AnotherCheerMod, bound
 * in the order K, L, SemiColon, Apostrophe, and that pressing them before any mission starts
 * leaves the next mission without yells or cheers.
 */
using System.Linq;
using BannerLib.Input;
using TaleWorlds.InputSystem;
using Xunit;

namespace AnotherCheerMod.Tests
{
    public class LoadTests
    {
        [Fact]
        public void LoadBuildsFourKeysThatFireOnlyInAMission()
        {
            using var battle = new Battle();

            Assert.All(HotKeyManager.BuiltKeys, key => Assert.Equal("AnotherCheerMod", key.Manager.Name));
            Assert.Equal(new[] { InputKey.K, InputKey.L, InputKey.SemiColon, InputKey.Apostrophe },
                HotKeyManager.BuiltKeys.Select(key => key.Key));

            // Pressed while the game runs with no mission, the keys do nothing, not even once a
            // mission starts.
            battle.Press(InputKey.K, InputKey.L, InputKey.SemiColon, InputKey.Apostrophe);
            battle.Start();
            var troop = battle.Troop(2f);
            battle.Tick(20);

            // The sum is zero only if neither agent yelled in the 2 s after the mission started.
            Assert.Equal(0, battle.Main.YellCount + troop.YellCount);
            Assert.False(Battle.IsCheering(battle.Main, troop));
        }
    }
}
