using System;
using System.Linq;
using AnotherCheerMod;
using BannerLib.Input;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Xunit;

// Cheer and Yell hold static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AnotherCheerMod.Tests
{
    /// <summary>
    /// Joins the module to the stand-in game as the game does: the hotkey library's part, then
    /// MySubModule, in one game loop of 0.1 s frames, with a running game. Disposing ends the
    /// mission and ticks once more, so that Cheer.CleanUp runs before the next test.
    /// </summary>
    internal sealed class Battle : IDisposable
    {
        private readonly GameLoop loop = new GameLoop();

        public Battle()
        {
            loop.Load(new HotKeySubModule());
            loop.Load(new MySubModule());
            Game.Current = new Game();
        }

        public Agent Main => Mission.Current.MainAgent;

        /// <summary>
        /// A new mission with the player-controlled main agent at the origin.
        /// </summary>
        public void Start()
        {
            Mission mission = Mission.Start();
            mission.MainAgent = Troop(0f);
            mission.MainAgent.IsPlayerControlled = true;
        }

        public Agent Troop(float distance, Team team = null)
        {
            return Mission.Current.SpawnAgent(team ?? Mission.Current.PlayerTeam, new Vec3(distance, 0f));
        }

        /// <summary>
        /// An enemy, a charging, a fleeing, a dead and a firing agent of the player's team.
        /// </summary>
        public Agent[] Ineligible()
        {
            Agent[] agents = { Troop(1f, new Team()), Troop(1f), Troop(1f), Troop(1f), Troop(1f) };
            agents[1].IsCharging = true;
            agents[2].IsRunningAway = true;
            agents[3].Health = 0f;
            agents[4].ActionType = Agent.ActionCodeType.ReleaseRanged;
            return agents;
        }

        public void Tick(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                loop.Tick(0.1f);
        }

        /// <summary>
        /// One frame with the keys down.
        /// </summary>
        public void Press(params InputKey[] keys)
        {
            foreach (var key in keys)
                Input.Press(key);

            Tick();
        }

        public static bool IsCheering(params Agent[] agents)
        {
            return agents.Any(agent => agent.GetCurrentAction(1).Name.StartsWith("act_cheer"));
        }

        public void Dispose()
        {
            Mission.End();
            Tick();
        }
    }
}
