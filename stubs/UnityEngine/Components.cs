// Stand-in for the UnityEngine engine: built-in components (physics state, colliders, camera, renderers, audio) and Material.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        // Enabled colliders of active objects whose world position lies within radius of position.
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            var list = new List<Collider>();
            foreach (var go in EngineHost.objects.ToArray())
            {
                if (!go.activeInHierarchy || Vector3.Distance(go.transform.position, position) > radius) continue;
                foreach (var c in go.comps)
                {
                    if (c is Collider col && col.enabled) list.Add(col);
                }
            }
            return list.ToArray();
        }
    }

    // Body state only: nothing integrates it.
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }

        // Inside the radius the body gets one physics step (0.02 s) of the force over its mass, pointing away from the explosion.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 d = transform.position - explosionPosition;
            float dist = d.magnitude;
            if (isKinematic || dist > explosionRadius) return;
            Vector3 dir = dist > 1e-5f ? d / dist : Vector3.up;
            velocity += dir * (explosionForce / mass * 0.02f);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
    }

    public class SphereCollider : Collider
    {
    }

    // What a behaviour's OnCollisionEnter is told about the other object.
    public class Collision
    {
        internal Collision(Collider other) { collider = other; }

        public Collider collider { get; private set; }
        public Transform transform { get { return collider.transform; } }
    }

    public class FixedJoint : Component
    {
        public Rigidbody connectedBody { get; set; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var go in EngineHost.objects)
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    foreach (var c in go.comps)
                    {
                        if (c is Camera cam && cam.enabled) return cam;
                    }
                }
                return null;
            }
        }

        // Screen pixels (origin bottom-left) and z = depth along the camera's view to a world point (perspective).
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float halfH = p.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float halfW = halfH * Screen.width / Screen.height;
            var local = new Vector3((p.x / Screen.width * 2 - 1) * halfW, (p.y / Screen.height * 2 - 1) * halfH, p.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Renderer : Component
    {
        Material _material;

        public bool enabled { get; set; } = true;
        public Material material
        {
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        // Stand-in's own: a blank material.
        public Material() { }

        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public float GetFloat(int nameID) { float v; return floats.TryGetValue(nameID, out v) ? v : 0; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        // The same name always gives the same id.
        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    // Records what it plays; a clip plays for its length (blank clips end at once) unless it loops.
    public class AudioSource : Behaviour
    {
        bool playing;
        double startedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get { return playing && clip != null && (loop || EngineHost.unscaledTime - startedAt < clip.length); }
        }

        // Stand-in's own: the last clip given to PlayOneShot and the volume it got.
        public AudioClip lastOneShot { get; private set; }
        public float lastOneShotVolume { get; private set; }

        public void Play()
        {
            playing = clip != null;
            startedAt = EngineHost.unscaledTime;
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            if (clip == null) return;
            lastOneShot = clip;
            lastOneShotVolume = volume * volumeScale;
        }
    }
}
