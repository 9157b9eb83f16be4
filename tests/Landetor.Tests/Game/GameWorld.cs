using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using landetor;
using landetor.Player;
using UnityEngine;

namespace Landetor.Tests.Game
{
    /// <summary>
    /// One test's run of the game, started as the Player starts it: a fresh LANDETOR_DATA folder, a clean engine, the
    /// game's static state as a new process has it (Unity reloads the scripts' statics on each start), the scenes the
    /// Player registers, then the boot scene (or another first scene).
    /// </summary>
    public sealed class GameWorld : IDisposable
    {
        private static readonly Assembly[] ScriptAssemblies =
        {
            typeof(Globals).Assembly, typeof(TeltaRex.Client.API.ClientAPI).Assembly, typeof(I2.Loc.LocalizationManager).Assembly,
            typeof(OmniataSDK.Omniata).Assembly, typeof(Facebook.Unity.FB).Assembly, typeof(Go).Assembly, typeof(iTween).Assembly
        };

        public readonly string DataFolder;

        public GameWorld(string server = "http://localhost:9")
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "landetor-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("LANDETOR_DATA", DataFolder);
            Environment.SetEnvironmentVariable("LANDETOR_SERVER", server);
            EngineHost.Reset();
            ResetStatics();
        }

        public Globals Globals
        {
            get { return Globals.GetDontCreate(); }
        }

        /// <summary>
        /// Opens the first scene as the Player does and runs the given number of frames.
        /// </summary>
        public GameWorld Boot(string firstScene = "Loader", int frames = 5)
        {
            Scenes.Register();
            Scenes.Start(firstScene);
            EngineHost.RunFrames(frames);
            return this;
        }

        /// <summary>
        /// Quits and starts the game again on the same data folder.
        /// </summary>
        public GameWorld Restart(string firstScene = "Loader", int frames = 5)
        {
            EngineHost.Reset();
            ResetStatics();
            return Boot(firstScene, frames);
        }

        public void RunSeconds(float seconds)
        {
            EngineHost.RunFrames((int)Math.Ceiling(seconds / EngineHost.FrameTime) + 1);
        }

        public string PersistentFile(string name)
        {
            return Path.Combine(Application.persistentDataPath, name);
        }

        /// <summary>
        /// Static fields back to what a new process has: cleared, then each type's static initializer run again.
        /// </summary>
        internal static void ResetStatics()
        {
            var types = ScriptAssemblies.SelectMany(a => a.GetTypes())
                .Where(t => !t.Name.Contains("<") && !t.ContainsGenericParameters).ToList();
            foreach (Type type in types)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // auto-properties' backing fields too (closure caches live in the skipped "<>" types)
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                    }
                }
            }
            foreach (Type type in types)
            {
                if (type.TypeInitializer != null)
                {
                    // Reflection won't run a type initializer twice; a call from IL does.
                    var rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, type.Module, true);
                    ILGenerator il = rerun.GetILGenerator();
                    il.Emit(OpCodes.Call, type.TypeInitializer);
                    il.Emit(OpCodes.Ret);
                    ((Action)rerun.CreateDelegate(typeof(Action)))();
                }
            }
        }

        public void Dispose()
        {
            EngineHost.Reset();
            Environment.SetEnvironmentVariable("LANDETOR_DATA", null);
            Environment.SetEnvironmentVariable("LANDETOR_SERVER", null);
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
