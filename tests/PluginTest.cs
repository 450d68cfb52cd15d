using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

// The plug-in patches the process with Harmony and keeps static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the plug-in the way the host does, in the example's world, with the console captured;
    /// unloads it when the test ends.
    /// </summary>
    public abstract class PluginTest : IDisposable
    {
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter output = new StringWriter();
        protected readonly World World;

        protected PluginTest()
        {
            Console.SetOut(output);
            World = new World();
        }

        public void Dispose()
        {
            World.Dispose();
            Console.SetOut(console);
        }

        /// <summary>Everything printed since the start.</summary>
        protected string Log => output.ToString();

        /// <summary>Runs the commands and returns what they printed.</summary>
        protected string Run(params string[] commands)
        {
            int start = output.GetStringBuilder().Length;
            foreach (string command in commands) World.Run(command);
            return output.ToString().Substring(start);
        }

        protected Player Player => World.Player;

        protected static Character Pet(string species) => Character.GetAllCharacters().First(c => c.name == species + "(Clone)");

        protected static ZDO Zdo(Component component) => component.GetComponent<ZNetView>().GetZDO();

        protected int Count(string prefab) => Player.GetInventory().GetAllItems().Where(item => item.m_dropPrefab.name == prefab).Sum(item => item.m_stack);

        /// <summary>The textures that the last frame drew, by their placeholder colour.</summary>
        protected static int Drawn(string colour) =>
            GUI.Drawn.Count(record => record.Texture is Texture2D texture && Hex(texture) == colour);

        protected static string Hex(Texture2D texture)
        {
            Color32 centre = texture.GetPixel(texture.width / 2, texture.height / 2);
            return "#" + centre.r.ToString("X2") + centre.g.ToString("X2") + centre.b.ToString("X2");
        }

        protected static bool WheelOpen => GUI.Drawn.Count > 0;
    }
}
