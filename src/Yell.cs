/*
 * Handles the yell key. A plain press makes the player's agent yell once. A press with left Shift
 * held toggles an intimidation mode, in which a snapshot of eligible player-team agents yells at
 * random. The press arrives as a flag from the hotkey and is handled on the next tick, which also
 * applies the ongoing intimidation yells.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace AnotherCheerMod
{
    internal static class Yell
    {
        private static bool yellPressed = false;
        private static bool intimidateActive = false;

        private static readonly List<Agent> teamAgents = new List<Agent>();

        internal static void Tick()
        {
            // Intimidation ends with its mission, as Cheer's state does: outside one, IsInvalid
            // would read a null Mission.Current.
            if (Mission.Current == null)
            {
                intimidateActive = false;
                teamAgents.Clear();
                return;
            }

            if (intimidateActive)
            {
                // Each tick, every tracked agent yells with a 1 in 3 chance, since Next(0, 3)
                // returns 0, 1 or 2. Agents that became invalid are removed instead.
                for (int i = teamAgents.Count - 1; i > -1; i--)
                {
                    Agent item = teamAgents[i];
                    
                    if (Cheer.IsInvalid(item))
                        teamAgents.RemoveAt(i);
                    else if (MBRandom.Random.Next(0, 3) == 0)
                        item.SetWantsToYell();
                }
            }

            if (!yellPressed)
                return;

            yellPressed = false;

            // Shift is read when this tick runs, not when the key was pressed.
            if (Input.IsKeyDown(InputKey.LeftShift))
            {
                intimidateActive = !intimidateActive;

                if (intimidateActive)
                {
                    // Only agents present now are taken; agents that spawn later are not added.
                    IReadOnlyList<Agent> agents = Mission.Current.Agents;

                    for (int i = 0; i < agents.Count; i++)
                    {
                        Agent agent = agents[i];

                        if (Cheer.IsInvalid(agent))
                            continue;

                        if (Cheer.IsBusy(agent))
                            continue;

                        if (Cheer.IsFiring(agent))
                            continue;

                        teamAgents.Add(agent);
                    }
                }
                else
                {
                    teamAgents.Clear();
                }
            }
            else
            {
                // A plain yell affects only the main agent, and only while the player controls it.
                var main = Mission.Current.MainAgent;

                if (main == null)
                    return;

                if (!main.IsPlayerControlled)
                    return;

                main.SetWantsToYell();
            }
        }

        internal static void SetYellPressed()
        {
            yellPressed = true;
        }

    }
}
