/*
 * Tests yelling: K makes a player-controlled main agent yell once, and LeftShift with K in the
 * same frame turns intimidation of the player's eligible team on and off. Intimidation shows as
 * yell counts that keep rising, and the last test checks that it stops with its mission and does
 * not carry into the next.
 */
using System.Linq;
using TaleWorlds.InputSystem;
using Xunit;

namespace AnotherCheerMod.Tests
{
    public class YellTests
    {
        [Fact]
        public void KYellsOnceForAPlayerControlledMainAgentOnly()
        {
            using var battle = new Battle();
            battle.Start();
            var troop = battle.Troop(2f);

            battle.Press(InputKey.K);
            battle.Tick(20);
            // Only one yell in the 2.1 s after the press, and none from the troop.
            Assert.Equal(1, battle.Main.YellCount);
            Assert.Equal(0, troop.YellCount);

            // With the main agent no longer player-controlled, K leaves its count at 1.
            battle.Main.IsPlayerControlled = false;
            battle.Press(InputKey.K);
            battle.Tick(20);
            Assert.Equal(1, battle.Main.YellCount);
        }

        [Fact]
        public void ShiftKInTheSameFrameTogglesIntimidationOfTheEligibleTeam()
        {
            using var battle = new Battle();
            battle.Start();
            var team = new[] { battle.Main, battle.Troop(2f), battle.Troop(4f) };
            var ineligible = battle.Ineligible();

            battle.Press(InputKey.LeftShift, InputKey.K);
            battle.Tick(40);
            // Over 4.1 s every team agent, the main agent included, yells at least twice, and no
            // ineligible agent yells.
            Assert.All(team, agent => Assert.True(agent.YellCount >= 2));
            Assert.All(ineligible, agent => Assert.Equal(0, agent.YellCount));

            battle.Press(InputKey.LeftShift, InputKey.K);
            // Counts are taken right after the toggling frame and must not change over the next 4
            // s.
            var yells = team.Select(agent => agent.YellCount).ToArray();
            battle.Tick(40);
            Assert.Equal(yells, team.Select(agent => agent.YellCount));
        }

        [Fact]
        public void IntimidationEndsWithItsMission()
        {
            using var battle = new Battle();
            battle.Start();
            battle.Press(InputKey.LeftShift, InputKey.K);
            battle.Tick(5);

            TaleWorlds.MountAndBlade.Mission.End();
            battle.Tick(10);

            battle.Start();
            var troop = battle.Troop(2f);
            battle.Tick(40);
            // One second after the old mission ended, the new one shows no yelling for 4 s until
            // the keys are pressed again.
            Assert.Equal(0, battle.Main.YellCount + troop.YellCount);

            battle.Press(InputKey.LeftShift, InputKey.K);
            battle.Tick(40);
            Assert.True(troop.YellCount > 0);
        }
    }
}
