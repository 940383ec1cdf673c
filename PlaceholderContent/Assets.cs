using System.Collections.Generic;

namespace PlaceholderContent
{
    /// <summary>
    /// The kind of a placeholder asset, which says the content reader (and so the Load type) it is
    /// written for.
    /// </summary>
    public enum AssetKind
    {
        Texture,
        CubeTexture,
        Font,
        Model,
        Effect,
        Sound
    }

    /// <summary>
    /// One placeholder asset: its name as the code loads it (the file is that name plus ".xnb"),
    /// its kind and, for a font, its pixel size.
    /// </summary>
    public record Asset(string Path, AssetKind Kind, int Size = 0);

    /// <summary>
    /// Every asset that a line of the build's code loads, with its kind.
    /// </summary>
    public static class Assets
    {
        const string Textures = "Content/Textures/";
        const string Models = "Content/Models/";
        const string FrameworkTextures = "GameFrameworkContent/Textures/";
        const string Effects = "GameFrameworkContent/Effects/";

        public static readonly IReadOnlyList<Asset> List = Build();

        static List<Asset> Build()
        {
            var list = new List<Asset>();
            foreach (string name in new[] { "TitleScreen", "Credits", "LevelSelectBackground", "LockIcon",
                "StoryKitchenScene", "StoryDialog1", "StoryDialog2", "StoryDialog3", "StoryDialog4",
                "GradeA", "GradeB", "GradeC", "BridaNoSplash", "LivesIconNormal", "LivesIconExplosive",
                "LivesIconJamming", "LivesIconSelection", "Smoke", "10PointIcon", "50PointIcon", "RoomMenuItem" })
            {
                list.Add(new Asset(Textures + name, AssetKind.Texture));
            }
            foreach (string name in new[] { "1PixelBlack", "1PixelWhite", "ButtonA", "ButtonB", "ButtonX", "ButtonDPad" })
            {
                list.Add(new Asset(FrameworkTextures + name, AssetKind.Texture));
            }
            list.Add(new Asset(Textures + "CubeMaps/Teide", AssetKind.CubeTexture));

            list.Add(new Asset("Content/Fonts/TitleFont", AssetKind.Font, 72));
            list.Add(new Asset("Content/Fonts/LargeFont", AssetKind.Font, 64));
            list.Add(new Asset("Content/Fonts/MediumFont", AssetKind.Font, 36));
            list.Add(new Asset("Content/Fonts/DialogFont", AssetKind.Font, 28));
            list.Add(new Asset("Content/Fonts/SmallFont", AssetKind.Font, 22));
            list.Add(new Asset("GameFrameworkContent/Fonts/DebugFont", AssetKind.Font, 14));

            // SimpleSphere is a sphere, UnitQuad a flat quad and LauncherNew three boxes (see Program).
            foreach (string name in new[] { "PathDot", "UnitQuad", "ExplosivePack", "SimpleSphere", "Courtyard",
                "SmallPlankA", "CageDoor", "Rope", "HangingPlatform", "Cage2x2", "Cage1x1", "GoldBoulder",
                "WallSection1", "WallSection3", "FireExtMnt", "FloorSection1", "CeilingSection1", "WineCrate",
                "Slick2x2", "Desk", "LauncherNew", "HotspotIcon", "Test/Terrain1", "Test/Rock", "Floor",
                "Human", "BarrelA" })
            {
                list.Add(new Asset(Models + name, AssetKind.Model));
            }

            foreach (string name in new[] { "Downscale4Post", "GetLuminancePost", "ToneMapPost", "AdaptLuminancePost",
                "BloomThresholdPost", "CopyPostProcess", "TestPostProcess", "BlurPost" })
            {
                list.Add(new Asset(Effects + name, AssetKind.Effect));
            }

            foreach (string cue in new[] { "SelectBlip", "CrateExplosion", "GlassShatter", "Launch", "ExplosivePack",
                "ClockTick", "ClockExpired", "CableSnap", "PointsAwarded", "GoodGrade", "LevelPassed", "LevelFailed" })
            {
                list.Add(new Asset("Content/Sounds/" + cue, AssetKind.Sound));
            }
            return list;
        }
    }
}
