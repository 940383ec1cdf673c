/*
 * Creates the ground, which is a concrete floor model for drawing plus a separate box entity for
 * collision. The box is added to the nearest physics space.
 */
using BEPUphysics;
using BEPUphysics.Collidables;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition
{
    public class ConcreteFloor : GameObject
    {
        public ConcreteFloor(GameObject parent)
            : base("ConcreteFloor", parent)
        {
            ModelComponent floor = new ModelComponent();
            floor.Model = GetContentManager().Load<Model>("Content/Models/Floor");
            floor.Material = Nearest<MaterialSetComponent>()["Concrete"];
            AddComponent(floor);

            EntityComponent floorPhysics = new EntityComponent();
            // The box is built with no mass given. It spans 60 by 60 units and is 1 unit thick,
            // centred at y = -1, so its top face is at y = -0.5.
            floorPhysics.Entity = new Box(new Vector3(0, -1, 0), 60, 1, 60);
            Nearest<PhysicsSpaceComponent>().Space.Add(floorPhysics.Entity);
            AddComponent(floorPhysics);
        }
    }
}
