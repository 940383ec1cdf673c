using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Demolition.Tests
{
    /// <summary>
    /// One real GameMain shared by the tests. It lives on a thread of its own, since its graphics
    /// context belongs to the thread that made it, and it keeps its saves in a temporary folder.
    /// </summary>
    public sealed class GameHost
    {
        public static readonly GameHost Instance = new GameHost();

        public const float FRAME_SECONDS = 1 / 60f;

        private GameHost()
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "demolition-tests-" + Environment.ProcessId);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
            new Thread(Loop) { IsBackground = true }.Start();
            Run(game => game.RunOneFrame());
        }

        public string SaveFolder { get; private set; }

        /// <summary>
        /// Runs the action on the game's thread and waits for it.
        /// </summary>
        public T Run<T>(Func<TestGame, T> action)
        {
            T result = default(T);
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                m_Work.Add(() =>
                {
                    try
                    {
                        result = action(m_Game);
                    }
                    catch (Exception exception)
                    {
                        error = exception;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                throw new Exception("On the game's thread: " + error.Message, error);
            }
            return result;
        }

        public void Run(Action<TestGame> action)
        {
            Run<object>(game => { action(game); return null; });
        }

        /// <summary>
        /// Runs update frames of 1/60 s with the given keys held down.
        /// </summary>
        public void Frames(int count, params Keys[] keys)
        {
            Run(game =>
            {
                for (int i = 0; i < count; i++)
                {
                    m_Time += TimeSpan.FromSeconds(FRAME_SECONDS);
                    game.UpdateFrame(new GameTime(m_Time, TimeSpan.FromSeconds(FRAME_SECONDS)), new KeyboardState(keys), new MouseState(), m_NoPads);
                }
            });
        }

        /// <summary>
        /// Presses the keys for one frame, releases them for one, then lets the rest of a second
        /// pass so that transitions finish.
        /// </summary>
        public void Press(params Keys[] keys)
        {
            Frames(1, keys);
            Frames(59);
        }

        /// <summary>
        /// Draws one frame and returns the back buffer's pixels.
        /// </summary>
        public Color[] Draw()
        {
            return Run(game =>
            {
                game.DrawFrame(new GameTime(m_Time, TimeSpan.FromSeconds(FRAME_SECONDS)));
                Color[] pixels = new Color[game.GraphicsDevice.PresentationParameters.BackBufferWidth * game.GraphicsDevice.PresentationParameters.BackBufferHeight];
                game.GraphicsDevice.GetBackBufferData(pixels);
                return pixels;
            });
        }

        private void Loop()
        {
            m_Game = new TestGame();
            foreach (Action work in m_Work.GetConsumingEnumerable())
            {
                work();
            }
        }

        private TestGame m_Game;
        private GamePadState[] m_NoPads = new GamePadState[4];
        private TimeSpan m_Time;
        private BlockingCollection<Action> m_Work = new BlockingCollection<Action>();
    }

    /// <summary>
    /// The game, with its Draw reachable from the tests.
    /// </summary>
    public class TestGame : GameMain
    {
        public void DrawFrame(GameTime gameTime)
        {
            Draw(gameTime);
        }
    }
}
