// Plain stand-in for the game engine's missions, agents and game loop, which cannot be had here:
// only what the module calls and the least that a host needs to set it going.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad()
        {
        }

        protected internal virtual void OnApplicationTick(float dt)
        {
        }
    }

    /// <summary>
    /// The game's loop: submodules are loaded in order, then every frame advances the mission's
    /// time and ticks each of them in load order.
    /// </summary>
    public class GameLoop
    {
        private readonly List<MBSubModuleBase> subModules = new List<MBSubModuleBase>();

        public void Load(MBSubModuleBase subModule)
        {
            subModules.Add(subModule);
            subModule.OnSubModuleLoad();
        }

        public void Tick(float dt)
        {
            if (Mission.Current != null)
                Mission.Current.Time += dt;

            foreach (var subModule in subModules)
                subModule.OnApplicationTick(dt);

            Input.EndFrame();
        }
    }

    public class Team
    {
    }

    /// <summary>
    /// A battle: its agents and its time. A host starts one and ends it; the game goes on running
    /// with no mission.
    /// </summary>
    public class Mission
    {
        private readonly List<Agent> agents = new List<Agent>();

        public static Mission Current { get; private set; }

        public IReadOnlyList<Agent> Agents => agents;
        public Agent MainAgent { get; set; }
        public Team PlayerTeam { get; } = new Team();
        internal float Time { get; set; }

        public static Mission Start()
        {
            return Current = new Mission();
        }

        public static void End()
        {
            Current = null;
        }

        public Agent SpawnAgent(Team team, Vec3 position)
        {
            var agent = new Agent(team, position);
            agents.Add(agent);
            return agent;
        }

        /// <summary>
        /// The agents within range of the point, measured on the ground plane.
        /// </summary>
        public IEnumerable<Agent> GetAgentsInRange(Vec2 position, float range)
        {
            return agents.Where(agent => agent.Position.AsVec2.Distance(position) <= range).ToList();
        }
    }

    public class Agent
    {
        public enum ActionCodeType
        {
            Other,
            ReleaseRanged,
            ReleaseThrowing,
        }

        private readonly ActionIndexCache[] actions = { ActionIndexCache.act_none, ActionIndexCache.act_none };
        private float morale = 50f;

        internal Agent(Team team, Vec3 position)
        {
            Team = team;
            Position = position;
        }

        public float Health { get; set; } = 100f;
        public Team Team { get; }
        public Vec3 Position { get; }
        public bool IsCharging { get; set; }
        public bool IsRunningAway { get; set; }
        public bool IsPlayerControlled { get; set; }

        /// <summary>
        /// The action type on channel 1, which a host sets to show an attack being released.
        /// </summary>
        public ActionCodeType ActionType { get; set; }

        /// <summary>
        /// How often the agent has yelled, for a host to read.
        /// </summary>
        public int YellCount { get; private set; }

        public void SetWantsToYell()
        {
            YellCount++;
        }

        public void SetActionChannel(int channel, ActionIndexCache action, bool ignorePriority = false)
        {
            actions[channel] = action;
        }

        public ActionIndexCache GetCurrentAction(int channel)
        {
            return actions[channel];
        }

        public ActionCodeType GetCurrentActionType(int channel)
        {
            return channel == 1 ? ActionType : ActionCodeType.Other;
        }

        public float GetMorale()
        {
            return morale;
        }

        public void SetMorale(float value)
        {
            morale = value;
        }
    }

    public class ActionIndexCache
    {
        public static readonly ActionIndexCache act_none = Create("act_none");

        private ActionIndexCache(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static ActionIndexCache Create(string name)
        {
            return new ActionIndexCache(name);
        }
    }
}
