using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;
using StbTrueTypeSharp;

namespace PlaceholderContent
{
    /// <summary>
    /// Writes every asset of <see cref="Assets.List"/> as an uncompressed DesktopGL .xnb file (the
    /// layouts that MonoGame 3.8.3's content readers read) under the folder given as the argument.
    /// </summary>
    public static class Program
    {
        const string FontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        /// <summary>
        /// The pass-through pixel shader; it links with SpriteBatch's own vertex shader.
        /// </summary>
        const string PixelShader = "uniform sampler2D ps_s0;\nvarying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n" +
            "void main() { gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor; }\n";

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: PlaceholderContent <output folder>");
                return 1;
            }
            if (!File.Exists(FontFile))
            {
                Console.Error.WriteLine("PlaceholderContent: error: " + FontFile +
                    " is missing; install the Debian package fonts-dejavu-core.");
                return 1;
            }
            byte[] ttf = File.ReadAllBytes(FontFile);
            byte[] effect = Effect();
            foreach (Asset asset in Assets.List)
            {
                string name = asset.Path.Substring(asset.Path.LastIndexOf('/') + 1);
                byte[] xnb;
                switch (asset.Kind)
                {
                    case AssetKind.Texture: xnb = Texture(name); break;
                    case AssetKind.CubeTexture: xnb = CubeTexture(); break;
                    case AssetKind.Font: xnb = Font(ttf, asset.Size); break;
                    case AssetKind.Model: xnb = Model(name); break;
                    case AssetKind.Effect: xnb = Xnb(new[] { "EffectReader" }, 0, w => { w.Write(effect.Length); w.Write(effect); }); break;
                    default: xnb = Sound(); break;
                }
                string path = Path.Combine(args[0], asset.Path + ".xnb");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, xnb);
            }
            return 0;
        }

        #region The .xnb container

        /// <summary>
        /// An .xnb file: header, type readers (short names in Microsoft.Xna.Framework.Content of
        /// MonoGame.Framework), shared resource count, then the primary object read by the first reader.
        /// </summary>
        static byte[] Xnb(string[] readers, int sharedCount, Action<BinaryWriter> write)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("XNBd"));
            w.Write((byte)5);
            w.Write((byte)0);
            w.Write(0);
            w.Write7BitEncodedInt(readers.Length);
            foreach (string reader in readers)
            {
                w.Write("Microsoft.Xna.Framework.Content." + reader + ", MonoGame.Framework");
                w.Write(0);
            }
            w.Write7BitEncodedInt(sharedCount);
            w.Write7BitEncodedInt(1);
            write(w);
            w.Flush();
            byte[] bytes = stream.ToArray();
            BitConverter.TryWriteBytes(bytes.AsSpan(6), bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Texture2DReader data: Color format, one level of RGBA bytes.
        /// </summary>
        static void WriteTexture(BinaryWriter w, int width, int height, byte[] rgba)
        {
            w.Write(0);
            w.Write(width);
            w.Write(height);
            w.Write(1);
            w.Write(rgba.Length);
            w.Write(rgba);
        }

        #endregion

        #region Textures and sound

        /// <summary>
        /// A plain texture: the 1-pixel ones black or white, the button icons coloured discs, every
        /// other one 64x64 of a light colour of its own (from its name) so screens can be told apart.
        /// Smoke is a faint disc and the lives selection a ring, so that what lies behind them shows.
        /// </summary>
        static byte[] Texture(string name)
        {
            uint colour;
            int size = 64;
            bool disc = name.StartsWith("Button") || name == "Smoke" || name == "LivesIconSelection";
            bool ring = name == "LivesIconSelection";
            switch (name)
            {
                case "1PixelBlack": colour = 0xFF000000; size = 1; break;
                case "1PixelWhite": colour = 0xFFFFFFFF; size = 1; break;
                case "ButtonA": colour = 0xFF30C030; break;
                case "ButtonB": colour = 0xFF3030E0; break;
                case "ButtonX": colour = 0xFFE06030; break;
                case "ButtonDPad": colour = 0xFF909090; break;
                default:
                    uint hash = 2166136261;
                    foreach (char c in name)
                    {
                        hash = (hash ^ c) * 16777619;
                    }
                    colour = (name == "Smoke" ? 0x50000000u : 0xFF000000) | (0xA0A0A0 + (hash & 0x5F5F5F));
                    break;
            }
            var rgba = new byte[size * size * 4];
            for (int i = 0; i < size * size; ++i)
            {
                float x = i % size - size / 2 + 0.5f, y = i / size - size / 2 + 0.5f;
                float distanceSquared = x * x + y * y;
                if (!disc || (distanceSquared <= size * size / 4 && (!ring || distanceSquared >= size * size * 9 / 64)))
                {
                    BitConverter.TryWriteBytes(rgba.AsSpan(i * 4), colour);
                }
            }
            return Xnb(new[] { "Texture2DReader" }, 0, w => WriteTexture(w, size, size, rgba));
        }

        /// <summary>
        /// TextureCubeReader data: six 8x8 faces of light sky blue.
        /// </summary>
        static byte[] CubeTexture()
        {
            return Xnb(new[] { "TextureCubeReader" }, 0, w =>
            {
                w.Write(0);
                w.Write(8);
                w.Write(1);
                for (int face = 0; face < 6; ++face)
                {
                    w.Write(8 * 8 * 4);
                    for (int i = 0; i < 8 * 8; ++i)
                    {
                        w.Write(0xFFF0D8B0);
                    }
                }
            });
        }

        /// <summary>
        /// SoundEffectReader data: 0.1 s of silence, 22050 Hz, 16-bit mono PCM.
        /// </summary>
        static byte[] Sound()
        {
            return Xnb(new[] { "SoundEffectReader" }, 0, w =>
            {
                w.Write(18);
                w.Write((short)1);
                w.Write((short)1);
                w.Write(22050);
                w.Write(44100);
                w.Write((short)2);
                w.Write((short)16);
                w.Write((short)0);
                w.Write(4410);
                w.Write(new byte[4410]);
                w.Write(0);
                w.Write(2205);
                w.Write(100);
            });
        }

        #endregion

        #region Fonts

        /// <summary>
        /// SpriteFontReader data: printable ASCII of DejaVu Sans at the given pixel height, glyphs packed
        /// in rows into one premultiplied white Color texture, default character '?'.
        /// </summary>
        static unsafe byte[] Font(byte[] ttf, int pixelHeight)
        {
            StbTrueType.stbtt_fontinfo font = StbTrueType.CreateFont(ttf, 0);
            float scale = StbTrueType.stbtt_ScaleForPixelHeight(font, pixelHeight);
            int ascent, descent, lineGap;
            StbTrueType.stbtt_GetFontVMetrics(font, &ascent, &descent, &lineGap);
            int baseline = (int)Math.Ceiling(ascent * scale);
            int lineSpacing = (int)Math.Ceiling((ascent - descent + lineGap) * scale);

            const int First = 32, Count = 95;
            int width = pixelHeight > 40 ? 1024 : 512;
            var boxes = new int[Count, 4];
            var texturePositions = new int[Count, 2];
            var kerning = new Vector3[Count];
            int x = 0, y = 0, rowHeight = 0;
            for (int i = 0; i < Count; ++i)
            {
                int advance, bearing, x0, y0, x1, y1;
                StbTrueType.stbtt_GetCodepointHMetrics(font, First + i, &advance, &bearing);
                StbTrueType.stbtt_GetCodepointBitmapBox(font, First + i, scale, scale, &x0, &y0, &x1, &y1);
                if (x + x1 - x0 + 1 > width)
                {
                    x = 0;
                    y += rowHeight + 1;
                    rowHeight = 0;
                }
                boxes[i, 0] = x0;
                boxes[i, 1] = y0;
                boxes[i, 2] = x1 - x0;
                boxes[i, 3] = y1 - y0;
                texturePositions[i, 0] = x;
                texturePositions[i, 1] = y;
                kerning[i] = new Vector3(x0, x1 - x0, advance * scale - x1);
                x += x1 - x0 + 1;
                rowHeight = Math.Max(rowHeight, y1 - y0);
            }
            int height = y + rowHeight;
            var alpha = new byte[width * height];
            fixed (byte* alphaPtr = alpha)
            {
                for (int i = 0; i < Count; ++i)
                {
                    StbTrueType.stbtt_MakeCodepointBitmap(font, alphaPtr + texturePositions[i, 1] * width + texturePositions[i, 0],
                        boxes[i, 2], boxes[i, 3], width, scale, scale, First + i);
                }
            }
            var rgba = new byte[width * height * 4];
            for (int i = 0; i < alpha.Length; ++i)
            {
                rgba[i * 4] = rgba[i * 4 + 1] = rgba[i * 4 + 2] = rgba[i * 4 + 3] = alpha[i];
            }

            string[] readers = { "SpriteFontReader", "Texture2DReader",
                "ListReader`1[[Microsoft.Xna.Framework.Rectangle, MonoGame.Framework]]", "RectangleReader",
                "ListReader`1[[System.Char, System.Private.CoreLib]]", "CharReader",
                "ListReader`1[[Microsoft.Xna.Framework.Vector3, MonoGame.Framework]]", "Vector3Reader" };
            return Xnb(readers, 0, w =>
            {
                w.Write7BitEncodedInt(2);
                WriteTexture(w, width, height, rgba);
                // Glyph rectangles in the texture, then cropping: where each sits below the line's top.
                for (int list = 0; list < 2; ++list)
                {
                    w.Write7BitEncodedInt(3);
                    w.Write(Count);
                    for (int i = 0; i < Count; ++i)
                    {
                        w.Write(list == 0 ? texturePositions[i, 0] : 0);
                        w.Write(list == 0 ? texturePositions[i, 1] : baseline + boxes[i, 1]);
                        w.Write(boxes[i, 2]);
                        w.Write(boxes[i, 3]);
                    }
                }
                w.Write7BitEncodedInt(5);
                w.Write(Count);
                for (int i = 0; i < Count; ++i)
                {
                    w.Write((char)(First + i));
                }
                w.Write(lineSpacing);
                w.Write(0f);
                // Left bearing, width and right bearing of each glyph.
                w.Write7BitEncodedInt(7);
                w.Write(Count);
                foreach (Vector3 k in kerning)
                {
                    w.Write(k.X);
                    w.Write(k.Y);
                    w.Write(k.Z);
                }
                w.Write(true);
                w.Write('?');
            });
        }

        #endregion

        #region Models

        /// <summary>
        /// One mesh of a model: its name and VertexPositionNormalTexture vertices and 16-bit indices.
        /// </summary>
        class Mesh
        {
            public string Name;
            public List<float> Vertices = new List<float>();
            public List<ushort> Indices = new List<ushort>();

            public Mesh(string name)
            {
                Name = name;
            }

            public void Vertex(Vector3 position, Vector3 normal, float u, float v)
            {
                Vertices.AddRange(new[] { position.X, position.Y, position.Z, normal.X, normal.Y, normal.Z, u, v });
            }

            /// <summary>
            /// Adds a triangle of the given vertices, wound clockwise seen from the side its first
            /// vertex's normal points to (XNA's front face); a degenerate one is left out.
            /// </summary>
            public void Triangle(int a, int b, int c)
            {
                Vector3 pa = Position(a);
                Vector3 cross = Vector3.Cross(Position(b) - pa, Position(c) - pa);
                if (cross.Length() < 1e-6f)
                {
                    return;
                }
                bool counterClockwise = Vector3.Dot(cross, new Vector3(Vertices[a * 8 + 3], Vertices[a * 8 + 4], Vertices[a * 8 + 5])) > 0;
                Indices.AddRange(new[] { (ushort)a, (ushort)(counterClockwise ? c : b), (ushort)(counterClockwise ? b : c) });
            }

            public Vector3 Position(int i)
            {
                return new Vector3(Vertices[i * 8], Vertices[i * 8 + 1], Vertices[i * 8 + 2]);
            }

            public int VertexCount
            {
                get { return Vertices.Count / 8; }
            }
        }

        /// <summary>
        /// A box of the given centre and size; for each face's normal n, its corners are n ± u ± v.
        /// </summary>
        static Mesh Box(string name, Vector3 centre, Vector3 size)
        {
            var mesh = new Mesh(name);
            Vector3[] axes = { Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ };
            for (int face = 0; face < 6; ++face)
            {
                Vector3 n = axes[face / 2] * (face % 2 == 0 ? 1 : -1);
                Vector3 u = axes[(face / 2 + 1) % 3], v = axes[(face / 2 + 2) % 3];
                int first = mesh.VertexCount;
                for (int corner = 0; corner < 4; ++corner)
                {
                    float su = corner == 1 || corner == 2 ? 1 : -1, sv = corner >= 2 ? 1 : -1;
                    mesh.Vertex(centre + (n + su * u + sv * v) * size * 0.5f, n, (su + 1) / 2, (sv + 1) / 2);
                }
                mesh.Triangle(first, first + 1, first + 2);
                mesh.Triangle(first, first + 2, first + 3);
            }
            return mesh;
        }

        /// <summary>
        /// A sphere of radius 1 about the origin, 8 stacks by 12 slices.
        /// </summary>
        static Mesh Sphere()
        {
            const int Stacks = 8, Slices = 12;
            var mesh = new Mesh("Sphere");
            for (int i = 0; i <= Stacks; ++i)
            {
                for (int j = 0; j <= Slices; ++j)
                {
                    double theta = Math.PI * i / Stacks, phi = 2 * Math.PI * j / Slices;
                    var p = new Vector3((float)(Math.Sin(theta) * Math.Cos(phi)), (float)Math.Cos(theta), (float)(Math.Sin(theta) * Math.Sin(phi)));
                    mesh.Vertex(p, p, (float)j / Slices, (float)i / Stacks);
                }
            }
            for (int i = 0; i < Stacks; ++i)
            {
                for (int j = 0; j < Slices; ++j)
                {
                    int a = i * (Slices + 1) + j, b = a + Slices + 1;
                    mesh.Triangle(a, b, b + 1);
                    mesh.Triangle(a, b + 1, a + 1);
                }
            }
            return mesh;
        }

        /// <summary>
        /// The boxes (centre, size) of the models that are not unit boxes: a model drawn unscaled
        /// takes its part's physics box or the room of the level files that it dresses; Rope is
        /// scaled by its length and Test/Rock by its radius. Keyed by file name, without folder.
        /// </summary>
        static readonly Dictionary<string, Vector3[]> PartBoxes = new Dictionary<string, Vector3[]>
        {
            { "WineCrate", new[] { Vector3.Zero, new Vector3(0.6f, 0.6f, 0.46f) } },
            { "SmallPlankA", new[] { Vector3.Zero, new Vector3(1, 1, 0.1f) } },
            { "Cage1x1", new[] { Vector3.Zero, new Vector3(1, 1, 0.1f) } },
            { "Cage2x2", new[] { Vector3.Zero, new Vector3(2, 2, 0.1f) } },
            { "CageDoor", new[] { Vector3.Zero, new Vector3(2, 2, 0.1f) } },
            { "Slick2x2", new[] { Vector3.Zero, new Vector3(2, 2, 0.1f) } },
            { "FireExtMnt", new[] { Vector3.Zero, new Vector3(0.2f, 0.4f, 0.1f) } },
            { "Desk", new[] { Vector3.Zero, new Vector3(1.5f, 1.5f, 3) } },
            { "HangingPlatform", new[] { Vector3.Zero, new Vector3(4, 0.2f, 4) } },
            { "ExplosivePack", new[] { Vector3.Zero, new Vector3(0.3f, 0.35f, 0.15f) } },
            { "Rope", new[] { Vector3.Zero, new Vector3(0.05f, 1, 0.05f) } },
            { "Rock", new[] { Vector3.Zero, new Vector3(2, 2, 2) } },
            { "Floor", new[] { Vector3.Zero, new Vector3(60, 1, 60) } },
            { "Terrain1", new[] { new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200) } },
            { "Courtyard", new[] { new Vector3(0, -0.05f, 0), new Vector3(30, 0.1f, 30) } },
            { "FloorSection1", new[] { new Vector3(0, -0.05f, 2), new Vector3(12, 0.1f, 16) } },
            { "CeilingSection1", new[] { new Vector3(0, 0.05f, -1), new Vector3(12, 0.1f, 10) } },
            { "WallSection1", new[] { new Vector3(0, 2, -0.1f), new Vector3(12, 4, 0.2f) } },
            { "WallSection3", new[] { new Vector3(0, 2, -0.1f), new Vector3(12, 4, 0.2f) } },
        };

        /// <summary>
        /// A model: a box (see PartBoxes), except SimpleSphere (a unit-radius sphere), UnitQuad (a flat unit quad
        /// facing +Y) and LauncherNew (boxes named Base, Fork and Spring, placed about the launcher's
        /// pivots). Bone 0 is the root; mesh i hangs from bone i + 1. Each mesh part has its own
        /// vertex buffer, index buffer and BasicEffect as shared resources.
        /// </summary>
        static byte[] Model(string name)
        {
            var meshes = new List<Mesh>();
            switch (name)
            {
                case "SimpleSphere":
                    meshes.Add(Sphere());
                    break;
                case "UnitQuad":
                    var quad = new Mesh("Quad");
                    for (int corner = 0; corner < 4; ++corner)
                    {
                        float x = corner == 1 || corner == 2 ? 0.5f : -0.5f, z = corner >= 2 ? 0.5f : -0.5f;
                        quad.Vertex(new Vector3(x, 0, z), Vector3.UnitY, x + 0.5f, z + 0.5f);
                    }
                    quad.Triangle(0, 1, 2);
                    quad.Triangle(0, 2, 3);
                    meshes.Add(quad);
                    break;
                case "LauncherNew":
                    meshes.Add(Box("Base", new Vector3(0, -0.375f, 0), new Vector3(1.0f, 0.75f, 1.0f)));
                    meshes.Add(Box("Fork", new Vector3(0, 0.55f, 0), new Vector3(0.3f, 1.1f, 0.3f)));
                    meshes.Add(Box("Spring", new Vector3(0, 1.1f, -0.15f), new Vector3(0.25f, 0.25f, 0.5f)));
                    break;
                default:
                    Vector3[] box;
                    meshes.Add(PartBoxes.TryGetValue(name, out box) ? Box(name, box[0], box[1]) : Box(name, Vector3.Zero, Vector3.One));
                    break;
            }

            string[] readers = { "ModelReader", "StringReader", "VertexDeclarationReader", "VertexBufferReader",
                "IndexBufferReader", "BasicEffectReader" };
            return Xnb(readers, meshes.Count * 3, w =>
            {
                w.Write((uint)meshes.Count + 1);
                for (int bone = 0; bone <= meshes.Count; ++bone)
                {
                    w.Write7BitEncodedInt(2);
                    w.Write(bone == 0 ? "Root" : meshes[bone - 1].Name);
                    for (int i = 0; i < 16; ++i)
                    {
                        w.Write(i % 5 == 0 ? 1f : 0f);
                    }
                }
                // Bone references are bytes, index + 1 (0 for none).
                w.Write((byte)0);
                w.Write((uint)meshes.Count);
                for (int i = 0; i < meshes.Count; ++i)
                {
                    w.Write((byte)(i + 2));
                }
                for (int i = 0; i < meshes.Count; ++i)
                {
                    w.Write((byte)1);
                    w.Write(0u);
                }

                w.Write(meshes.Count);
                for (int m = 0; m < meshes.Count; ++m)
                {
                    Mesh mesh = meshes[m];
                    w.Write7BitEncodedInt(2);
                    w.Write(mesh.Name);
                    w.Write((byte)(m + 2));
                    Vector3 min = mesh.Position(0), max = min;
                    for (int i = 1; i < mesh.VertexCount; ++i)
                    {
                        min = Vector3.Min(min, mesh.Position(i));
                        max = Vector3.Max(max, mesh.Position(i));
                    }
                    Vector3 centre = (min + max) / 2;
                    float radius = 0;
                    for (int i = 0; i < mesh.VertexCount; ++i)
                    {
                        radius = Math.Max(radius, Vector3.Distance(centre, mesh.Position(i)));
                    }
                    w.Write(centre.X);
                    w.Write(centre.Y);
                    w.Write(centre.Z);
                    w.Write(radius);
                    w.Write7BitEncodedInt(0);
                    w.Write(1);
                    w.Write(0);
                    w.Write(mesh.VertexCount);
                    w.Write(0);
                    w.Write(mesh.Indices.Count / 3);
                    w.Write7BitEncodedInt(0);
                    for (int i = 1; i <= 3; ++i)
                    {
                        w.Write7BitEncodedInt(m * 3 + i);
                    }
                }
                w.Write((byte)1);
                w.Write7BitEncodedInt(0);

                foreach (Mesh mesh in meshes)
                {
                    // Vertex declaration of VertexPositionNormalTexture: (offset, format, usage, index).
                    w.Write7BitEncodedInt(4);
                    w.Write(32);
                    w.Write(3);
                    foreach (int value in new[] { 0, 2, 0, 0, 12, 2, 3, 0, 24, 1, 2, 0 })
                    {
                        w.Write(value);
                    }
                    w.Write((uint)mesh.VertexCount);
                    mesh.Vertices.ForEach(w.Write);

                    w.Write7BitEncodedInt(5);
                    w.Write(true);
                    w.Write(mesh.Indices.Count * 2);
                    mesh.Indices.ForEach(w.Write);

                    // BasicEffect: no texture, white diffuse, no emissive or specular, opaque.
                    w.Write7BitEncodedInt(6);
                    w.Write("");
                    foreach (float value in new[] { 1f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 16f, 1f })
                    {
                        w.Write(value);
                    }
                    w.Write(false);
                }
            });
        }

        #endregion

        #region Effect

        /// <summary>
        /// The MGFX bytes of the one placeholder effect: the pass-through pixel shader, the union of
        /// parameters the code sets (parameter 0 is the texture the shader samples) and of techniques
        /// it picks, each with one pass that keeps the caller's vertex shader.
        /// </summary>
        static byte[] Effect()
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Write((byte)10);
            w.Write((byte)0);
            w.Write(0x4C504850);
            w.Write(0);
            w.Write(1);
            w.Write(false);
            w.Write(PixelShader.Length);
            w.Write(Encoding.ASCII.GetBytes(PixelShader));
            // One sampler: 2D, texture and sampler slot 0, no state, name, parameter 0.
            w.Write(new byte[] { 1, 0, 0, 0, 0 });
            w.Write("ps_s0");
            w.Write(new byte[] { 0, 0, 0 });

            string[] textures = { "SpriteTexture", "gCurrentLumTex", "gLastLumTex", "gCurrentLuminanceTex", "gBloomTex" };
            string[] vectors = { "gSourceDimensions", "gBlurDirection" };
            string[] floats = { "gFrameElapsedSeconds", "gMiddleGrey", "gMaxLuminance", "gBloomThreshold", "gBlurRadius" };
            w.Write(textures.Length + vectors.Length + floats.Length);
            foreach (string name in textures)
            {
                WriteParameter(w, 3, 7, name, 0, 0);
            }
            foreach (string name in vectors)
            {
                WriteParameter(w, 1, 3, name, 1, 2);
            }
            foreach (string name in floats)
            {
                WriteParameter(w, 0, 3, name, 1, 1);
            }

            string[] techniques = { "Normal", "LuminanceDecode", "ToneMap", "ToneMapWithBloom", "Blur" };
            w.Write(techniques.Length);
            foreach (string name in techniques)
            {
                w.Write(name);
                w.Write(0);
                w.Write(1);
                w.Write("P0");
                w.Write(0);
                w.Write(-1);
                w.Write(0);
                w.Write(new byte[] { 0, 0, 0 });
            }
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Flush();
            return stream.ToArray();
        }

        /// <summary>
        /// One parameter: class (Scalar 0, Vector 1, Object 3), type (Single 3, Texture2D 7), name, no
        /// semantic, annotations, elements or members, then rows x columns zero Singles.
        /// </summary>
        static void WriteParameter(BinaryWriter w, byte parameterClass, byte type, string name, byte rows, byte columns)
        {
            w.Write(parameterClass);
            w.Write(type);
            w.Write(name);
            w.Write("");
            w.Write(0);
            w.Write(rows);
            w.Write(columns);
            w.Write(0);
            w.Write(0);
            for (int i = 0; i < rows * columns; ++i)
            {
                w.Write(0f);
            }
        }

        #endregion
    }
}
