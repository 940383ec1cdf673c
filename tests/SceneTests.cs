/*
 * Checks three pieces of rendering and content on the live game: a particle that neither moves nor
 * outlives its duration, a tint read from the materials file, and the HDR post process carrying a
 * flat colour through unchanged. The particle test ages a StillParticleSystem step by step through
 * DrawnArea, which renders into a small target and measures the covered pixels. The HDR test
 * renders into its own targets and reads them back. Every test does its work inside
 * GameHost.Instance.Run.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;
using TalneTix.Particle3DSample;
using Xunit;

namespace Demolition.Tests
{
    public class SceneTests
    {
        /// <summary>
        /// Particles of one second with no velocity and no gravity.
        /// </summary>
        private class StillParticleSystem : ParticleSystem
        {
            public StillParticleSystem(Game game, ContentManager content)
                : base(game, content)
            {
            }

            /// <summary>
            /// The one-second duration is the limit the test crosses, and zero gravity keeps the
            /// particle from drifting down.
            /// </summary>
            protected override void InitializeSettings(ParticleSettings settings)
            {
                settings.TextureName = "Content/Textures/Smoke";
                settings.Duration = TimeSpan.FromSeconds(1);
                settings.Gravity = Vector3.Zero;
            }
        }

        [Fact]
        public void ParticleWithoutVelocityStaysPutUntilItsDurationEnds()
        {
            GameHost.Instance.Run(game =>
            {
                StillParticleSystem particles = new StillParticleSystem(game, game.Content);
                particles.AddParticle(Vector3.Zero, Vector3.Zero);

                // DrawnArea's updates add up, so the particle is 0.1 s, then 0.9 s, then 1.1 s
                // old: the first two draws fall inside the one-second duration and must match,
                // while the last is past it and draws nothing.
                Rectangle early = DrawnArea(game, particles, 0.1f);
                Rectangle late = DrawnArea(game, particles, 0.8f);
                Rectangle after = DrawnArea(game, particles, 0.2f);

                Assert.False(early.IsEmpty);
                Assert.Equal(early, late);
                Assert.True(after.IsEmpty);
            });
        }

        [Fact]
        public void MaterialFromTheMaterialsFileCarriesItsTint()
        {
            GameHost.Instance.Run(game =>
            {
                MaterialSetComponent materials = new MaterialSetComponent(game.Root, "Content\\Materials\\Materials.xml");

                // The as cast yields null for a material of another type, so NotNull also fails
                // when the entry has the wrong type.
                TexShadReflect alarmPost = materials["AlarmPost"] as TexShadReflect;

                Assert.NotNull(alarmPost);
                Assert.Equal(new Vector4(1, 0.2f, 0.2f, 1), alarmPost.Tint);
            });
        }

        [Fact]
        public void HdrChainFillsTheDestinationFromTheSource()
        {
            GameHost.Instance.Run(game =>
            {
                GraphicsDevice graphics = game.GraphicsDevice;
                using (RenderTarget2D source = new RenderTarget2D(graphics, 64, 64, false, SurfaceFormat.HdrBlendable, DepthFormat.None))
                using (RenderTarget2D destination = new RenderTarget2D(graphics, 64, 64))
                {
                    graphics.SetRenderTarget(source);
                    graphics.Clear(new Color(64, 128, 192));

                    game.RenderManager.HdrPostProcess.ApplyPost(source, destination, GameHost.FRAME_SECONDS);
                    graphics.SetRenderTarget(null);

                    Color[] pixels = new Color[64 * 64];
                    destination.GetData(pixels);
                    // Each channel may differ from the cleared colour by one step either way,
                    // allowing for rounding through the HDR format and the post process; red 64,
                    // for example, may read back as 63 to 65.
                    foreach (Color pixel in pixels)
                    {
                        Assert.InRange(pixel.R, 63, 65);
                        Assert.InRange(pixel.G, 127, 129);
                        Assert.InRange(pixel.B, 191, 193);
                    }
                }
            });
        }

        /// <summary>
        /// Ages the particles, draws them onto black seen from 10 units away and returns the
        /// bounds of the pixels they cover.
        /// </summary>
        private static Rectangle DrawnArea(TestGame game, ParticleSystem particles, float seconds)
        {
            // Only the elapsed time is given; successive calls add up, which the particle test
            // relies on.
            particles.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
            Color[] pixels = new Color[64 * 64];
            using (RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 64, 64))
            {
                game.GraphicsDevice.SetRenderTarget(target);
                // Transparent clears every channel to zero, so any coloured pixel afterwards was
                // drawn by a particle.
                game.GraphicsDevice.Clear(Color.Transparent);
                game.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                // The camera sits 10 units out on +Z looking at the origin, with a 45° field of
                // view, square aspect and clip planes at 1 and 100, so a particle at the origin
                // lands in the middle of the target.
                particles.Draw(Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up),
                    Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 1, 100));
                game.GraphicsDevice.SetRenderTarget(null);
                target.GetData(pixels);
            }
            Rectangle area = Rectangle.Empty;
            for (int i = 0; i < pixels.Length; i++)
            {
                // Alpha is ignored; a pixel counts when any colour channel is non-zero.
                if (pixels[i].R + pixels[i].G + pixels[i].B > 0)
                {
                    // Row-major index to coordinates: i = 130 gives x 2, y 2.
                    Rectangle pixel = new Rectangle(i % 64, i / 64, 1, 1);
                    // The first hit replaces Empty instead of joining it, since Empty sits at 0,0
                    // and a union would stretch the box to that corner.
                    area = area.IsEmpty ? pixel : Rectangle.Union(area, pixel);
                }
            }
            return area;
        }
    }
}
