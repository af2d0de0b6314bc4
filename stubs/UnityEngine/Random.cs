// Stand-in for the Unity engine: the seeded random number generator (UnityEngine.Random).
namespace UnityEngine
{
    /// Deterministic: the same seed gives the same sequence, on every machine and in every version.
    /// Save files (JsonPackWrapper.ObfuscateBytes, seed 1313), level data and the derived account passwords
    /// (UserController.DerivePassword) depend on this sequence, so once level files ship IT MUST NEVER CHANGE.
    ///
    /// Algorithm: xorshift128 (Marsaglia) over four uint words.
    ///   seeding:  x = (uint)seed; y = x * 1812433253 + 1; z = y * 1812433253 + 1; w = z * 1812433253 + 1
    ///   next():   t = x ^ (x << 11); x = y; y = z; z = w; w = w ^ (w >> 19) ^ t ^ (t >> 8); return w
    ///   Range(int min, int max)     = max > min ? min + (int)(next() % (uint)(max - min)) : min   (max exclusive)
    ///   value                       = (next() & 0x7FFFFF) / 8388607f                              (0 to 1 inclusive)
    ///   Range(float min, float max) = min + value * (max - min)
    ///   insideUnitCircle / insideUnitSphere: draw each axis as Range(-1f, 1f) in x, y(, z) order,
    ///   repeat until the point lies within radius 1.
    /// The generator starts seeded with 0, so runs repeat.
    public static class Random
    {
        static int _seed;
        static uint _x, _y, _z, _w;

        static Random() { Reseed(0); }

        public static int seed
        {
            get => _seed;
            set => Reseed(value);
        }

        static void Reseed(int s)
        {
            _seed = s;
            _x = (uint)s;
            _y = _x * 1812433253u + 1u;
            _z = _y * 1812433253u + 1u;
            _w = _z * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = _x ^ (_x << 11);
            _x = _y;
            _y = _z;
            _z = _w;
            _w = _w ^ (_w >> 19) ^ t ^ (t >> 8);
            return _w;
        }

        internal static float value => (Next() & 0x7FFFFFu) / 8388607f;

        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return min + (int)(Next() % (uint)(max - min));
        }

        public static float Range(float min, float max) => min + value * (max - min);

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    float x = Range(-1f, 1f), y = Range(-1f, 1f);
                    if (x * x + y * y <= 1f) return new Vector2(x, y);
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    float x = Range(-1f, 1f), y = Range(-1f, 1f), z = Range(-1f, 1f);
                    if (x * x + y * y + z * z <= 1f) return new Vector3(x, y, z);
                }
            }
        }
    }
}
