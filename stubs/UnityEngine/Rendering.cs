// Stand-in for Unity's meshes, materials, particles and fonts: plain holders of what the scripts set
// and read. Nothing is drawn.
using System;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleCenter }

    public enum HorizontalWrapMode { Wrap, Overflow }

    public enum VerticalWrapMode { Truncate, Overflow }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Font : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        [NonSerialized] double startTime;

        /// <summary>
        /// Plays from each activation until its duration has passed, unless it loops.
        /// </summary>
        public bool isPlaying => loop || Time.timeD - startTime < duration;

        internal override void OnEngineEnable() { startTime = Time.timeD; }
    }
}
