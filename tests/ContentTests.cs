using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using PlaceholderContent;
using Xunit;

namespace Demolition.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// Every asset of the generator's list loads through a real ContentManager on a real
        /// GraphicsDevice from the files that the build wrote into the test's output folder.
        /// </summary>
        [Fact]
        public void EveryListedAssetLoads()
        {
            GameHost.Instance.Run(game =>
            {
                foreach (Asset asset in Assets.List)
                {
                    object loaded;
                    switch (asset.Kind)
                    {
                        case AssetKind.Texture: loaded = game.Content.Load<Texture2D>(asset.Path); break;
                        case AssetKind.CubeTexture: loaded = game.Content.Load<TextureCube>(asset.Path); break;
                        case AssetKind.Font: loaded = game.Content.Load<SpriteFont>(asset.Path); break;
                        case AssetKind.Model: loaded = game.Content.Load<Model>(asset.Path); break;
                        case AssetKind.Effect: loaded = game.Content.Load<Effect>(asset.Path); break;
                        default: loaded = game.Content.Load<SoundEffect>(asset.Path); break;
                    }
                    Assert.NotNull(loaded);
                }
            });
        }
    }
}
