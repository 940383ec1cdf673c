/*
 * Tracks world-space hotspots where the player places tools, selects the visible hotspot nearest
 * the screen centre on each update, and charges placed tools against the game state's money. Each
 * hotspot has a marker icon in IconLayer. Placing a tool hides that marker and shows a model icon
 * taken from that tool's pool. Removing the tool returns the icon to the pool and shows the marker
 * again. Money spent is recomputed from the hotspots' tools after each change. Whole layouts can
 * be saved and restored as per-tool lists of hotspot indices through GetToolConfiguration and
 * SetToolConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BEPUphysics;
using BEPUphysics.Collidables;
using BEPUphysics.CollisionTests;
using BEPUphysics.CollisionTests.CollisionAlgorithms;
using BEPUphysics.Constraints;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.PositionUpdating;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Demolition
{
    public class HotspotManager : GameObject
    {
        /// <summary>
        /// Index into Hotspots of the hotspot chosen by the last update, or -1 when none passed the
        /// visibility tests.
        /// </summary>
        public int SelectedIndex;
        public GameObject IconLayer;
        public List<Hotspot> Hotspots;

        /// <summary>
        /// Scale given to new marker icons; half of it is also subtracted from a hotspot's distance
        /// in the occlusion test.
        /// </summary>
        public float HotspotScale;

        GameStateComponent m_GameState;
        List<HotspotIcon> m_HotspotIcons;
        int m_MoneySpent;
        /// <summary>
        /// One pool per tool, indexed by position in the tool manager's Tools list; callers index
        /// it by Tool.Index, so the two must match.
        /// </summary>
        List<ResourcePool<GameObject>> m_ToolIconPools;
        ToolManagerComponent m_ToolManager;

        public Hotspot SelectedHotspot
        {
            get
            {
                // Returns null when nothing is selected (-1) or the index no longer fits the list.
                if (SelectedIndex >= 0 && SelectedIndex < Hotspots.Count)
                    return Hotspots[SelectedIndex];
                else
                    return null;
            }
        }

        public int MoneySpent
        {
            get { return m_MoneySpent; }
        }

        public HotspotManager(GameObject parent)
            : base("HotspotManager", parent)
        {
            m_ToolManager = Nearest<ToolManagerComponent>();
            m_GameState = Nearest<GameStateComponent>();

            UpdateableComponent updateComponent = new UpdateableComponent();
            updateComponent.OnUpdate = OnUpdate;
            Components.Add(updateComponent);

            SelectedIndex = -1;
            HotspotScale = 1.0f;

            Hotspots = new List<Hotspot>();
            m_HotspotIcons = new List<HotspotIcon>();
            m_ToolIconPools = new List<ResourcePool<GameObject>>();
            // Pools are created only for the tools present when the manager is constructed.
            for(int i = 0; i < m_ToolManager.Tools.Count; i++)
            {
                m_ToolIconPools.Add(new ResourcePool<GameObject>());
            }
        }

        public bool AddToolToSelectedHotspot(Tool tool)
        {
            if(SelectedHotspot == null)
            {
                Nearest<SoundBankComponent>().Play("ErrorBuzz");
                return false;
            }

            if(SelectedHotspot.Tool != null)
            {
                Nearest<SoundBankComponent>().Play("ErrorBuzz");
                return false;
            }

            // Money still available is PlayerMoney minus the cost of tools already placed: with
            // 100 money and 70 spent, a tool costing 40 is refused because 40 > 30.
            if(tool.Cost > (m_GameState.PlayerMoney - MoneySpent))
            {
                Nearest<SoundBankComponent>().Play("ErrorBuzz");
                return false;
            }

            SelectedHotspot.Tool = tool;

            UpdateMoneySpent();

            Nearest<SoundBankComponent>().Play("ToolAdded");

            AddToolIcon(tool.Index, SelectedIndex);

            return true;
        }

        public void AddHotspot(Vector3 position)
        {
            Hotspots.Add(new Hotspot(position, null));

            HotspotIcon hotspotIcon = new HotspotIcon(IconLayer);
            hotspotIcon.Position = position;
            hotspotIcon.Scale = HotspotScale;
            m_HotspotIcons.Add(hotspotIcon);

            // Each new hotspot gives every tool's pool one freshly built icon, using that tool's
            // model path and material, so AddToolIcon can later take one for this hotspot.
            for(int i = 0; i < m_ToolIconPools.Count; i++)
            {
                ComponentWrapper<InstancedModelComponent> iconTemplate = new ComponentWrapper<InstancedModelComponent>();
                iconTemplate.Component.Model = GetContentManager().Load<Model>(m_ToolManager.Tools[i].ModelPath);
                iconTemplate.Component.Material = Nearest<MaterialSetComponent>()[m_ToolManager.Tools[i].ModelMaterial];
                iconTemplate.Components.Add(new PreTransformComponent());

                m_ToolIconPools[i].GiveBack(iconTemplate);
            }
        }

        /// <summary>
        /// Fills configuration so that entry t lists the indices of hotspots holding the tool whose
        /// Index is t; tool 1 on hotspots 0 and 2 gives configuration[1] = {0, 2}. The outer list
        /// is only cleared, never grown, so it must already have an entry for every tool index in
        /// use.
        /// </summary>
        public void GetToolConfiguration(ref List<List<int>> configuration)
        {
            for(int i = 0; i < configuration.Count; i++)
            {
                configuration[i].Clear();
            }

            for(int i = 0; i < Hotspots.Count; i++)
            {
                if(Hotspots[i].Tool != null)
                {
                    int toolIndex = Hotspots[i].Tool.Index;
                    configuration[toolIndex].Add(i);
                }
            }
        }

        public bool RemoveToolFromSelectedHotspot()
        {
            if(SelectedHotspot == null)
            {
                Nearest<SoundBankComponent>().Play("ErrorBuzz");
                return false;
            }

            if(SelectedHotspot.Tool == null)
            {
                Nearest<SoundBankComponent>().Play("ErrorBuzz");
                return false;
            }

            // Runs before the tool is cleared because the icon's pool is chosen by the tool's
            // Index.
            RemoveToolIcon(SelectedHotspot.Tool.Index, SelectedIndex);

            SelectedHotspot.Tool = null;

            UpdateMoneySpent();

            Nearest<SoundBankComponent>().Play("ToolRemoved");
            
            return true;
        }

        /// <summary>
        /// Replaces every placement with the one in configuration, which needs an entry for each
        /// tool in the tool manager and valid hotspot indices. Unlike the single add and remove, it
        /// plays no sound and checks no budget, then recomputes MoneySpent.
        /// </summary>
        public void SetToolConfiguration(List<List<int>> configuration)
        {
            //Remove tools from hotspots
            for (int i = 0; i < Hotspots.Count; i++)
            {
                Hotspot hotspot = Hotspots[i];

                // Only hotspots showing a tool icon return one to a pool; the rest just have their
                // tool cleared.
                if (hotspot.ToolIcon != null)
                {
                    RemoveToolIcon(hotspot.Tool.Index, i);
                }

                Hotspots[i].Tool = null;

            }

            //Add tools to hotspots
            for (int i = 0; i < m_ToolManager.Tools.Count; i++)
            {
                for(int j = 0; j < configuration[i].Count; j++)
                {
                    Tool tool = Hotspots[configuration[i][j]].Tool = m_ToolManager.Tools[i];

                    if(tool != null)
                        AddToolIcon(tool.Index, configuration[i][j]);
                }
            }

            UpdateMoneySpent();
        }

        /// <summary>
        /// Releases every tool's icon pool before the base object is disposed.
        /// </summary>
        public override void Dispose()
        {
            for (int i = 0; i < m_ToolIconPools.Count; i++)
            {
                m_ToolIconPools[i].Dispose();
            }
            base.Dispose();
        }

        void OnUpdate(GameTime gameTime)
        {
            UpdateSelectedHotspot();
        }

        /// <summary>
        /// The icon is placed at the hotspot through a translation on its PreTransformComponent and
        /// added to IconLayer. The hotspot's marker is hidden while the tool shows.
        /// </summary>
        void AddToolIcon(int toolIndex, int hotspotIndex)
        {
            GameObject icon = m_ToolIconPools[toolIndex].Take();
            icon.Find<PreTransformComponent>().World = Matrix.CreateTranslation(Hotspots[hotspotIndex].Position);

            IconLayer.Add(icon);

            Hotspots[hotspotIndex].ToolIcon = icon;

            // Keeps the selection tint when a tool is added at the spot already selected, since
            // UpdateSelectedHotspot tints only on a change; a pooled icon may still carry it.
            if (hotspotIndex == SelectedIndex)
            {
                icon.Find<InstancedModelComponent>().InstanceTint = Nearest<MaterialSetComponent>()["ToolIconSelected"].Tint;
            }
            else
            {
                icon.Find<InstancedModelComponent>().InstanceTint = Vector4.Zero;
            }

            m_HotspotIcons[hotspotIndex].Find<RenderableComponent>().Visible = false;
        }

        /// <summary>
        /// Needs the hotspot to have a tool icon: the icon goes back to the pool for toolIndex and
        /// is detached from its parent, and the marker becomes visible again.
        /// </summary>
        void RemoveToolIcon(int toolIndex, int hotspotIndex)
        {
            m_ToolIconPools[toolIndex].GiveBack(Hotspots[hotspotIndex].ToolIcon);
            Hotspots[hotspotIndex].ToolIcon.Parent.Remove(Hotspots[hotspotIndex].ToolIcon);
            Hotspots[hotspotIndex].ToolIcon = null;

            m_HotspotIcons[hotspotIndex].Find<RenderableComponent>().Visible = true;
        }

        /// <summary>
        /// Sums the costs of all placed tools from scratch, so the total does not depend on the
        /// order in which tools were added or removed.
        /// </summary>
        void UpdateMoneySpent()
        {
            m_MoneySpent = 0;

            for (int i = 0; i < Hotspots.Count; i++ )
            {
                if (Hotspots[i].Tool != null)
                    m_MoneySpent += Hotspots[i].Tool.Cost;
            }
        }

        /// <summary>
        /// Selection is left unchanged when there is no active camera or it has no CameraComponent.
        /// </summary>
        void UpdateSelectedHotspot()
        {
            if (Game.RenderManager.ActiveCamera == null)
                return;

            CameraComponent activeCamera = Game.RenderManager.ActiveCamera.Find<CameraComponent>();

            if (activeCamera == null)
                return;

            Matrix viewProjection = activeCamera.View * activeCamera.Projection;

            // The camera's world position is the translation of the inverse view matrix.
            Vector3 cameraPosition = activeCamera.ViewInverse.Translation;
            Space physicsSpace = Nearest<PhysicsSpaceComponent>().Space;

            int oldIndex = SelectedIndex;

            // Starts with no selection, so a frame in which no hotspot passes the tests clears it.
            SelectedIndex = -1;

            float shortestScreenDistance = float.PositiveInfinity;

            for(int i = 0; i < Hotspots.Count; i++ )
            {
                Vector3 direction = Hotspots[i].Position - cameraPosition;

                RayCastResult result;
                bool hitAnything = physicsSpace.RayCast(new Ray(cameraPosition, direction), 1.0f, out result);

                // A hit blocks the hotspot only if it lies nearer than the hotspot's near edge.
                // With the hotspot 10 away and HotspotScale 1, hotspotDistance is 9.5, so a hit at
                // 6 hides it while a hit at 9.8 does not.
                float hotspotDistance = direction.Length() - (HotspotScale / 2.0f);
                float hitDistance = (result.HitData.Location - cameraPosition).Length();

                if (hitAnything && hitDistance < hotspotDistance)
                    continue;

                // W = 1 makes the position a point, and the divide by W below turns clip space
                // into normalized device coordinates.
                Vector4 screenPosition = new Vector4(Hotspots[i].Position, 1.0f);

                Vector4.Transform(ref screenPosition, ref viewProjection, out screenPosition);

                screenPosition.X = screenPosition.X / screenPosition.W;
                screenPosition.Y = screenPosition.Y / screenPosition.W;
                screenPosition.Z = screenPosition.Z / screenPosition.W;

                // Skips hotspots outside the view: X and Y must lie in [-1, 1] and depth in [0,
                // 1].
                if (System.Math.Abs(screenPosition.X) > 1.0f)
                    continue;
                if (System.Math.Abs(screenPosition.Y) > 1.0f)
                    continue;
                if (screenPosition.Z > 1.0f)
                    continue;
                if (screenPosition.Z < 0.0f)
                    continue;

                // Distance from the screen centre in normalized coordinates, where the smallest
                // wins; a hotspot at (0.3, 0.4) scores 0.5.
                float screenDistance = (float)System.Math.Sqrt(screenPosition.X * screenPosition.X + screenPosition.Y * screenPosition.Y);

                if (screenDistance < shortestScreenDistance)
                {
                    shortestScreenDistance = screenDistance;
                    SelectedIndex = i;
                }

            }

            // The sound and tint changes happen only when the selection changed while the icon
            // layer is visible. The old marker and tool icon lose their tint, and the new ones get
            // the selected tints from the material set.
            if(SelectedIndex != oldIndex && IconLayer.Find<RenderableComponent>().Visible)
            {
                Nearest<SoundBankComponent>().Play("SelectBlip");

                if(oldIndex != -1)
                {
                    m_HotspotIcons[oldIndex].InstanceTint = Vector4.Zero;
                }

                if(oldIndex != -1 && Hotspots[oldIndex].ToolIcon != null)
                {
                    Hotspots[oldIndex].ToolIcon.Find<InstancedModelComponent>().InstanceTint = Vector4.Zero;
                }

                if(SelectedIndex != -1)
                {
                    m_HotspotIcons[SelectedIndex].InstanceTint = Nearest<MaterialSetComponent>()["HotspotIconSelected"].Tint;
                }

                if(SelectedIndex != -1 && SelectedHotspot.ToolIcon != null)
                {
                    SelectedHotspot.ToolIcon.Find<InstancedModelComponent>().InstanceTint = Nearest<MaterialSetComponent>()["ToolIconSelected"].Tint;
                }
            }
        }
    }
}
