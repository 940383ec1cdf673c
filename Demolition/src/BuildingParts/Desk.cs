/*
 * Builds a desk part: it joins a root chosen from its settings, gets a box physics body at the
 * settings position, and then gets an instanced desk model with a material from the nearest
 * material set.
 */
namespace Demolition.BuildingParts
{
    public class Desk : BuildingPart
    {
        public Desk(PartSettings partSettings, TalneTix.GameFramework.GameObject buildingRoot, TalneTix.GameFramework.GameObject sceneryRoot) : base(partSettings.SettingsString)
        {
            // add ourself to our assigned root
            AddPartToParent(partSettings, buildingRoot, sceneryRoot);

            float main_width = 1.5f;
            float main_height = 1.5f;
            float main_depth = 3;
            // These are the box's width, height and length along its local axes. Passing a mass
            // makes BEPU treat the box as a dynamic body.
            float mass = 3;

            // create entity
            BEPUphysics.Entities.Prefabs.Box entity = new BEPUphysics.Entities.Prefabs.Box(partSettings.Position, main_width, main_height, main_depth, mass);
            // A zero margin keeps BEPU contacts on the box faces instead of a padded shell around
            // them.
            entity.CollisionInformation.Shape.CollisionMargin = 0f;

            // Set entity It's entity component wrapper
            AddEntityComponent(entity, partSettings);
            TalneTix.GameFramework.InstancedModelComponent desk_model = new TalneTix.GameFramework.InstancedModelComponent();
            desk_model.Model = this.GetContentManager().Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Models/Desk");
            
            // set the material
            desk_model.Material = Nearest<TalneTix.GameFramework.MaterialSetComponent>()["BurlOak"];

            AddComponent(desk_model);
        }
    }
}
