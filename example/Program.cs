// Example host: it does the game's part for the module through the stand-in's game loop, and plays
// a mission from standard input, one line a frame of 0.1 s.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using BannerLib.Input;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace Example
{
    internal static class Program
    {
        private const float FrameTime = 0.1f;

        private static void Main(string[] args)
        {
            // The module is loaded after the hotkey library's part, as the game loads a module
            // after those that it depends on.
            var loop = new GameLoop();
            // Loading runs each part's OnSubModuleLoad at once, and GameLoop ticks the parts in
            // this same order every frame.
            loop.Load(new HotKeySubModule());
            loop.Load(LoadSubModule(Path.Combine(AppContext.BaseDirectory, "SubModule.xml")));

            // Lists the keys built so far, with the key each is bound to in brackets.
            foreach (var key in HotKeyManager.BuiltKeys)
                Console.WriteLine($"{key.Manager.Name}: {key.DisplayName} [{key.Key}] {key.Description}");

            // The optional first argument sets how many troops join the player; int.Parse throws
            // on a non-number, and 0 leaves the main agent alone on its team.
            int troops = args.Length > 0 ? int.Parse(args[0]) : 8;
            Game.Current = new Game();
            Mission mission = Mission.Start();
            mission.MainAgent = mission.SpawnAgent(mission.PlayerTeam, new Vec3(0f, 0f));
            mission.MainAgent.IsPlayerControlled = true;

            // Troops stand 2 m apart along x, so with the default 8 the farthest is 16 m from the
            // main agent at the origin.
            for (int i = 1; i <= troops; i++)
                mission.SpawnAgent(mission.PlayerTeam, new Vec3(2f * i, 0f));

            // The enemy is on a team of its own, so Print labels it enemy, and it stands 3 m from
            // the main agent.
            mission.SpawnAgent(new Team(), new Vec3(0f, 3f));

            string line;
            // Each line is handled as one step and followed by a report, until input ends.
            while ((line = Console.ReadLine()) != null)
            {
                Play(loop, line.Trim());
                Print();
            }
        }

        /// <summary>
        /// Creates the submodule class that SubModule.xml names, from the DLL that it names.
        /// </summary>
        private static MBSubModuleBase LoadSubModule(string path)
        {
            // Only the first SubModule entry is read.
            XElement subModule = XDocument.Load(path).Root.Element("SubModules").Element("SubModule");
            string dll = subModule.Element("DLLName").Attribute("value").Value;
            string type = subModule.Element("SubModuleClassType").Attribute("value").Value;
            // The DLL name is resolved against the folder of SubModule.xml, not the working
            // directory.
            Assembly assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(path), dll));
            // GetType with true throws when the named class is not in the DLL.
            return (MBSubModuleBase)Activator.CreateInstance(assembly.GetType(type, true));
        }

        private static void Play(GameLoop loop, string line)
        {
            // After end the loop still ticks and Print reports no mission; later lines keep
            // ticking the game without one.
            if (line == "end")
            {
                Mission.End();
            }
            else if (double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
            {
                // A number of seconds runs all but one of its frames here and the last one below,
                // so 2 gives 19 + 1 = 20 frames, and 0 or a negative number still gives one frame.
                for (int i = 1; i < Math.Round(seconds / FrameTime); i++)
                    loop.Tick(FrameTime);
            }
            else
            {
                // Otherwise the line names keys separated by spaces, in the enum's spelling and
                // case; an empty line presses nothing and only ticks.
                var keys = new List<InputKey>();

                foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    // Enum.TryParse also accepts numbers, so IsDefined rejects those outside the
                    // enum; one bad word drops the whole line's keys, but the frame still ticks.
                    if (!Enum.TryParse(word, out InputKey key) || !Enum.IsDefined(key))
                    {
                        Console.WriteLine($"unknown key: {word}");
                        keys.Clear();
                        break;
                    }

                    keys.Add(key);
                }

                // Every key goes down before the single tick, so a line such as LeftShift K holds
                // both keys in the same frame.
                foreach (var key in keys)
                    Input.Press(key);
            }

            // The tick adds 0.1 s to the mission's time, ticks each loaded part and then lifts
            // every key.
            loop.Tick(FrameTime);
        }

        private static void Print()
        {
            Mission mission = Mission.Current;

            if (mission == null)
            {
                Console.WriteLine("no mission");
                return;
            }

            Console.WriteLine($"time {MBCommon.TimeType.Mission.GetTime():0.0} s");
            Vec2 player = mission.MainAgent.Position.AsVec2;

            for (int i = 0; i < mission.Agents.Count; i++)
            {
                Agent agent = mission.Agents[i];
                string team = agent.Team == mission.PlayerTeam ? "player" : "enemy";
                // Each row gives the agent's index, side, ground distance from the main agent,
                // action on channel 1, yell count and morale.
                Console.WriteLine($"{i,3} {team,-6} {agent.Position.AsVec2.Distance(player),5:0.0} m  "
                    + $"{agent.GetCurrentAction(1).Name,-12} yells {agent.YellCount,3}  morale {agent.GetMorale():0}");
            }
        }
    }
}
