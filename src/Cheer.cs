/*
 * Drives cheering animations for the player's side during a mission. Tick runs every frame, and
 * key presses arrive as flags set between frames. Each tick first updates the player's own timed
 * cheer. It then runs at most one of two group modes: a team cheer that starts queued agents at
 * staggered moments and ends by itself, or a toggled proximity mode that keeps nearby agents
 * cheering. Both modes track active cheerers in the same pair of parallel lists of agents and
 * expiry times, and all state is dropped when the mission or the player's agent goes away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace AnotherCheerMod
{
    internal static class Cheer
    {
        /// <summary>
        /// Without a mission or a main agent, the method returns early. It wipes state only if
        /// loaded is set, so the wipe happens once rather than every tick.
        /// </summary>
        internal static void Tick()
        {
            var mission = Mission.Current;

            if (mission == null)
            {
                if (loaded)
                    CleanUp();
                return;
            }

            var main = mission.MainAgent;

            if (main == null)
            {
                if (loaded)
                    CleanUp();
                return;
            }

            loaded = true;

            float time = MBCommon.TimeType.Mission.GetTime();

            HandlePlayerCheering(main, time);

            // The branches are exclusive. A running proximity or team mode treats any team or
            // proximity press as its own cancel. Only when neither mode is running does a team
            // press start a team cheer, or a proximity press enable proximity mode.
            if (proximityEnabled)
            {
                HandleProximityCheering(main, time);

                ResetPressed();
            }
            else if (teamCheering)
            {
                HandleTeamCheering(main, time);

                ResetPressed();
            }
            else if (teamPressed)
            {
                LoadTeamCheer();
            }
            else if (proximityPressed)
            {
                proximityEnabled = true;
            }

            // HandlePlayerCheering has already read cheerPressed above. Any press the taken branch
            // did not use is discarded here, so no press carries over to a later tick.
            ResetPressed();
        }

        /// <summary>
        /// Queues every living player-team agent that is not charging, fleeing or releasing a shot,
        /// including the main agent when it qualifies. HandleTeamCheering then starts them over the
        /// following ticks.
        /// </summary>
        private static void LoadTeamCheer()
        {
            teamCheering = true;
            playerCheering = true;

            var agents = Mission.Current.Agents;

            for (int i = 0; i < agents.Count; i++)
            {
                Agent agent = agents[i];

                if (IsInvalid(agent))
                    continue;

                if (IsBusy(agent))
                    continue;

                if (IsFiring(agent))
                    continue;

                teamAgents.Add(agent);
            }
        }
        private static readonly List<Agent> teamAgents = new List<Agent>();

        private static void HandleTeamCheering(Agent main, float time)
        {
            // A team or proximity press cancels the team cheer. The queue is emptied here, and the
            // expiry loop below treats every timer as 0, so all active cheerers stop in this same
            // tick.
            bool cancel = teamPressed || proximityPressed;

            if (cancel)
            {
                teamAgents.Clear();
            }
            else
            {
                for (int i = teamAgents.Count - 1; i > -1; i--)
                {
                    // The test holds for 7 of the 10 values. With 10 agents queued, about 7 start
                    // on the first tick and about 2 on the second, which staggers the cheer.
                    if (MBRandom.Random.Next(0, 10) >= 3)
                    {
                        Agent agent = teamAgents[i];

                        // The agent leaves the queue even if the rechecks below reject it, so it
                        // is not retried.
                        teamAgents.RemoveAt(i);

                        if (IsInvalid(agent))
                            continue;

                        if (IsBusy(agent))
                            continue;

                        if (IsFiring(agent))
                            continue;

                        AgentCheer(agent);
                        teamCheerAgents.Add(agent);

                        // The player's cheer lasts a fixed 3 seconds and sets playerTimer, which
                        // HandlePlayerCheering uses to end it.
                        if (main == agent)
                        {
                            playerTimer = time + 3f;
                            teamCheerTimers.Add(playerTimer);
                        }
                        else
                        {
                            teamCheerTimers.Add(time + MBRandom.RandomFloatRanged(3f, 7.5f));
                            // boostedAgents gives each agent at most one chance at the morale gain
                            // until CleanUp runs. That chance succeeds for 20 of the 100 values.
                            if (!boostedAgents.Contains(agent))
                            {
                                if (MBRandom.Random.Next(0, 100) < 20)
                                {
                                    agent.SetMorale(agent.GetMorale() + 5f);
                                    boostedAgents.Add(agent);
                                }
                            }
                        }
                    }
                }
            }


            // The two lists are parallel, with index i in one matching index i in the other. Every
            // removal is therefore done on both, iterating backwards so that removals do not shift
            // entries still to be visited.
            for (int i = teamCheerAgents.Count - 1; i > -1; i--)
            {
                Agent agent = teamCheerAgents[i];
                float timer = cancel ? 0f : teamCheerTimers[i];

                if (time < timer)
                    continue;

                // The channel is cleared only if it still holds a cheer, so an action the agent
                // has since moved on to is left alone.
                if (IsCheering(agent))
                    agent.SetActionChannel(1, ActionIndexCache.act_none, true);

                teamCheerAgents.RemoveAt(i);
                teamCheerTimers.RemoveAt(i);
            }

            // Once nothing is queued or running, the mode ends and Tick reaches its other branches
            // again.
            if (teamAgents.Count == 0 && teamCheerAgents.Count == 0)
                teamCheering = false;
        }

        private static readonly List<Agent> teamCheerAgents = new List<Agent>();
        private static readonly List<float> teamCheerTimers = new List<float>();

        /// <summary>
        /// A team or proximity press turns the mode off and stops every still-valid cheering agent.
        /// </summary>
        private static void HandleProximityCheering(Agent main, float time)
        {
            if (teamPressed || proximityPressed)
            {
                proximityEnabled = false;
                foreach (var item in teamCheerAgents)
                {
                    if (IsInvalid(item))
                        continue;

                    if (IsCheering(item))
                        item.SetActionChannel(1, ActionIndexCache.act_none, true);
                }
                teamCheerAgents.Clear();
                teamCheerTimers.Clear();
                ResetPressed();
                return;
            }

            for (int i = teamCheerAgents.Count - 1; i > -1; i--)
            {
                Agent agent = teamCheerAgents[i];
                float timer = teamCheerTimers[i];

                if (IsInvalid(agent) || IsBusy(agent) || IsFiring(agent))
                {
                    teamCheerAgents.RemoveAt(i);
                    teamCheerTimers.RemoveAt(i);
                    continue;
                }

                if (time < timer)
                    continue;

                if (IsCheering(agent))
                    agent.SetActionChannel(1, ActionIndexCache.act_none, true);

                teamCheerAgents.RemoveAt(i);
                teamCheerTimers.RemoveAt(i);
            }

            float newTimer = time + MBRandom.RandomFloatRanged(3f, 10f);

            // Finds agents within 10 units of the player on the ground plane. An expired agent is
            // dropped above and picked up again on a later tick if it is still near and eligible,
            // so nearby troops keep cheering while the mode is on.
            var agents = Mission.Current.GetAgentsInRange(main.Position.AsVec2, 10f);

            if (agents == null)
                return;

            if (agents.Count() <= 0)
                return;

            foreach (var item in agents)
            {
                if (IsInvalid(item))
                    continue;

                if (teamCheerAgents.Contains(item))
                    continue;

                // The player's own cheer comes only from HandlePlayerCheering.
                if (main == item)
                    continue;

                if (IsBusy(item))
                    continue;

                if (IsFiring(item))
                    continue;

                teamCheerAgents.Add(item);
                teamCheerTimers.Add(newTimer);
                AgentCheer(item);
            }
        }

        private static readonly ActionIndexCache[] cheerActions = new ActionIndexCache[]
        {
            ActionIndexCache.Create("act_cheer_1"),
            ActionIndexCache.Create("act_cheer_2"),
            ActionIndexCache.Create("act_cheer_3"),
            ActionIndexCache.Create("act_cheer_4"),
        };

        /// <summary>
        /// A cheer press starts a 3-second cheer when none is running. During a running cheer, the
        /// press zeroes the timer so the expiry check ends the cheer in the same tick.
        /// </summary>
        private static void HandlePlayerCheering(Agent main, float time)
        {
            if (playerCheering)
            {
                if (cheerPressed)
                    playerTimer = 0f;

                if (time >= playerTimer)
                {
                    if (IsCheering(main))
                        main.SetActionChannel(1, ActionIndexCache.act_none, true);
                    playerCheering = false;
                }
            }
            else
            {
                if (cheerPressed)
                {
                    playerCheering = true;
                    playerTimer = time + 3f;
                    AgentCheer(main);
                }
            }
        }

        private static readonly List<Agent> boostedAgents = new List<Agent>();

        /// <summary>
        /// Checks the action on channel 1, the channel the cheers play on. A missing action or name
        /// yields false.
        /// </summary>
        private static bool IsCheering(Agent agent)
        {
            return agent.GetCurrentAction(1)?.Name?.StartsWith("act_cheer") ?? false;
        }

        private static bool playerCheering = false;
        private static bool teamCheering = false;
        private static bool proximityEnabled = false;

        private static bool cheerPressed = false;
        private static bool teamPressed = false;
        private static bool proximityPressed = false;

        private static bool loaded = false;
        private static float playerTimer = 0f;

        /// <summary>
        /// Clearing boostedAgents gives every agent a fresh morale chance in the next mission.
        /// </summary>
        private static void CleanUp()
        {
            teamAgents.Clear();
            teamCheerAgents.Clear();
            teamCheerTimers.Clear();
            boostedAgents.Clear();
            playerCheering = false;
            teamCheering = false;
            proximityEnabled = false;
            ResetPressed();
            playerTimer = 0f;
            loaded = false;
        }

        internal static bool IsFiring(Agent agent)
        {
            Agent.ActionCodeType currentAction = agent.GetCurrentActionType(1);

            if (currentAction == Agent.ActionCodeType.ReleaseRanged)
                return true;

            if (currentAction == Agent.ActionCodeType.ReleaseThrowing)
                return true;

            return false;
        }

        /// <summary>
        /// Rejects null or dead agents, agents not on the player's team, and agents that are
        /// charging or running away. It reads Mission.Current, so a mission must be loaded.
        /// </summary>
        internal static bool IsInvalid(Agent agent)
        {
            if (agent == null)
                return true;

            if (agent.Health == 0f)
                return true;

            if (agent.Team != Mission.Current.PlayerTeam)
                return true;

            if (agent.IsCharging)
                return true;

            if (agent.IsRunningAway)
                return true;
            
            return false;
        }

        internal static bool IsBusy(Agent agent)
        {
            if (agent.IsCharging)
                return true;

            if (agent.IsRunningAway)
                return true;

            return false;
        }

        private static void AgentCheer(Agent agent)
        {
            int animIndex = MBRandom.RandomInt(cheerActions.Length);
            agent.SetActionChannel(1, cheerActions[animIndex]);
            agent.SetWantsToYell();
        }

        internal static void SetCheerPressed()
        {
            cheerPressed = true;
        }

        internal static void SetTeamPressed()
        {
            teamPressed = true;
        }

        internal static void SetProximityPressed()
        {
            proximityPressed = true;
        }

        private static void ResetPressed()
        {
            cheerPressed = false;
            teamPressed = false;
            proximityPressed = false;
        }
    }
}
