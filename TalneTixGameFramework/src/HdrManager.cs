/*
 * Turns an HDR scene target into a final image through a fixed chain of full-screen SpriteBatch
 * passes, each drawn with a loaded effect into a target that InitializeTargets sized from the
 * scene target. ApplyPost shrinks the scene to 1/4 and then 1/16 size, and reduces the smaller
 * image through square targets to a single 1x1 value. It blends that value with the previous
 * frame's result using the elapsed time, builds a blurred and thresholded bloom image, and draws
 * the source into the destination with the ToneMapWithBloom technique. The adapted 1x1 result is
 * carried between calls by swapping two targets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace TalneTix.GameFramework
{
    public class HdrManager
    {
        #region PROPERTIES
        /// <summary>
        /// When false, ApplyPost only copies the source to the destination; it starts true.
        /// </summary>
        public bool Enabled { get; set; }
        #endregion //PROPERTIES

        #region CONSTRUCTION
        /// <summary>
        /// Loads every effect once from the root object's content manager and fixes the shader
        /// constants; no render targets exist until InitializeTargets is called, and the full path
        /// of ApplyPost needs them.
        /// </summary>
        public HdrManager(GameObject rootObject, SpriteBatch spriteBatch)
        {
            this.Enabled = true;
            m_RootObject = rootObject;
            m_SpriteBatch = spriteBatch;

            m_DownscaleEffect = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/Downscale4Post");
            m_GetLuminanceEffect = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/GetLuminancePost");
            m_ToneMapEffect = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/ToneMapPost");
            m_AdaptLuminanceEffect = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/AdaptLuminancePost");
            m_BloomThresholdEffect = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/BloomThresholdPost");

            // These three values are only set here and are passed unchanged to the shaders on
            // every full ApplyPost.
            m_MaxLuminance = 1.0f;
            m_MiddleGrey = 0.6f;
            m_BloomThreshold = 0.8f;

            // The blur processor shares this SpriteBatch and is used only for the two bloom blur
            // passes.
            m_BlurProcessor = new BlurPostProcess(rootObject, spriteBatch);
            m_BlurProcessor.SetBlurRadius(HdrManager.BLOOM_BLUR_RADIUS);

            m_CopyEffect = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/CopyPostProcess");
        }
        #endregion //CONSTRUCTION

        #region INTERFACE
        /// <summary>
        /// The destination target is left bound on the device on both the copy path and the full
        /// path. Pass order matters: later passes read targets that earlier ones wrote, and
        /// m_DownscaleTargets[1] is reused as blur scratch space.
        /// </summary>
        public void ApplyPost(RenderTarget2D sourceTarget, RenderTarget2D destinationTarget, float frameElapsedSeconds)
        {
            // The targets use HdrBlendable and Single surface formats, which need the HiDef
            // profile, so under Reach this path only copies the source, as it does when disabled.
            if (!this.Enabled || m_RootObject.Game.GraphicsDevice.GraphicsProfile == GraphicsProfile.Reach)
            {
                m_RootObject.Game.GraphicsDevice.SetRenderTarget(destinationTarget);
                m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_CopyEffect);
                m_SpriteBatch.Draw(sourceTarget, m_RootObject.Game.GraphicsDevice.Viewport.Bounds, Color.White);
                m_SpriteBatch.End();

                return;
            }

            //Downscale.
            m_DownscaleEffect.CurrentTechnique = m_DownscaleEffect.Techniques["Normal"];
            // Two Normal-technique passes take the full source into the 1/4 target and then into
            // the 1/16 target. gSourceDimensions is reset before each draw to the size of the
            // texture being sampled; for example, a 1280x720 scene goes to 320x180 and then to
            // 80x45.
            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_DownscaleTargets[0]);
            m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_DownscaleEffect);
            m_DownscaleEffect.Parameters["gSourceDimensions"].SetValue(new Vector2(sourceTarget.Width, sourceTarget.Height));
            m_SpriteBatch.Draw(sourceTarget, m_DownscaleTargets[0].Bounds, Color.White);
            m_SpriteBatch.End();

            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_DownscaleTargets[1]);
            m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_DownscaleEffect);
            m_DownscaleEffect.Parameters["gSourceDimensions"].SetValue(new Vector2(m_DownscaleTargets[0].Width, m_DownscaleTargets[0].Height));
            m_SpriteBatch.Draw(m_DownscaleTargets[0], m_DownscaleTargets[1].Bounds, Color.White);
            m_SpriteBatch.End();

            //Get luminance.
            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_LuminanceTargets[0]);
            // The first luminance target is square, so the 1/16 image is stretched into it
            // regardless of aspect ratio; with 80x45 input it is 64x64.
            m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_GetLuminanceEffect);
            m_SpriteBatch.Draw(m_DownscaleTargets[1], m_LuminanceTargets[0].Bounds, Color.White);
            m_SpriteBatch.End();

            // Each step samples the previous, four-times-larger target, for example 64x64 to 16x16
            // to 4x4. With only one luminance target the loop does not run.
            for (int i = 1; i < m_LuminanceTargets.Length; i++) //Downscale luminance map.
            {
                m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_LuminanceTargets[i]);
                m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_DownscaleEffect);
                m_DownscaleEffect.Parameters["gSourceDimensions"].SetValue(new Vector2(m_LuminanceTargets[i - 1].Width, m_LuminanceTargets[i - 1].Height));
                m_SpriteBatch.Draw(m_LuminanceTargets[i - 1], m_LuminanceTargets[i].Bounds, Color.White);
                m_SpriteBatch.End();
            }

            // LuminanceDecode writes the smallest luminance target into the 1x1 current-frame
            // target. The technique stays set until the top of the next ApplyPost switches it back
            // to Normal.
            m_DownscaleEffect.CurrentTechnique = m_DownscaleEffect.Techniques["LuminanceDecode"];
            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_LuminanceCurrentFrame);
            m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_DownscaleEffect);
            m_DownscaleEffect.Parameters["gSourceDimensions"].SetValue(new Vector2(m_LuminanceTargets[m_LuminanceTargets.Length - 1].Width, m_LuminanceTargets[m_LuminanceTargets.Length - 1].Height));
            m_SpriteBatch.Draw(m_LuminanceTargets[m_LuminanceTargets.Length - 1], m_LuminanceCurrentFrame.Bounds, Color.White);
            m_SpriteBatch.End();

            //Adapt luminance.
            RenderTarget2D lastFrame;
            // On the first frame after InitializeTargets the last-frame target has never been
            // written, so the current measurement is also used as the previous value.
            if (m_IsFirstFrame)
            {
                lastFrame = m_LuminanceCurrentFrame;
                m_IsFirstFrame = false;
            }
            else
            {
                lastFrame = m_LuminanceLastFrame;
            }

            //m_LuminanceCurrentFrame contains the current luminance (mapped).
            //m_LuminanceLastFrame contains the last luminance (mapped).
            //m_LuminanceCurrentAdapted contains the current adapted luminance.

            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_LuminanceCurrentAdapted);
            // The adaptation effect reads both 1x1 textures through parameters, and the sprite
            // texture drawn is the current frame.
            m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_AdaptLuminanceEffect);
            m_AdaptLuminanceEffect.Parameters["gFrameElapsedSeconds"].SetValue(frameElapsedSeconds);
            m_AdaptLuminanceEffect.Parameters["gCurrentLumTex"].SetValue(m_LuminanceCurrentFrame);
            m_AdaptLuminanceEffect.Parameters["gLastLumTex"].SetValue(lastFrame);
            m_SpriteBatch.Draw(m_LuminanceCurrentFrame, m_LuminanceCurrentAdapted.Bounds, Color.White);
            m_SpriteBatch.End();

            //Extract and Blur bloom.
            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_BloomBlurTarget);
            // The ToneMap technique, applied to the 1/16 scene image with the adapted luminance,
            // fills m_BloomBlurTarget, which has the same size as that image.
            m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_ToneMapEffect);
            m_ToneMapEffect.CurrentTechnique = m_ToneMapEffect.Techniques["ToneMap"];
            m_ToneMapEffect.Parameters["gCurrentLuminanceTex"].SetValue(m_LuminanceCurrentAdapted);
            m_ToneMapEffect.Parameters["gMiddleGrey"].SetValue(m_MiddleGrey);
            m_ToneMapEffect.Parameters["gMaxLuminance"].SetValue(m_MaxLuminance);
            m_SpriteBatch.Draw(m_DownscaleTargets[1], m_BloomBlurTarget.Bounds, Color.White);
            m_SpriteBatch.End();

            // A horizontal blur and then a vertical blur move the image between m_BloomBlurTarget
            // and m_DownscaleTargets[1], which have equal sizes. Overwriting the downscale target
            // here only works because every pass that reads it has already run.
            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_DownscaleTargets[1]);
            m_BlurProcessor.ApplyHorizontalPass(m_BloomBlurTarget);
            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_BloomBlurTarget);
            m_BlurProcessor.ApplyVerticalPass(m_DownscaleTargets[1]);

            // The threshold pass turns the blurred image into the Color-format bloom texture that
            // the final pass samples.
            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_BloomFinalTarget);
            m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_BloomThresholdEffect);
            m_BloomThresholdEffect.Parameters["gBloomThreshold"].SetValue(m_BloomThreshold);
            m_SpriteBatch.Draw(m_BloomBlurTarget, m_BloomFinalTarget.Bounds, Color.White);
            m_SpriteBatch.End();

            // The final pass draws the full-resolution source over the destination's viewport and
            // passes both the adapted luminance and the bloom texture to ToneMapWithBloom.
            m_RootObject.Game.GraphicsDevice.SetRenderTarget(destinationTarget);
            m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_ToneMapEffect);
            m_ToneMapEffect.CurrentTechnique = m_ToneMapEffect.Techniques["ToneMapWithBloom"];
            m_ToneMapEffect.Parameters["gCurrentLuminanceTex"].SetValue(m_LuminanceCurrentAdapted);
            m_ToneMapEffect.Parameters["gBloomTex"].SetValue(m_BloomFinalTarget);
            m_ToneMapEffect.Parameters["gMiddleGrey"].SetValue(m_MiddleGrey);
            m_ToneMapEffect.Parameters["gMaxLuminance"].SetValue(m_MaxLuminance);
            m_SpriteBatch.Draw(sourceTarget, m_RootObject.Game.GraphicsDevice.Viewport.Bounds, Color.White);
            m_SpriteBatch.End();

            //Exchange current and last luminance maps.
            RenderTarget2D temp = m_LuminanceLastFrame;
            // After the swap, this frame's adapted value is the next frame's last-frame input, and
            // the old last-frame target becomes the next write target, so two 1x1 targets are
            // enough.
            m_LuminanceLastFrame = m_LuminanceCurrentAdapted;
            m_LuminanceCurrentAdapted = temp;
        }

        /// <summary>
        /// Disposes any earlier targets before allocating new ones, so it can be called again
        /// whenever the scene target changes size. On the first call every field is null and
        /// nothing is freed.
        /// </summary>
        public void InitializeTargets(RenderTarget2D mainSceneTarget)
        {
            // Resetting the flag makes the next full ApplyPost start adaptation from its own
            // measurement instead of the new, unwritten last-frame target.
            m_IsFirstFrame = true;

            //Free existing targets.
            if (m_DownscaleTargets != null)
            {
                foreach (RenderTarget2D renderTarget in m_DownscaleTargets)
                {
                    if (!renderTarget.IsDisposed)
                    {
                        renderTarget.Dispose();
                    }
                }
            }

            if (m_LuminanceTargets != null)
            {
                foreach (RenderTarget2D renderTarget in m_LuminanceTargets)
                {
                    if (!renderTarget.IsDisposed)
                    {
                        renderTarget.Dispose();
                    }
                }
            }

            if (m_BloomBlurTarget != null && !m_BloomBlurTarget.IsDisposed)
            {
                m_BloomBlurTarget.Dispose();
            }
            if (m_BloomFinalTarget != null && !m_BloomFinalTarget.IsDisposed)
            {
                m_BloomFinalTarget.Dispose();
            }
            if (m_LuminanceCurrentFrame != null && !m_LuminanceCurrentFrame.IsDisposed)
            {
                m_LuminanceCurrentFrame.Dispose();
            }
            if (m_LuminanceLastFrame != null && !m_LuminanceLastFrame.IsDisposed)
            {
                m_LuminanceLastFrame.Dispose();
            }
            if (m_LuminanceCurrentAdapted != null && !m_LuminanceCurrentAdapted.IsDisposed)
            {
                m_LuminanceCurrentAdapted.Dispose();
            }

            //Initialize downscale targets.
            m_DownscaleTargets = new RenderTarget2D[2];
            // Sizes come from integer division, so fractions are dropped: 1280x720 gives 320x180
            // and 80x45, and a width of 1366 gives 85 at 1/16.
            m_DownscaleTargets[0] = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, mainSceneTarget.Width / 4, mainSceneTarget.Height / 4, false, SurfaceFormat.HdrBlendable, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
            m_DownscaleTargets[1] = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, mainSceneTarget.Width / 16, mainSceneTarget.Height / 16, false, SurfaceFormat.HdrBlendable, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

            //Initialize bloom targets.
            m_BloomBlurTarget = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, mainSceneTarget.Width / 16, mainSceneTarget.Height / 16, false, SurfaceFormat.HdrBlendable, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
            // Both bloom targets match m_DownscaleTargets[1] in size, which the blur exchange in
            // ApplyPost relies on; only the final bloom target uses the Color format.
            m_BloomFinalTarget = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, mainSceneTarget.Width / 16, mainSceneTarget.Height / 16, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

            //Initialize luminance targets.
            int size = Math.Min(m_DownscaleTargets[1].Width, m_DownscaleTargets[1].Height);
            // Counts square targets whose largest side, growing by 4 from 4, reaches at least the
            // smaller side of the 1/16 image. For min(80,45)=45 the side goes 4, 16, 64, giving
            // three targets; a side of 4 or less gives one 4x4 target.
            int currentSize = 4;
            int numTargets = 1;

            //Count the 4x steps needed until the sampling size covers size.
            while(currentSize < size)
            {
                currentSize *= 4;
                numTargets++;
            }

            m_LuminanceTargets = new RenderTarget2D[numTargets];

            //Initialize luminance sampling targets.
            currentSize = 4;
            // Fills from the end so the last index is 4x4 and index 0 is the largest, matching
            // ApplyPost, which writes index 0 first and shrinks toward the end.
            for (int i = numTargets - 1; i >= 0; i--)
            {
                m_LuminanceTargets[i] = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, currentSize, currentSize, false, SurfaceFormat.Single, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
                currentSize *= 4;
            }

            // Three 1x1 single-channel targets: one for the current measurement and two that
            // ApplyPost swaps to carry the adapted value between frames.
            m_LuminanceCurrentFrame = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, 1, 1, false, SurfaceFormat.Single, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
            m_LuminanceLastFrame = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, 1, 1, false, SurfaceFormat.Single, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
            m_LuminanceCurrentAdapted = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, 1, 1, false, SurfaceFormat.Single, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
        }
        #endregion //INTERFACE
        #region PRIVATE

        #region FIELDS
        private Effect m_AdaptLuminanceEffect;
        private BlurPostProcess m_BlurProcessor;
        
        private RenderTarget2D m_BloomBlurTarget;
        private RenderTarget2D m_BloomFinalTarget;
        private float m_BloomThreshold;
        private Effect m_BloomThresholdEffect;
        private Effect m_CopyEffect;
        private RenderTarget2D[] m_DownscaleTargets;
        private Effect m_DownscaleEffect;
        private Effect m_GetLuminanceEffect;
        /// <summary>
        /// True from InitializeTargets until the first full ApplyPost; the copy path does not clear
        /// it.
        /// </summary>
        private bool m_IsFirstFrame;
        private RenderTarget2D m_LuminanceCurrentFrame;
        /// <summary>
        /// Exchanged with m_LuminanceLastFrame after every full ApplyPost, so these two fields
        /// trade targets on each frame.
        /// </summary>
        private RenderTarget2D m_LuminanceCurrentAdapted;
        private RenderTarget2D m_LuminanceLastFrame;
        private RenderTarget2D[] m_LuminanceTargets;
        private float m_MiddleGrey;
        private float m_MaxLuminance;
        private GameObject m_RootObject;
        private SpriteBatch m_SpriteBatch;
        private Effect m_ToneMapEffect;
        #endregion //FIELDS

        /// <summary>
        /// The bloom blur processor receives this radius once, at construction.
        /// </summary>
        private static readonly float BLOOM_BLUR_RADIUS = 2.5f;
        #endregion //PRIVATE
    }
}
