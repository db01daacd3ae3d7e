// Stand-in for Unity's physics and animation: a flat 100 m x 100 m ground at y = 0 around the origin, vertical
// capsule colliders, CharacterController.Move, Raycast against the ground, OnTriggerStay for a trigger that overlaps
// a collider of another object, and an Animator whose parameters, layer-1 actions and clip events are scene data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        const float HalfGround = 50;

        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        internal static bool OverGround(Vector3 p) => Math.Abs(p.x) <= HalfGround && Math.Abs(p.z) <= HalfGround;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            direction = direction.normalized;
            if (direction.y >= 0 || origin.y < 0)
            {
                return false;
            }
            float distance = origin.y / -direction.y;
            Vector3 point = origin + direction * distance;
            if (distance > maxDistance || !OverGround(point))
            {
                return false;
            }
            hitInfo.point = point;
            return true;
        }

        internal static void Step()
        {
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
            {
                foreach (Collider other in colliders.Where(c => !c.isTrigger && c.transform.root != trigger.transform.root && c.Overlaps(trigger)))
                {
                    // Only the trigger's object gets the message, unlike Unity, which also sends
                    // OnTriggerStay to the other collider's object, and here no Rigidbody is
                    // needed.
                    Runtime.Send(trigger.gameObject, "OnTriggerStay", other);
                }
            }
        }
    }

    // a vertical capsule (a sphere when height is twice the radius)
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;
        public float radius = 0.5f, height = 1;

        internal bool Overlaps(Collider other)
        {
            Vector3 a = transform.position + transform.rotation * center;
            Vector3 b = other.transform.position + other.transform.rotation * other.center;
            float flat = MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.z - b.z) * (a.z - b.z));
            return flat < radius + other.radius && Math.Abs(a.y - b.y) < (height + other.height) / 2;
        }
    }

    public class CharacterController : Collider
    {
        public bool isGrounded { get; private set; }

        /// <summary>
        /// Returns nothing and passes through other colliders, unlike Unity's Move, which returns
        /// CollisionFlags and is stopped by colliders.
        /// </summary>
        public void Move(Vector3 motion)
        {
            Vector3 from = transform.position;
            Vector3 to = from + motion;
            isGrounded = from.y >= 0 && to.y <= 0 && Physics.OverGround(to);
            if (isGrounded)
            {
                to.y = 0;
            }
            transform.position = to;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name) => state == name;
    }

    public class Animator : Component
    {
        // scene data: each clip's length (a layer-1 action without one stays), and the clips' events
        public Dictionary<string, float> clipLengths = new Dictionary<string, float>();
        public List<(string clip, float time, string method)> clipEvents = new List<(string, float, string)>();

        Dictionary<string, float> floats = new Dictionary<string, float>();
        string action = "Empty", playing;
        float clipTime;

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name) => floats.GetValueOrDefault(name);

        // a trigger starts that action on layer 1
        public void SetTrigger(string name)
        {
            action = name;
            playing = null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = layerIndex == 1 ? action : "Base" };

        public void Rebind()
        {
            floats.Clear();
            action = "Empty";
        }

        // what plays now: the layer-1 action, else walking while MoveSpeed is up
        public string Clip => action != "Empty" ? action : GetFloat("MoveSpeed") > 0.1f ? "Walk" : "Idle";

        internal void Step(float dt)
        {
            string clip = Clip;
            if (clip != playing)
            {
                playing = clip;
                clipTime = 0;
            }
            float from = clipTime;
            clipTime += dt;
            foreach (var e in clipEvents.Where(e => e.clip == clip && e.time > from && e.time <= clipTime).ToList())
            {
                // A clip event whose method no script has is skipped silently, while Unity logs
                // that the AnimationEvent has no receiver.
                Runtime.Send(gameObject, e.method);
            }
            if (clipLengths.TryGetValue(clip, out float length) && clipTime >= length)
            {
                clipTime -= length;
                if (clip == action)
                {
                    action = "Empty";
                }
            }
        }

        internal override void Cloned(Dictionary<Object, Object> map)
        {
            floats = new Dictionary<string, float>();
        }
    }
}
