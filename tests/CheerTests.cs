/*
 * Drives the cheer keys through Battle's frames of 0.1 s and checks when cheering starts and
 * stops: L for the main agent alone, SemiColon for the eligible team, and Apostrophe for proximity
 * cheering, which also cuts a team cheer short. Cheering is read from the name of an agent's
 * action on channel 1. Each test builds its own Battle, whose disposal ends the mission and ticks
 * once more, and the last test checks that no cheer outlives its mission or main agent.
 */
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace AnotherCheerMod.Tests
{
    public class CheerTests
    {
        [Fact]
        public void LCheersThreeSecondsAndLAgainStopsAtOnce()
        {
            using var battle = new Battle();
            battle.Start();

            // The press frame plus 28 ticks is 2.9 s, still cheering; three more ticks make 3.2 s,
            // by which the cheer has ended.
            battle.Press(InputKey.L);
            battle.Tick(28);
            Assert.True(Battle.IsCheering(battle.Main));
            battle.Tick(3);
            Assert.False(Battle.IsCheering(battle.Main));

            // A second L while cheering stops the cheer in that same frame.
            battle.Press(InputKey.L);
            Assert.True(Battle.IsCheering(battle.Main));
            battle.Press(InputKey.L);
            Assert.False(Battle.IsCheering(battle.Main));
        }

        [Fact]
        public void TeamCheerStartsEveryEligibleAgentAndEndsWithinSevenAndAHalfSeconds()
        {
            using var battle = new Battle();
            battle.Start();
            var team = new[] { battle.Main, battle.Troop(2f), battle.Troop(4f), battle.Troop(6f) };
            var ineligible = battle.Ineligible();

            // Two team cheers in one mission: each agent's morale rises by 5 at most.
            for (int cheer = 0; cheer < 2; cheer++)
            {
                battle.Press(InputKey.SemiColon);
                var started = new HashSet<Agent>();

                // The loop gives the four agents at most 3 s to start and stops early once all
                // have; any ineligible agent cheering in any of these frames fails the test.
                for (int frame = 0; frame < 30 && started.Count < team.Length; frame++)
                {
                    battle.Tick();
                    started.UnionWith(team.Where(agent => Battle.IsCheering(agent)));
                    Assert.False(Battle.IsCheering(ineligible));
                }

                Assert.Equal(team.Length, started.Count);
                // At 7.6 s after the last agent started, none of the team is cheering.
                battle.Tick(76);
                Assert.False(Battle.IsCheering(team));
            }

            // Agents start with morale 50, so 55 bounds the rise from both cheers together, for
            // ineligible agents as well.
            Assert.All(team.Concat(ineligible), agent => Assert.True(agent.GetMorale() <= 55f));
        }

        [Fact]
        public void TeamCheerWithThePlayerAloneAlwaysStarts()
        {
            using var battle = new Battle();
            battle.Start();

            // Each queued agent starts with a chance of 7 in 10 a tick, so the team cheer must
            // outlast a first tick that starts nobody.
            for (int cheer = 0; cheer < 20; cheer++)
            {
                battle.Press(InputKey.SemiColon);
                battle.Tick(15);
                // Checked 1.6 s after the press: the press frame plus 15 ticks.
                Assert.True(Battle.IsCheering(battle.Main));
                battle.Tick(30);
            }
        }

        [Fact]
        public void ApostropheDuringATeamCheerStopsEveryCheer()
        {
            using var battle = new Battle();
            battle.Start();
            var team = new[] { battle.Main, battle.Troop(2f), battle.Troop(4f), battle.Troop(6f) };

            battle.Press(InputKey.SemiColon);
            battle.Tick(10);
            Assert.True(Battle.IsCheering(team));

            // Here Apostrophe does not start proximity cheering, although the troops stand within
            // its range: 2 s later nobody cheers.
            battle.Press(InputKey.Apostrophe);
            Assert.False(Battle.IsCheering(team));
            battle.Tick(20);
            Assert.False(Battle.IsCheering(team));
        }

        [Fact]
        public void ProximityCheerKeepsTroopsWithinTenMetresCheeringUntilToggledOff()
        {
            using var battle = new Battle();
            battle.Start();
            // The near troops stand within 10 m of the main agent at the origin; the far one, at
            // 12 m, is outside.
            var near = new[] { battle.Troop(2f), battle.Troop(5f), battle.Troop(9f) };
            var far = battle.Troop(12f);

            battle.Press(InputKey.Apostrophe);

            // Cheers last 10 s at most, so by 11 s every near troop has started again.
            for (int frame = 0; frame < 110; frame++)
            {
                battle.Tick();
                Assert.All(near, agent => Assert.True(Battle.IsCheering(agent)));
                // Proximity cheering never includes the main agent itself.
                Assert.False(Battle.IsCheering(battle.Main, far));
            }

            // At least two yells each over 11 s show that cheers were started again after they
            // ended.
            Assert.All(near, agent => Assert.True(agent.YellCount >= 2));

            battle.Press(InputKey.Apostrophe);
            Assert.False(Battle.IsCheering(near));
        }

        [Fact]
        public void CheersEndWithTheirMissionOrMainAgent()
        {
            using var battle = new Battle();
            battle.Start();
            battle.Troop(2f);
            battle.Press(InputKey.SemiColon);
            battle.Tick(3);

            // Ending the mission three frames into a team cheer, then one tick, must leave nothing
            // for the next mission: its main agent and new troop stay silent for 10 s.
            Mission.End();
            battle.Tick();
            battle.Start();
            var troop = battle.Troop(2f);
            battle.Tick(100);
            Assert.False(Battle.IsCheering(battle.Main, troop));

            battle.Press(InputKey.L);
            Assert.True(Battle.IsCheering(battle.Main));

            // Once the main agent goes away, proximity cheering no longer starts the troop again.
            battle.Press(InputKey.Apostrophe);
            battle.Tick();
            var main = battle.Main;
            // One frame without a main agent is enough, and putting it back does not resume the
            // proximity cheer.
            Mission.Current.MainAgent = null;
            battle.Tick();
            Mission.Current.MainAgent = main;
            int yells = troop.YellCount;
            battle.Tick(110);
            Assert.Equal(yells, troop.YellCount);
        }
    }
}
