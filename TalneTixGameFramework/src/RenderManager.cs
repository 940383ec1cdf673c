using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Draws the 3D scene of the active camera through the registered rendering stages. Models are
    /// drawn with MonoGame's BasicEffect: the material's tint and texture, the scene's ambient light
    /// and up to three directional lights (point lights are not shown); default lighting when the
    /// scene has no light.
    /// </summary>
    public class RenderManager
    {
        public RenderManager(FrameworkGame game)
        {
            m_Game = game;
            Graphics = game.GraphicsDevice;
            Stages = new List<RenderingStage>();
            ShadowManager = new ShadowManager();
            m_SpriteBatch = new SpriteBatch(Graphics);
            HdrPostProcess = new HdrManager(game.Root, m_SpriteBatch);
            m_Copy = new CopyPostProcess(game.Root, m_SpriteBatch);
            m_Effect = new BasicEffect(Graphics);
            m_Effect.SpecularColor = Vector3.Zero;
        }

        #region Public Properties

        /// <summary>
        /// The object whose CameraComponent the scene is drawn from.
        /// </summary>
        public GameObject ActiveCamera { get; set; }

        public GraphicsDevice Graphics { get; private set; }

        public HdrManager HdrPostProcess { get; private set; }

        public ShadowManager ShadowManager { get; private set; }

        /// <summary>
        /// Drawn in order each frame while the active camera hangs in the tree.
        /// </summary>
        public List<RenderingStage> Stages { get; private set; }

        #endregion

        #region Public Methods

        public void Draw(GameTime gameTime)
        {
            if (ActiveCamera == null || ActiveCamera.Game != m_Game)
            {
                return;
            }
            // The stages draw what is visible at the start of the frame.
            m_Objects.Clear();
            m_Game.Root.CollectTree(m_Objects, true);
            m_Camera = ActiveCamera.Find<CameraComponent>();
            for (int i = 0; i < Stages.Count; i++)
            {
                Stages[i].Draw(gameTime);
            }
        }

        /// <summary>
        /// Copies source into destination (null is the back buffer) through the copy shader.
        /// </summary>
        public void CopyRenderTarget(RenderTarget2D source, RenderTarget2D destination, bool opaque)
        {
            Graphics.SetRenderTarget(destination);
            m_Copy.Apply(source);
        }

        /// <summary>
        /// Fills the target with the sky's colour (see SkyCubeComponent).
        /// </summary>
        public void DrawSkyCube()
        {
            for (int i = 0; i < m_Objects.Count; i++)
            {
                SkyCubeComponent sky = m_Objects[i].Find<SkyCubeComponent>();
                if (sky != null && sky.CubeTexture != null)
                {
                    Graphics.Clear(ClearOptions.Target, sky.Color, 1, 0);
                }
            }
        }

        /// <summary>
        /// Draws every visible ModelComponent and InstancedModelComponent, one at a time.
        /// </summary>
        public void DrawAllModels()
        {
            SetLights();
            m_Effect.View = m_Camera.View;
            m_Effect.Projection = m_Camera.Projection;
            for (int i = 0; i < m_Objects.Count; i++)
            {
                GameObject gameObject = m_Objects[i];
                for (int j = 0; j < gameObject.Components.Count; j++)
                {
                    ModelComponent model = gameObject.Components[j] as ModelComponent;
                    InstancedModelComponent instanced = gameObject.Components[j] as InstancedModelComponent;
                    if (model != null && model.Visible && model.Model != null)
                    {
                        DrawModel(gameObject, model.Model, model.Material, Vector4.One, model.MeshFilter);
                    }
                    else if (instanced != null && instanced.Visible && instanced.Model != null)
                    {
                        DrawModel(gameObject, instanced.Model, instanced.Material, instanced.InstanceTint, null);
                    }
                }
            }
        }

        /// <summary>
        /// Avatars are not rebuilt (see AvatarComponent): there is nothing to draw.
        /// </summary>
        public void DrawAvatars()
        {
        }

        /// <summary>
        /// A debug view of the physics shapes; nothing turns it on, so it draws nothing.
        /// </summary>
        public void DrawPhysicsVolumes()
        {
        }

        /// <summary>
        /// Updates and draws the visible particle systems: layer 0 those whose depth state reads
        /// depth, layer 1 the others.
        /// </summary>
        public void DrawParticleSystems(GameTime gameTime, int layer)
        {
            for (int i = 0; i < m_Objects.Count; i++)
            {
                ParticleRenderingComponent particles = m_Objects[i].Find<ParticleRenderingComponent>();
                if (particles != null && particles.Visible && particles.ParticleSystem.ReadsDepth == (layer == 0))
                {
                    particles.ParticleSystem.Update(gameTime);
                    particles.ParticleSystem.Draw(m_Camera.View, m_Camera.Projection);
                }
            }
        }

        #endregion

        #region Private Methods

        private void SetLights()
        {
            Vector3 ambient = Vector3.Zero;
            int directionalCount = 0;
            for (int i = 0; i < m_Objects.Count; i++)
            {
                for (int j = 0; j < m_Objects[i].Components.Count; j++)
                {
                    AmbientLightComponent ambientLight = m_Objects[i].Components[j] as AmbientLightComponent;
                    DirectionalLightComponent light = m_Objects[i].Components[j] as DirectionalLightComponent;
                    if (ambientLight != null)
                    {
                        ambient += new Vector3(ambientLight.Color.X, ambientLight.Color.Y, ambientLight.Color.Z);
                    }
                    else if (light != null && directionalCount < 3)
                    {
                        DirectionalLight effectLight = directionalCount == 0 ? m_Effect.DirectionalLight0 : directionalCount == 1 ? m_Effect.DirectionalLight1 : m_Effect.DirectionalLight2;
                        effectLight.Enabled = true;
                        // The component points toward the light; BasicEffect wants the way it shines.
                        effectLight.Direction = -Vector3.Normalize(light.Direction);
                        effectLight.DiffuseColor = new Vector3(light.Color.X, light.Color.Y, light.Color.Z);
                        directionalCount++;
                    }
                }
            }
            m_Effect.LightingEnabled = true;
            m_Effect.AmbientLightColor = ambient;
            m_Effect.DirectionalLight0.Enabled = directionalCount > 0;
            m_Effect.DirectionalLight1.Enabled = directionalCount > 1;
            m_Effect.DirectionalLight2.Enabled = directionalCount > 2;
            if (directionalCount == 0 && ambient == Vector3.Zero)
            {
                m_Effect.EnableDefaultLighting();
            }
        }

        /// <summary>
        /// world = owner's PreTransform x its entity's transform x its PostTransform; with a mesh
        /// filter only the named meshes are drawn.
        /// </summary>
        private void DrawModel(GameObject owner, Model model, Material material, Vector4 tint, string[] meshFilter)
        {
            Matrix world = Matrix.Identity;
            PreTransformComponent pre = owner.Find<PreTransformComponent>();
            EntityComponent entity = owner.Find<EntityComponent>();
            PostTransformComponent post = owner.Find<PostTransformComponent>();
            if (pre != null)
            {
                world = pre.World;
            }
            if (entity != null && entity.Entity != null)
            {
                world *= entity.Entity.WorldTransform;
            }
            if (post != null)
            {
                world *= post.World;
            }

            Texture2D texture = null;
            if (material != null)
            {
                tint *= material.Tint;
                texture = material.Texture;
            }
            m_Effect.Texture = texture;
            m_Effect.TextureEnabled = texture != null;
            m_Effect.DiffuseColor = new Vector3(tint.X, tint.Y, tint.Z);
            m_Effect.Alpha = tint.W;

            if (m_Bones.Length < model.Bones.Count)
            {
                m_Bones = new Matrix[model.Bones.Count];
            }
            model.CopyAbsoluteBoneTransformsTo(m_Bones);
            foreach (ModelMesh mesh in model.Meshes)
            {
                if (meshFilter != null && System.Array.IndexOf(meshFilter, mesh.Name) < 0)
                {
                    continue;
                }
                m_Effect.World = m_Bones[mesh.ParentBone.Index] * world;
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    Graphics.SetVertexBuffer(part.VertexBuffer);
                    Graphics.Indices = part.IndexBuffer;
                    m_Effect.CurrentTechnique.Passes[0].Apply();
                    Graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, part.StartIndex, part.PrimitiveCount);
                }
            }
        }

        #endregion

        #region Private Fields

        private Matrix[] m_Bones = new Matrix[0];
        private CameraComponent m_Camera;
        private CopyPostProcess m_Copy;
        private BasicEffect m_Effect;
        private FrameworkGame m_Game;
        private List<GameObject> m_Objects = new List<GameObject>();
        private SpriteBatch m_SpriteBatch;

        #endregion
    }
}
