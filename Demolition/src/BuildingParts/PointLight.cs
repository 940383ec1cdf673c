/*
 * Adds a point light to the scenery root rather than the building. It sits at the part's position,
 * and its radius is the length of the part's scale vector.
 */
using TalneTix.GameFramework;

namespace Demolition.BuildingParts {
    public class PointLight : BuildingPart {
        public PointLight(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot) : base(partSettings.SettingsString) {
            sceneryRoot.Add(this);
            
            var pointLightComponent = new PointLightComponent();
            // For example, a scale of (1, 1, 1) gives a radius of about 1.73.
            pointLightComponent.Radius = partSettings.Scale.Length();
            pointLightComponent.Position = partSettings.Position;
            AddComponent(pointLightComponent);
        }
    }
} // Demolition.BuildingParts
