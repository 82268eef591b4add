// Stand-in for iRobi's UVPaint (an asset that paints decal textures into a mesh's texture in UV
// space; not its code), written from the game's callers: no texture is changed; each Create is
// recorded in Painted (target, position, rotation, decal, size, colour) and FullRestore(target)
// takes the target's records away. DecalColor and DecalSize set the size and colour later
// Creates use and return them as an option that a Create can also be given. Cleared on
// EngineHost.Resetting.
using System.Collections.Generic;
using UnityEngine;

namespace iRobi
{
    public static class UVPaint
    {
        public class Option
        {
            public float? Size;
            public Color? Color;
        }

        public class Paint
        {
            public GameObject Target;
            public Vector3 Position;
            public Quaternion Rotation;
            public Texture2D Decal;
            public float Size;
            public Color Color;
        }

        private static float _size = 1f;
        private static Color _color = new Color(1f, 1f, 1f, 1f);

        // Host/test view: what is painted now, in order.
        public static readonly List<Paint> Painted = new List<Paint>();

        static UVPaint()
        {
            EngineHost.Resetting += () =>
            {
                Painted.Clear();
                _size = 1f;
                _color = new Color(1f, 1f, 1f, 1f);
            };
        }

        public static Option DecalSize(float size)
        {
            _size = size;
            return new Option { Size = size };
        }

        public static Option DecalColor(Color color)
        {
            _color = color;
            return new Option { Color = color };
        }

        public static void Create(GameObject target, Vector3 position, Quaternion rotation, Texture2D decal, params Option[] options)
        {
            var paint = new Paint { Target = target, Position = position, Rotation = rotation, Decal = decal, Size = _size, Color = _color };
            foreach (Option option in options)
            {
                if (option.Size.HasValue)
                {
                    paint.Size = option.Size.Value;
                }
                if (option.Color.HasValue)
                {
                    paint.Color = option.Color.Value;
                }
            }
            Painted.Add(paint);
        }

        public static void FullRestore(GameObject target)
        {
            Painted.RemoveAll(p => p.Target == target);
        }
    }
}
